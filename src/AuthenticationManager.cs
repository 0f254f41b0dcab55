using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Signs the player in before the game talks to the server: creates ServerAPI, takes the account
/// kept in PlayerPrefs or, on a first start, asks the server for a new one ("getUserAccount") and
/// keeps it, then hands the credentials to ServerAPI. InitializationManager sends "init" once
/// IsSignedIn holds.
/// </summary>
public class AuthenticationManager : AbstractManager {
	public const string USER_ID_KEY = "user_id";
	public const string PASSWORD_KEY = "user_password";

	public string UserID { get { return AbstractManagers.UserID; } }

	public bool IsSignedIn { get; private set; }

	/// <summary>
	/// Set when a reply says the kept credentials are not valid ("invalid_credentials"), so the
	/// account on this device must be synced with the player's publisher account.
	/// </summary>
	public bool RequiresSync { get; private set; }

	public override void PreInit() {
		IsSignedIn = false;
		RequiresSync = false;
		if (!ServerAPI.HasInstance) {
			ServerAPI.CreateServerAPI();
		}
		string userId = PlayerPrefs.GetString(USER_ID_KEY, string.Empty);
		string password = PlayerPrefs.GetString(PASSWORD_KEY, string.Empty);
		if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password)) {
			SignIn(userId, password);
		}
	}

	public override void Startup() {
		if (IsSignedIn) {
			_status = TManagerStatus.Started;
			return;
		}
		_status = TManagerStatus.Initializing;
		StartCoroutine(ServerAPI.GetUserAccount(OnUserAccount));
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json) {
		if (new GameServiceResponse(json).InvalidCredentials) {
			RequiresSync = true;
		}
	}

	/// <summary>
	/// Keeps an account for the next start (also used by the debug account switch).
	/// </summary>
	public void SaveCredentials(string userId, string password) {
		PlayerPrefs.SetString(USER_ID_KEY, userId);
		PlayerPrefs.SetString(PASSWORD_KEY, password);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Opens the publisher's account window, where the player signs in to sync this device.
	/// </summary>
	public void PromptAccountSync() {
		RequiresSync = false;
		KongregateGameObject.OnButtonSelected();
	}

	/// <summary>
	/// The new account is in the reply's echoed request. Without one the boot keeps waiting, as
	/// it does after a failed "init".
	/// </summary>
	private void OnUserAccount(JSONObject json) {
		ServiceRequestData account = new GameServiceResponse(json).Request;
		if (string.IsNullOrEmpty(account.UserID) || string.IsNullOrEmpty(account.Password)) {
			Debug.LogError("getUserAccount: the reply holds no account");
			return;
		}
		SaveCredentials(account.UserID, account.Password);
		SignIn(account.UserID, account.Password);
		_status = TManagerStatus.Started;
	}

	private void SignIn(string userId, string password) {
		AbstractManagers.SetCredentials(userId, password);
		ServerAPI.RefreshServerCredentials();
		IsSignedIn = true;
	}
}
