using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DorvaDex.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// HTTP transport to the game server. A call is a POST to {url}api/{apiName} with form fields:
/// "args", one JSON object holding the call's arguments (strings stay strings, numbers and bools
/// stay numbers and bools, a JSONObject value is embedded as JSON, anything else is sent as its
/// invariant-culture text), and, when the call is sent with credentials, "user_id" and
/// "password" (left out while unset). The reply body is the JSON document the caller parses.
/// </summary>
public class SynapseServer {
	private readonly string url;
	private string userId;
	private string password;

	public SynapseServer(string url) {
		this.url = string.IsNullOrEmpty(url) || url.EndsWith("/") ? url : url + "/";
	}

	public void SetCredentials(string userId, string password) {
		this.userId = userId;
		this.password = password;
	}

	public WWW CallAPI(string apiName, Hashtable args, bool withCredentials) {
		WWWForm form = new WWWForm();
		form.AddField("args", ArgsToJson(args));
		if (withCredentials) {
			if (!string.IsNullOrEmpty(userId)) {
				form.AddField("user_id", userId);
			}
			if (!string.IsNullOrEmpty(password)) {
				form.AddField("password", password);
			}
		}
		return new WWW(url + "api/" + apiName, form);
	}

	public static string ArgsToJson(Hashtable args) {
		JObject json = new JObject();
		if (args != null) {
			List<string> keys = new List<string>();
			foreach (object key in args.Keys) {
				keys.Add(Convert.ToString(key, CultureInfo.InvariantCulture));
			}
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys) {
				json[key] = ToToken(args[key]);
			}
		}
		return json.ToString(Formatting.None);
	}

	private static JToken ToToken(object value) {
		if (value == null) {
			return JValue.CreateNull();
		}
		if (value is JSONObject) {
			string text = value.ToString();
			try {
				return JToken.Parse(text);
			} catch (JsonException) {
				return new JValue(text);
			}
		}
		if (value is string || value is bool || value is int || value is long || value is short || value is byte
			|| value is float || value is double || value is decimal) {
			return new JValue(value);
		}
		return new JValue(Convert.ToString(value, CultureInfo.InvariantCulture));
	}
}
