using System;
using System.Collections.Generic;
using System.Globalization;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Framework side of the Managers object: the manager components it holds (on itself or its
/// children), whether they are all ready, the player's credentials, the popup manager, and the
/// hand-out of every server reply to the managers. The members are static so any script reaches
/// them without a reference.
/// </summary>
public abstract class AbstractManagers : MonoBehaviour {
	protected static AbstractManagers instance;
	/// <summary>
	/// Set from a restart request until the new Managers object wakes; the old one is not looked
	/// up meanwhile.
	/// </summary>
	protected static bool restarting;
	private static DorvaDex.PopupManager popup;

	private readonly List<AbstractManager> managers = new List<AbstractManager>();

	/// <summary>
	/// The Managers object of the running game, found on first use when none has woken yet.
	/// </summary>
	protected static AbstractManagers Instance {
		get {
			if (instance == null && !restarting) {
				instance = FindObjectOfType<AbstractManagers>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The manager components of the Managers object, in component order.
	/// </summary>
	protected static List<AbstractManager> RegisteredManagers {
		get {
			AbstractManagers current = Instance;
			if (current == null) {
				return new List<AbstractManager>();
			}
			if (current.managers.Count == 0) {
				current.RegisterManagers();
			}
			return current.managers;
		}
	}

	protected void RegisterManagers() {
		managers.Clear();
		managers.AddRange(GetComponentsInChildren<AbstractManager>(true));
	}

	/// <summary>
	/// True when every manager has reached a started status (a manager still Initializing, e.g.
	/// waiting for the server's init reply, is not ready).
	/// </summary>
	public static bool IsReady {
		get { return CountReady() == RegisteredManagers.Count; }
	}

	protected static int CountReady() {
		int ready = 0;
		foreach (AbstractManager manager in RegisteredManagers) {
			if (manager == null || manager.Status == TManagerStatus.Started) {
				ready++;
			}
		}
		return ready;
	}

	public static string UserID { get; private set; }

	public static string Password { get; private set; }

	/// <summary>
	/// Set by the authentication manager once the player's account is known; ServerAPI sends them
	/// after RefreshServerCredentials.
	/// </summary>
	public static void SetCredentials(string userId, string password) {
		UserID = userId;
		Password = password;
	}

	public static DorvaDex.PopupManager Popup {
		get {
			if (popup == null) {
				popup = FindObjectOfType<DorvaDex.PopupManager>();
			}
			return popup;
		}
	}

	/// <summary>
	/// Hands a server reply to every manager, in order, before the caller's own callback runs.
	/// The reply's "time" (Unix seconds) first sets GameTime. A manager that throws is logged and
	/// the others still get the reply.
	/// </summary>
	public static void DispatchAPIResponse(JSONObject json) {
		if (json == null) {
			return;
		}
		long serverTime;
		if (TryGetServerTime(json, out serverTime)) {
			DorvaDex.AbstractManagers.GameTime.SetServerTime(serverTime);
		}
		foreach (AbstractManager manager in RegisteredManagers.ToArray()) {
			if (manager == null) {
				continue;
			}
			try {
				manager.OnAPIResponse(json);
			} catch (Exception e) {
				Debug.LogError(manager.GetType().Name + ".OnAPIResponse failed: " + e);
			}
		}
	}

	/// <summary>
	/// Reads the reply's "time" field: a number or a numeric string of Unix seconds, or a date
	/// text (taken as UTC when it names no zone).
	/// </summary>
	private static bool TryGetServerTime(JSONObject json, out long serverTime) {
		serverTime = 0;
		if (!json.HasField("time")) {
			return false;
		}
		JSONObject field = json.GetField("time");
		if (field == null) {
			return false;
		}
		string text = field.ToString().Trim().Trim('"');
		double number;
		if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
			if (number <= 0) {
				return false;
			}
			serverTime = (long)number;
			return true;
		}
		DateTimeOffset date;
		if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date)) {
			serverTime = date.ToUnixTimeSeconds();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The server-synchronised clock; see DorvaDex.AbstractManagers.GameTime.
	/// </summary>
	public static class GameTime {
		public static long seconds {
			get { return DorvaDex.AbstractManagers.GameTime.seconds; }
		}
	}

	/// <summary>
	/// Text lookup; see DorvaDex.AbstractManagers.Localization.
	/// </summary>
	public static class Localization {
		public static string Lookup(string key) {
			return DorvaDex.AbstractManagers.Localization.Lookup(key);
		}

		public static string FormatLookup(string key, params object[] args) {
			return DorvaDex.AbstractManagers.Localization.FormatLookup(key, args);
		}

		public static CultureInfo GetCurrentCulture() {
			return DorvaDex.AbstractManagers.Localization.GetCurrentCulture();
		}
	}
}
