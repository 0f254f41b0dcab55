/*
 * Starts the session by waiting for sign-in and then sending the server's init call. Its reply
 * goes through OnStartupComplete to version checks and the Started status. OnAPIResponse records
 * the minimum client version and broadcasts when the server revision changes. Refresh re-sends an
 * update at most once per UpdateSeconds of real time, while ForceRefresh sends one
 * unconditionally. Session counts are kept in PlayerPrefs and throttled, so events within a few
 * seconds of each other count once.
 */
using System;
using System.Collections;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

[AddComponentMenu("Tyrant/Managers/Initialization Manager")]
public class InitializationManager : AbstractManager
{
	public string Version { get; private set; }
	public float StartTime { get; private set; }
	protected float _lastLocalUpdateTime;
	/// <summary>
	/// Seconds of real time between refreshes; 3600 lets Refresh act at most hourly.
	/// </summary>
	public int UpdateSeconds = 3600;
	/// <summary>
	/// Real time since the last refresh, rounded to whole seconds by Convert.ToInt32.
	/// </summary>
	public int SecondsSinceLastUpdate { get { return System.Convert.ToInt32(Time.realtimeSinceStartup - _lastLocalUpdateTime); } }
	/// <summary>
	/// The comparison is strictly greater, so with 3600 a gap of exactly 3600 seconds is not yet
	/// due.
	/// </summary>
	public bool NeedsUpdate { get { return SecondsSinceLastUpdate > UpdateSeconds; }}
	private int minimumClientVersion;
	public int MinimumClientVersion
	{
		get { return minimumClientVersion; }
	}

	/// <summary>
	/// Starts at the default DateTime, so the first HandleNewSession always passes the throttle.
	/// </summary>
	private DateTime _sessionTimestamp;
	private int _sessionInterval = 5; // in seconds

	private void Awake()
	{
		// Create a GameObject for Kongregate to hook into
		GameObject go = new GameObject("Kongregate");
		go.AddComponent<KongregateGameObject>();
		// Kept across scene loads so the object lasts the whole run.
		DontDestroyOnLoad(go);
	}

	public override void PreInit() { }
	public override void Startup()
	{
		// Stays Initializing until the init reply succeeds in OnStartupComplete.
		_status = TManagerStatus.Initializing;

		// Load data from server
		_lastLocalUpdateTime = Time.realtimeSinceStartup;
		StartCoroutine(InitGameWhenSignedIn());
	}

