using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Field readers with out parameters: the variable is always assigned, with the default when the
/// field is missing, null or not convertible. Numbers and strings convert both ways. Each returns
/// true when the field's value was read. A null receiver reads as an empty object.
/// </summary>
public static class JSONObjectExtension
{
	public static bool FieldValue(this JSONObject json, string key, out int value, int def = 0) {
		long number;
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field != null && field.TryGetLong(out number)) {
			value = (int)number;
			return true;
		}
		value = def;
		return false;
	}

	public static bool FieldValue(this JSONObject json, string key, out long value, long def = 0L) {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field != null && field.TryGetLong(out value))
			return true;
		value = def;
		return false;
	}

	public static bool FieldValue(this JSONObject json, string key, out float value, float def = 0f) {
		double number;
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field != null && field.TryGetDouble(out number)) {
			value = (float)number;
			return true;
		}
		value = def;
		return false;
	}

	public static bool FieldValue(this JSONObject json, string key, out double value, double def = 0.0) {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field != null && field.TryGetDouble(out value))
			return true;
		value = def;
		return false;
	}

	public static bool FieldValue(this JSONObject json, string key, out bool value, bool def = false) {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field != null && field.TryGetBool(out value))
			return true;
		value = def;
		return false;
	}

	public static bool FieldValue(this JSONObject json, string key, out string value, string def = null) {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field != null && field.TryGetString(out value))
			return true;
		value = def;
		return false;
	}

	/// <summary>A new list of the array's strings (a single value gives one entry), or null when missing.</summary>
	public static bool FieldValue(this JSONObject json, string key, out List<string> value) {
		value = null;
		return JSONObjectExtension_Ref.FieldValue(json, key, ref value);
	}

	/// <summary>Converts the field's text; the variable is left unchanged when the field is missing.</summary>
	public static bool FieldValue<T>(this JSONObject json, string key, Func<string, T> convert, ref T value) {
		string text;
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null || !field.TryGetString(out text))
			return false;
		value = convert(text);
		return true;
	}

	/// <summary>
	/// Reads an enum from its name (case-insensitive, '_', '-' and spaces ignored if needed) or its
	/// number; the variable is left unchanged when the field is missing or names no value.
	/// </summary>
	public static bool FieldValueEnum<E>(this JSONObject json, string key, ref E value) where E : struct, Enum {
		E parsed;
		if (!TryGetEnum(JSONObject.ValueOf(json, key), out parsed))
			return false;
		value = parsed;
		return true;
	}

	/// <summary>As above, but a missing or unreadable field assigns def.</summary>
	public static bool FieldValueEnum<E>(this JSONObject json, string key, ref E value, E def) where E : struct, Enum {
		if (FieldValueEnum(json, key, ref value))
			return true;
		value = def;
		return false;
	}

	static bool TryGetEnum<E>(JSONObject field, out E value) where E : struct, Enum {
		value = default(E);
		if (field == null)
			return false;
		if (field.type == JSONObject.Type.NUMBER || field.type == JSONObject.Type.BOOL) {
			long number;
			if (!field.TryGetLong(out number))
				return false;
			value = (E)Enum.ToObject(typeof(E), number);
			return true;
		}
		string text;
		if (!field.TryGetString(out text))
			return false;
		text = text.Trim();
		if (text.Length == 0)
			return false;
		if (Enum.TryParse(text, true, out value))
			return true;
		string compact = text.Replace("_", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty);
		return compact.Length > 0 && Enum.TryParse(compact, true, out value);
	}
}
