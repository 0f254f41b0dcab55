/*
 * These readers add no conversion of their own: scalars go through JSONObjectExtension's out
 * readers, and service data goes through JSONObjectExtension_ServiceData.Build. They only decide
 * whether the caller's variable is overwritten. The forms without def read into a local and copy
 * it only on success. The forms with def pass the ref straight through as the out argument.
 */
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Field readers with ref parameters: a missing, null or unconvertible field leaves the variable
/// unchanged, or assigns def when one is given. Lists of strings and numbers append to the
/// variable's list (a new one when it is null). Each returns true when the field's value was read.
/// </summary>
public static class JSONObjectExtension_Ref
{
	public static bool FieldValue(this JSONObject json, string key, ref int value) {
		// Reading into a local keeps the caller's value on failure, because the out reader always
		// assigns its default of 0.
		int read;
		if (!JSONObjectExtension.FieldValue(json, key, out read))
			return false;
		value = read;
		return true;
	}

	public static bool FieldValue(this JSONObject json, string key, ref int value, int def) {
		// The ref is passed as out, so on failure the reader writes def directly; for example, a
		// missing field with def 5 sets value to 5 and returns false.
		return JSONObjectExtension.FieldValue(json, key, out value, def);
	}

	public static bool FieldValue(this JSONObject json, string key, ref long value) {
		long read;
		if (!JSONObjectExtension.FieldValue(json, key, out read))
			return false;
		value = read;
		return true;
	}

	public static bool FieldValue(this JSONObject json, string key, ref long value, long def) {
		return JSONObjectExtension.FieldValue(json, key, out value, def);
	}

	public static bool FieldValue(this JSONObject json, string key, ref double value) {
		double read;
		if (!JSONObjectExtension.FieldValue(json, key, out read))
			return false;
		value = read;
		return true;
	}

	public static bool FieldValue(this JSONObject json, string key, ref double value, double def) {
		return JSONObjectExtension.FieldValue(json, key, out value, def);
	}

	public static bool FieldValue(this JSONObject json, string key, ref bool value) {
		bool read;
		if (!JSONObjectExtension.FieldValue(json, key, out read))
			return false;
		value = read;
		return true;
	}

	public static bool FieldValue(this JSONObject json, string key, ref bool value, bool def) {
		return JSONObjectExtension.FieldValue(json, key, out value, def);
	}

	public static bool FieldValue(this JSONObject json, string key, ref List<string> value) {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null)
			return false;
		if (value == null)
			value = new List<string>();
		foreach (JSONObject element in field.Elements()) {
			string text;
			// NULL entries are skipped before TryGetString is tried, and entries that do not
			// convert are dropped, so the list can end up shorter than the array.
			if (element != null && element.type != JSONObject.Type.NULL && element.TryGetString(out text))
				value.Add(text);
		}
		// Returns true whenever the field exists, even if nothing was appended; value may then be
		// a new, empty list.
		return true;
	}

	public static bool FieldValue(this JSONObject json, string key, ref List<int> value) {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null)
			return false;
		if (value == null)
			value = new List<int>();
		foreach (JSONObject element in field.Elements()) {
			long number;
			if (element != null && element.TryGetLong(out number))
				value.Add((int)number);
		}
		return true;
	}

	public static bool FieldValue(this JSONObject json, string key, ref List<float> value) {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null)
			return false;
		if (value == null)
			value = new List<float>();
		foreach (JSONObject element in field.Elements()) {
			double number;
			if (element != null && element.TryGetDouble(out number))
				value.Add((float)number);
		}
		return true;
	}

	/// <summary>Builds the value with new T().Create(field); left unchanged when the field is missing.</summary>
	public static bool FieldValue<T>(this JSONObject json, string key, ref T value) where T : IServiceData, new() {
		JSONObject field = JSONObject.ValueOf(json, key);
		if (field == null)
			return false;
		// Build gives default when Create returns another type, so value can become null here
		// while the method still returns true.
		value = JSONObjectExtension_ServiceData.Build<T>(field);
		return true;
	}
}