	/// <summary>
	/// "init" carries the player's credentials, so it waits until the authentication manager has them.
	/// </summary>
	IEnumerator InitGameWhenSignedIn()
	{
		while (!Managers.Authentication.IsSignedIn)
		{
			yield return null;
		}
		yield return StartCoroutine(ServerAPI.InitGame(OnStartupComplete));
	}

	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json)
	{
		// minimum version
		json.FieldValue("client_version", out minimumClientVersion);

		// server_revision
		int newServerRevision;
		// The broadcast fires only when the server reports a revision whose text differs from the
		// stored one.
		if (json.FieldValue("server_revision", out newServerRevision) && 
		    String.CompareOrdinal(AppInfo.ServerRevision, newServerRevision.ToString()) != 0)
		{
			AppInfo.ServerRevision = newServerRevision.ToString();
			Messenger.Broadcast(Messages.SERVER_REVISION_CHANGED);
		}
	}

	/// <summary>
	/// Does nothing until NeedsUpdate is true. Then it resets both the refresh clock and the
	/// session start before sending the update.
	/// </summary>
	public void Refresh()
	{
		if (NeedsUpdate)
		{
			Debug.Log("Refresh init data");
			_lastLocalUpdateTime = Time.realtimeSinceStartup;

			// reset session time
			StartTime = Time.realtimeSinceStartup;

			// update last session time
			UpdateGame();
		}
	}

	/// <summary>
	/// Unlike Refresh, it skips the interval check and leaves StartTime unchanged.
	/// </summary>
	public void ForceRefresh()
	{
		Debug.Log("Force Refresh init data");
		_lastLocalUpdateTime = Time.realtimeSinceStartup;
		
		// update last session time
		UpdateGame();
	}

	// Just a dummy wrapper to make it easy on other code to stay in InitializationManager
	public void UpdateGame()
	{
		StartCoroutine(ServerAPI.UpdateGame());
	}

	// Handlers ---------

	void OnStartupComplete(InitResponse res)
	{
		// Data is processed, and a version change may restart the game, before the result is
		// checked.
		ProcessData(res);
		
		// A ban shows a message but does not stop the flow; only a failed result with a message
		// returns early.
		if (res.IsBanned)
		{
            Debug.LogError("Startup Error: Banned User");
			Managers.Display.Say("Banned", res.Response.ResultMessage);
		}

		// A failed result without a message still reaches Started.
		if (! res.Response.Result && ! String.IsNullOrEmpty(res.Response.ResultMessage))
		{
			Debug.LogError("API error: " + res.Response.ResultMessage);
			Managers.Display.Say("Oops!", res.Response.ResultMessage);
			return;
		}

		_status = TManagerStatus.Started;

		// Counts the first session once startup succeeds.
		HandleNewSession();
	}


	/// <summary>
	/// On pause, session length is measured and StartTime is reset, so time is counted from the
	/// pause. On resume, a new session is counted, subject to the throttle.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		Hashtable sessionOverParams = new Hashtable();
		sessionOverParams.Add("focus", string.Empty + (pause ? 0 : 1));

		if (pause)
		{
			sessionOverParams.Add("session_length", (int)(Time.realtimeSinceStartup - StartTime));

			StartTime = Time.realtimeSinceStartup;
		}
		else
		{
			HandleNewSession(true);
		}
	}

	void OnApplicationQuit()
	{
		Hashtable sessionOverParams = new Hashtable();
		sessionOverParams.Add("closed", "1");
		sessionOverParams.Add("session_length", (int)(Time.realtimeSinceStartup - StartTime));
	}

	void OnInitialDataLoaded(InitResponse res)
	{
		ProcessData(res);

		Hashtable loadParams = new Hashtable();
		loadParams.Add("init", "1");
		loadParams.Add("time_to_load", Time.realtimeSinceStartup - StartTime);
	}

	// Helpers -----------
	void HandleNewSession(bool notifyAdx = false)
	{
		// Example: a resume 3 seconds after the last counted session is ignored; one after 5
		// seconds or more counts.
		if (DateTime.Now.Subtract(_sessionTimestamp).TotalSeconds < _sessionInterval)
		{
			return;
		}

		_sessionTimestamp = DateTime.Now;
		Debug.Log("New Session event");

		// The count persists across app runs in PlayerPrefs and starts from 0.
		int sessionCount = PlayerPrefs.GetInt("session_count", 0);
		sessionCount++;
		PlayerPrefs.SetInt("session_count", sessionCount);
	}

	void OnLogIntoKongregate()
	{
	}

	void ProcessData(InitResponse res)
	{
		Debug.Log ("INIT: initial user data loaded");
		
		// check to see if version's changed
		CheckVersion(res.Response.Version);
		
		// check to see if the latest client version is valid
		int latestVersion = res.LatestClientVersion;
		int clientVersion = AppInfo.ClientVersion;
		// A latest version of 0 or below is treated as not set; a higher one than this client
		// restarts the game through OnClickUpdate.
		if ((latestVersion > 0) && (latestVersion > clientVersion))
		{
			OnClickUpdate();
		}
	}

	/// <summary>
	/// The first version seen is only stored, and a later different one restarts the game. On the
	/// combat screens it returns before recording the new version, so the check repeats on the next
	/// call.
	/// </summary>
	public void CheckVersion(string version) {
		Debug.Log ("version retrieved: " + version);
		// Restart the game unless the player is in the middle of an expedition or skirmish.
		if (Managers.Display.CurrentScreen == TScreen.Combat ||
		    Managers.Display.CurrentScreen == TScreen.VehicleCombatCutscene)
		{
			return;
		}
		if (!String.IsNullOrEmpty(Version) && Version != version)
		{
			Managers.RestartGame();
		}
		Version = version;
	}

	void OnClickUpdate()
	{
		Managers.RestartGame();
	}
}
