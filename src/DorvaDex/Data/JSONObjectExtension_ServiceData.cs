using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Readers of service data: each value is built with new T().Create(node). Lists and dictionaries
/// are replaced by new ones holding the array's entries (a single object counts as one entry); a
/// missing or null field leaves them unchanged. Each returns true when the field's value was read.
/// </summary>
public static class JSONObjectExtension_ServiceData
{
	/// <summary>Always assigns: the built value, or default (null) when the field is missing.</summary>
	public static bool FieldValue<T>(this JSONObject json, string key, out T value) where T : IServiceData, new() {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null) {
			value = default(T);
			return false;
		}
		value = Build<T>(field);
		return true;
	}

	public static bool FieldValue<T>(this JSONObject json, string key, ref T value, T def) where T : IServiceData, new() {
		return FieldValue(json, key, out value) || AssignDefault(ref value, def);
	}

	public static bool FieldValue<T>(this JSONObject json, string key, ref List<T> value) where T : IServiceData, new() {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null)
			return false;
		List<T> items = new List<T>();
		foreach (JSONObject element in field.Elements()) {
			if (element != null && element.type != JSONObject.Type.NULL)
				items.Add(Build<T>(element));
		}
		value = items;
		return true;
	}

	/// <summary>Entries are keyed by keySelector; a repeated key keeps the last entry.</summary>
	public static bool FieldValue<K, T>(this JSONObject json, string key, ref Dictionary<K, T> value, Func<T, K> keySelector) where T : IServiceData, new() {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null)
			return false;
		Dictionary<K, T> items = new Dictionary<K, T>();
		foreach (JSONObject element in field.Elements()) {
			if (element == null || element.type == JSONObject.Type.NULL)
				continue;
			T item = Build<T>(element);
			if (item == null)
				continue;
			K itemKey = keySelector(item);
			if (itemKey != null)
				items[itemKey] = item;
		}
		value = items;
		return true;
	}

	/// <summary>new T().Create(node), or default when Create gives another type.</summary>
	internal static T Build<T>(JSONObject node) where T : IServiceData, new() {
		IServiceData built = new T().Create(node ?? new JSONObject(JSONObject.Type.OBJECT));
		return built is T ? (T)built : default(T);
	}

	static bool AssignDefault<T>(ref T value, T def) {
		value = def;
		return false;
	}
}
