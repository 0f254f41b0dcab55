using UnityEngine;

/// <summary>
/// A bool kept in PlayerPrefs under a key (stored as 1 or 0), with a default for an unset key.
/// PlayerPrefs is read on each use, never in the constructor, so instances can be static fields.
/// Converts to its value.
/// </summary>
public class LocalPref_bool {
	private readonly string key;
	private readonly bool defaultValue;

	public LocalPref_bool(string key, bool def = false) {
		this.key = key;
		defaultValue = def;
	}

	public bool Value {
		get { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }
		set { PlayerPrefs.SetInt(key, value ? 1 : 0); }
	}

	public static implicit operator bool(LocalPref_bool pref) {
		return (object)pref != null && pref.Value;
	}
}
