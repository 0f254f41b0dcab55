/*
 * Sends purchase, tutorial and navigation analytics to the Kongregate API when it is available,
 * and reports session end to the server. Navigation timing works in pairs: KAPI_BeginNavAction
 * records a start time for an element name, and KAPI_SendNavAction turns it into load_time_ms.
 * KAPI_SendNavAction then makes that element the current nav ID, so each event's origin is the one
 * sent before it. The session ID comes from the server response and is sent when the app pauses or
 * quits. Nav and tutorial events share one dictionary that is cleared and refilled on each send.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DorvaDex;
using DorvaDex.Data;
using ObviRio;


public class NavigationIDAttribute : Attribute {
	public string ID;
	public bool onEnable = true;
}

// A session service data object
public class ServiceAnalyticsData : ServiceData {
	/// <summary>
	/// Read from common_fields.session_id in the response; the parameterless constructor leaves it
	/// null.
	/// </summary>
	public readonly string SessionID;

	public ServiceAnalyticsData() {}
	public ServiceAnalyticsData(JSONObject json) {
		json.Path("common_fields").FieldValue("session_id", out SessionID);
	}

	public override IServiceData Create(JSONObject json) {
		return new ServiceAnalyticsData(json);
	}
}


public class AnalyticsManager : AbstractManager {
	// Fields
	private JSONObject _commonFields = null;

	// Fields for Kongregate
	private ServiceAnalyticsData analyticsData;
	/// <summary>
	/// Takes the form "element" or "element.sub"; KAPI_SetNavOrigin replaces the part after the
	/// first dot.
	/// </summary>
	private string currentNavID = string.Empty;
	/// <summary>
	/// Maps each element name to the realtimeSinceStartup at which it began.
	/// </summary>
	private Dictionary<string, float> loadTimeTracking = new Dictionary<string, float>();
	/// <summary>
	/// Cleared and refilled by every nav and tutorial event, so its contents only hold until the
	/// next such call.
	/// </summary>
	private Dictionary<string, object> kapiResusableDictionary = new Dictionary<string, object>(8);

	/// <summary>
	/// "Awake" has no start time, so it goes out with load_time_ms 0 and becomes the current nav
	/// ID; InitialLoad timing then runs until something sends that name.
	/// </summary>
	protected void Awake() {
		KAPI_SendNavAction("Awake");
		KAPI_BeginNavAction("InitialLoad");
	}

	// Properties
	public JSONObject CommonFields {
		get {
			// Loads from PlayerPrefs once and caches the result. Setting null clears the cache but
			// keeps the stored string, so the next get reloads it.
			if (_commonFields == null && PlayerPrefs.HasKey("common_fields")) {
				_commonFields = new JSONObject(PlayerPrefs.GetString("common_fields"));
			}

			return _commonFields;
		}
		set {
			_commonFields = value;
			if (_commonFields != null) {
				PlayerPrefs.SetString("common_fields", _commonFields.ToString());
			}
		}
	}

	#region AbstractManager

	public override void PreInit() { }

	public override void Startup() {
		_status = TManagerStatus.STARTED;
	}

    public override void Shutdown() {
		_status = TManagerStatus.SHUTDOWN;
	}

	private void OnApplicationPause(bool pause) {
		// Treats a pause while started as a quit and reports the session end.
		if (pause && _status == TManagerStatus.STARTED) {
			OnApplicationQuit();
		}
    }

	private void OnApplicationQuit() {
		// There is no session ID to send until an API response has arrived.
		if (analyticsData == null) {
			return;
		}
		StartCoroutine(ServerAPI.RecordSessionEnd(analyticsData.SessionID));
	}
	#endregion

	#region ServerAPI

	public override void OnAPIResponse(JSONObject json) {
		analyticsData = new ServiceAnalyticsData(json);
	}
	#endregion

	#region KAPI

	public void StartSale(string productID, int quantity) {
		if (KongregateAPI.GetAPI() != null) {
			Dictionary<string, System.Object> additionalDataDict = new Dictionary<string, System.Object> {
				{ "quantity", quantity }
			};
			Debug.LogWarning("Start sale: " + quantity + " of " + productID);
			// The quantity travels only in the extra data; the purchase call itself always gets a
			// count of 1.
			KongregateAPI.GetAPI().Analytics.StartPurchase(productID, 1, additionalDataDict);
		} else {
			Debug.LogWarning("Kongregate API is not initialized. Could not start sale.");
		}
	}

	public void FinishSaleSuccess(string transactionID, string type, int hc, int sc, int sc2) {
		if (KongregateAPI.GetAPI() != null) {
			Dictionary<string, System.Object> additionalDataDict = new Dictionary<string, System.Object> {
				{ "type", type },
				{ "hard_currency_change", hc },
				{ "soft_currency_change", sc },
				{ "soft_currency_2_change", sc2 }
			};
			Debug.LogWarning("Finish sale: " + transactionID);
			KongregateAPI.GetAPI().Analytics.FinishPurchase("SUCCESS", transactionID, additionalDataDict);
		} else {
			Debug.LogWarning("Kongregate API is not initialized. Could not finish sale.");
		}
	}

	public void FinishSaleFailed(string transactionID) {
		if (KongregateAPI.GetAPI() != null) {
			Dictionary<string, System.Object> additionalDataDict = new Dictionary<string, System.Object> {};
			Debug.LogWarning("Finish sale: " + transactionID);
			KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", transactionID, additionalDataDict);
		} else {
			Debug.LogWarning("Kongregate API is not initialized. Could not finish sale.");
		}
	}

	#endregion

	#region Local Analytics

	public void KAPI_SetNavOrigin(string origin) {
		// With currentNavID "Shop.Gems" and origin "Popup" the result is "Shop.Popup"; an empty ID
		// gives ".Popup".
		var idx = currentNavID.IndexOf('.');
		if (idx >= 0)
			currentNavID = currentNavID.Substring(0, idx);

		currentNavID = currentNavID + "." + origin;
	}

	public void KAPI_BeginNavAction(string elementName) {
		try {
			// Dictionary.Add throws on a duplicate key and the catch ignores it, so a repeated
			// begin keeps the first start time.
			loadTimeTracking.Add(elementName, Time.realtimeSinceStartup);
		} catch (Exception) { }
	}

	public void KAPI_SendNavAction(string elementName, string subElementName = "") {
		float loadTime = 0;
		if (loadTimeTracking.TryGetValue(elementName, out loadTime)) {
			// Gives whole milliseconds, so a start at 12.0 and now at 12.3456 gives 346; an
			// element never begun reports 0.
			loadTime = Mathf.RoundToInt((Time.realtimeSinceStartup - loadTime) * 1000);
			loadTimeTracking.Remove(elementName);
		}

		kapiResusableDictionary.Clear();
		kapiResusableDictionary.Add("nav_element_name", elementName);
		kapiResusableDictionary.Add("sub_nav_element_name", subElementName);
		kapiResusableDictionary.Add("origin", currentNavID);
		kapiResusableDictionary.Add("result", null);
		kapiResusableDictionary.Add("load_time_ms", loadTime);
		KAPI_SendEvent("nav_actions", kapiResusableDictionary);

		// ("Shop","Gems") becomes "Shop.Gems" and ("Shop","") becomes "Shop".
		currentNavID = string.Format("{0}{1}{2}", elementName, string.IsNullOrEmpty(subElementName) ? string.Empty : ".", subElementName);
	}

	public void KAPI_SendNavActionAborted() {
		// Fire an event for every outstanding action.
		foreach (var kvp in loadTimeTracking) {
			KAPI_SendNavActionAborted(kvp.Key, kvp.Value);
		}
	}

	private void KAPI_SendNavActionAborted(string subActionName, float actionStartTime) {
		kapiResusableDictionary.Clear();
		kapiResusableDictionary.Add("nav_element_name", "NavActionAborted");
		kapiResusableDictionary.Add("sub_nav_element_name", subActionName);
		kapiResusableDictionary.Add("origin", currentNavID);
		kapiResusableDictionary.Add("result", null);
		kapiResusableDictionary.Add("load_time_ms", Mathf.RoundToInt((Time.realtimeSinceStartup - actionStartTime) * 1000));
		KAPI_SendEvent("nav_actions", kapiResusableDictionary);
	}

	public void KAPI_SendTutorialEnds(string tutorialFileName, string tutorialName, int tutorialID) {
		kapiResusableDictionary.Clear();
		kapiResusableDictionary.Add("description", tutorialFileName);
		kapiResusableDictionary.Add("tutorial_type", tutorialName);
		kapiResusableDictionary.Add("step_number", tutorialID);
		KAPI_SendEvent("tutorial_step_ends", kapiResusableDictionary);
	}

	public void KAPI_SendEvent(string event_name) {
		KAPI_SendEvent(event_name, new Dictionary<string, object>());
	}

	public void KAPI_SendEvent(string event_name, string key, string val) {
		var name = event_name;
		var dict = new Dictionary<string, object>() {
			{ key, val },
		};
		KAPI_SendEvent(name, dict);
	}

	/// <summary>
	/// Every event overload ends here, and events are dropped without notice while the API is null.
	/// </summary>
	public void KAPI_SendEvent(string event_name, Dictionary<string, object> event_params) {
		if (KongregateAPI.GetAPI() != null) {
			KongregateAPI.GetAPI().Analytics.AddEvent(event_name, event_params);
		}
	}

	public void SendPaymentEvent(string purchase_amount, string currency_code = "USD") {
		// The amount becomes the key and the currency its value, so "4.99" gives {"4.99": "USD"}
		// under the event name "Sale".
		KAPI_SendEvent("Sale", purchase_amount, currency_code);
	}

	public void SendBasicEvent(string event_name, Dictionary<string, System.Object> args) {
		KAPI_SendEvent(event_name, args);
	}
	#endregion
}

namespace ObviRio {
	// Shortcut class for the logger
	public class Analytics : _Log<Analytics> { }
}
