/*
 * Runs an in-game debug overlay that shows the user ID and live FPS, memory and battery readings,
 * opens the SRDebugger panel, changes time scale and switches test accounts. Start waits until
 * authentication has a user ID, then hooks UpdatePerformanceDisplay into the performance manager,
 * so readings only begin after sign-in. Saved accounts live in one PlayerPrefs string
 * "saved_accounts" made of records ending in '.', each "userid,password,note". ChangeAccountSetup
 * turns those records into buttons, and ChangeInfoAndQuit stores the chosen credentials and quits
 * the app.
 */
using System;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.SynDebug;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DorvaDex.Data;

public class DebugController : ZaldatraBehaviourSingleton<DebugController> {
	[SerializeField]
	private Canvas canvas;
	[SerializeField]
	private SynTextMeshPro textUserID;
	[SerializeField]
	private SynTextMeshPro fpsValue;
	[SerializeField]
	private SynTextMeshPro memValue;
	[SerializeField]
	private SynTextMeshPro batValue;
	[SerializeField]
	private GameObject batLabel;
	[SerializeField]
	private GameObject accountLogin;
	[SerializeField]
	private TMP_InputField userIdField;
	[SerializeField]
	private TMP_InputField passwordField;
	[SerializeField]
	private TMP_InputField noteField;
	[SerializeField]
	private Button accountEnter;
	[SerializeField]
	private GameObject previousUsers;
	[SerializeField]
	private GameObject userButtonTemplate;
	[SerializeField]
	private SynTextMeshPro previousUsersLable;

	[SerializeField]
	private GameObject hierarchyBrowser;

	/// <summary>
	/// Stored as a local pref that defaults to true; the setter applies the value to the canvas at
	/// once and also persists it.
	/// </summary>
	private LocalPref_bool showDebugCanvas = new LocalPref_bool("showDebugCanvas", true);
	/// <summary>
	/// Holds the realtimeSinceStartup of recent corner taps, trimmed to the last three.
	/// </summary>
	private Queue<float> clicks = new Queue<float>();
	public bool ShowDebugCanvas {
		get {
			return showDebugCanvas.Value;
		}
		set {
			canvas.enabled = value;
			showDebugCanvas.Value = value;
		}
	}
	public GameObject HierarchyBrowser {
		get { return hierarchyBrowser; }
	}

