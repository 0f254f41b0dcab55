using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace DorvaDex.AbstractManagers
{
	/// <summary>
	/// Text lookup by key. The table is the JSON object (key to text) of the "Localization" text
	/// asset shipped with the game, read on first use. A key that is not in the table is returned
	/// unchanged, so literal text can go through Lookup too. Numbers and dates are formatted with
	/// the invariant culture, so they read the same on every device.
	/// </summary>
	public static class Localization {
		public const string TableAssetPath = "Localization";

		private static Dictionary<string, string> table;

		public static string Lookup(string key) {
			if (string.IsNullOrEmpty(key)) {
				return key;
			}
			string text;
			return Table.TryGetValue(key, out text) ? text : key;
		}

		/// <summary>
		/// string.Format over the looked-up text. A text that does not fit the arguments is returned
		/// unformatted.
		/// </summary>
		public static string FormatLookup(string key, params object[] args) {
			string text = Lookup(key);
			if (string.IsNullOrEmpty(text) || args == null || args.Length == 0) {
				return text;
			}
			try {
				return string.Format(GetCurrentCulture(), text, args);
			} catch (FormatException) {
				return text;
			}
		}

		public static CultureInfo GetCurrentCulture() {
			return CultureInfo.InvariantCulture;
		}

		private static Dictionary<string, string> Table {
			get {
				if (table == null) {
					Dictionary<string, string> loaded = Load();
					if (loaded == null) {
						// Not cached, so a table shipped later is still found.
						return new Dictionary<string, string>();
					}
					table = loaded;
				}
				return table;
			}
		}

		private static Dictionary<string, string> Load() {
			TextAsset asset = Resources.Load<TextAsset>(TableAssetPath);
			if (asset == null || string.IsNullOrEmpty(asset.text)) {
				return null;
			}
			try {
				return JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) ?? new Dictionary<string, string>();
			} catch (JsonException e) {
				Debug.LogError("Localization: bad table: " + e.Message);
				return new Dictionary<string, string>();
			}
		}
	}
}
