using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Plain readers of one field with a default for a missing, null or unconvertible value.
/// </summary>
public static class JSONUtils
{
	public static int ToJSONInt(this JSONObject json, string key, int def) {
		int value;
		json.FieldValue(key, out value, def);
		return value;
	}

	public static bool ToJSONBool(JSONObject json, string key, bool def) {
		bool value;
		json.FieldValue(key, out value, def);
		return value;
	}

	public static string ToJSONString(JSONObject json, string key, string def) {
		string value;
		json.FieldValue(key, out value, def);
		return value;
	}

	/// <summary>The field's strings (a single value gives one entry), or null when it is missing.</summary>
	public static List<string> ToJSONStringList(JSONObject json, string key) {
		List<string> value;
		json.FieldValue(key, out value);
		return value;
	}
}