	/// <summary>
	/// Runs as a coroutine that yields one frame at a time until Authentication exists and has a
	/// non-empty UserID. The battery readout stays hidden until a positive reading arrives.
	/// </summary>
	System.Collections.IEnumerator Start() {
		canvas.enabled = ShowDebugCanvas;
		while (Managers.Authentication == null || string.IsNullOrEmpty(Managers.Authentication.UserID)) {
			yield return null;
		}
		textUserID.text = "User ID: " + Managers.Authentication.UserID;
		batLabel.SetActive(false);
		batValue.gameObject.SetActive(false);
		Managers.Performance.UpdatePerformanceDisplay = UpdatePerformanceDisplay;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.BackQuote) || MonitorTripleTapCorners()) {
			if (SRDebug.Instance.IsDebugPanelVisible) {
				SRDebug.Instance.HideDebugPanel();
			} else {
				SRDebug.Instance.ShowDebugPanel(SRDebugger.DefaultTabs.Options);
			}
		}

		if (Input.GetKeyDown(KeyCode.Keypad0)) {
			// Acts as a pause toggle: 0 becomes 1 and any other value becomes 0, so a scale of 0.1
			// set with Keypad1 resumes at 1, not at 0.1.
			Time.timeScale = Time.timeScale == 0.0f ? 1.0f : 0.0f;
		}
		if (Input.GetKeyDown(KeyCode.Keypad1)) {
			// Keypad1 divides the scale by ten and Keypad2 multiplies it by ten; while paused at 0
			// both leave it at 0.
			Time.timeScale *= 0.1f;
		}
		if (Input.GetKeyDown(KeyCode.Keypad2)) {
			Time.timeScale *= 10.0f;
		}

		// && binds tighter than ||, so this is true when the panel is visible, or when the browser
		// exists and is active.
		ZaldatraInputModule.IgnoreRestrictedInputForDebugging = SRDebug.Instance.IsDebugPanelVisible || hierarchyBrowser != null && hierarchyBrowser.activeInHierarchy;
	}

	/// <summary>
	/// Gives half an inch in pixels when the DPI is known, so 320 dpi gives a 160 px corner;
	/// otherwise it falls back to 50 px.
	/// </summary>
	float cornerSize { get { return Screen.dpi > 0.0f ? Screen.dpi / 2.0f : 50.0f; } }

	bool MonitorTripleTapCorners() {
		for (int i = 0; i < Input.touchCount; ++i) {
			if (Input.touches[i].phase == TouchPhase.Began) {
				var position = Input.touches[i].position;
				// Check if touch intersects with debug corner
				if (cornerSize < position.x && position.x < Screen.width - cornerSize) {
					continue;
				}
				if (cornerSize < position.y && position.y < Screen.height - cornerSize) {
					continue;
				}
				clicks.Enqueue(Time.realtimeSinceStartup);

				// Only care about the last 3 touches
				while (clicks.Count > 3) {
					clicks.Dequeue();
				}

				// If we registered 3 taps recently, consider that a success
				if (clicks.Count == 3 && Time.realtimeSinceStartup - clicks.Peek() < 0.8) {
					clicks.Clear();
					return true;
				}
				// Only gotta pay attention to one touch at a time.
				break;
			}
		}

		return false;
	}

	void UpdatePerformanceDisplay(float fps, float mem, float bat) {
		fpsValue.text = string.Format("{0:0.0}", fps);
		memValue.text = string.Format("{0:0.0}", mem);
		// bat is a 0–1 fraction shown as a percent, so 0.5 becomes "50"; once a positive value
		// shows the label, later calls never hide it.
		batValue.text = string.Format("{0:0}", bat * 100);

		if (bat > 0) {
			batLabel.SetActive(true);
			batValue.gameObject.SetActive(true);
		}
	}

	public void ChangeAccountSetup() {
		accountLogin.SetActive(true);
		if (PlayerPrefs.HasKey("saved_accounts") && !string.IsNullOrEmpty(PlayerPrefs.GetString("saved_accounts"))) {
			previousUsers.SetActive(true);
			string[] savedUserInfo = PlayerPrefs.GetString("saved_accounts").Split('.');
			foreach (string info in savedUserInfo) {
				if (!string.IsNullOrEmpty(info)) {
					string[] user = info.Split(',');
					// Skips records that have no password field.
					if (user.Length < 2) {
						continue;
					}
					string userid = user[0];
					string password = user[1];
					//typing in the last value that was a note if else amke the label empty
					string description = user.Length > 2 && !string.IsNullOrEmpty(user[2]) ? " (" + user[2] + ")" : string.Empty;
					GameObject userOptionButton = GameObject.Instantiate(userButtonTemplate);
					userOptionButton.transform.SetParent(userButtonTemplate.transform.parent);
					userOptionButton.name = userid + "UserOption";
					Button optionButtonComponent = AssetUtils.GetOrAddComponent<Button>(userOptionButton);
					SynTextMeshPro label = userOptionButton.GetComponentInChildren<SynTextMeshPro>();
					label.text = userid + " - " + description;
					optionButtonComponent.onClick
										.AddListener(
											() => ChangeInfoAndQuit(
												userid,
												password,
												false
											)
										);
					userOptionButton.SetActive(true);
				}
			}
		} else {
			previousUsers.SetActive(false);
			if (previousUsersLable) {
				previousUsersLable.text = "No Previous Users Found";
			}
		}
		// Clearing first keeps a single listener when the panel is opened again; the field text is
		// read at click time, not now.
		accountEnter.onClick.RemoveAllListeners();
		accountEnter.onClick.AddListener(() => ChangeInfoAndQuit(userIdField.text, passwordField.text));
	} //ChangeAccountSetup

	/// <summary>
	/// Does nothing unless both the ID and the password are non-empty. A new record goes in front,
	/// so "a","p","n" with a stored "b,q,." gives "a,p,n.b,q,.", newest first.
	/// </summary>
	void ChangeInfoAndQuit(string userId, string password, bool saveinfo = true) {
		if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password)) {
			if (saveinfo) { //if this is a new login then save it just in case the user wants to test it again after a quit
				string noteFieldText = noteField.GetComponent<TMP_InputField>().text ?? string.Empty;
				string userToSave = userId + "," + password + "," + noteFieldText + ".";
				if (PlayerPrefs.HasKey("saved_accounts")) {
					string prevOptions = PlayerPrefs.GetString("saved_accounts");
					if (!string.IsNullOrEmpty(prevOptions)) {
						userToSave += prevOptions;
					}
				}
				PlayerPrefs.SetString("saved_accounts", userToSave);
				PlayerPrefs.Save();
			}
			// The next start signs in with this account.
			Managers.Authentication.SaveCredentials(userId, password);
			UnityEngine.Application.Quit();
		}
	} //ChangeInfoAndQuit


} //DebugController
