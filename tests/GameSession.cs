using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	/// <summary>
	/// A game started the way the host starts it, on simulated time, against its own server stand-in.
	/// </summary>
	public abstract class GameSession : EngineTest {
		protected readonly StandInServer Server;

		/// <summary>The errors and exceptions the game logged.</summary>
		protected readonly List<string> Errors = new List<string>();

		protected GameSession() {
			Application.logMessageReceived += OnLog;
			Server = StandInServer.StartOnFreePort();
			Server.Quiet = true;
			AppInfo.SynapseServerUrl = Server.Url;
			Messenger.Cleanup();
			AbstractManagers.SetCredentials(null, null);
			SceneManager.LoadScene(GameHost.FirstScene);
		}

		void OnLog(string message, string stackTrace, LogType type) {
			if (type == LogType.Error || type == LogType.Exception) {
				Errors.Add(message + "\n" + stackTrace);
			}
		}

		public override void Dispose() {
			Application.logMessageReceived -= OnLog;
			base.Dispose();
			Server.Dispose();
		}

		/// <summary>Runs frames until the condition holds; fails after the given simulated seconds.</summary>
		protected void RunUntil(Func<bool> done, float seconds = 60f) {
			Assert.True(EngineLoop.RunUntil(done, (int)(seconds / EngineLoop.FrameStep)), "timed out");
		}

		protected void Run(float seconds) {
			EngineLoop.RunFrames((int)(seconds / EngineLoop.FrameStep));
		}

		/// <summary>What a player types at the host.</summary>
		protected string Do(string command) {
			string result = CommandConsole.Run(command);
			Assert.DoesNotContain("> no ", result);
			Assert.DoesNotContain("> unknown command", result);
			return result;
		}

		protected int CallCount(string call) {
			return Server.Calls.Count(c => c.Key == call);
		}

		/// <summary>What the game sent with its last request of the call.</summary>
		protected JObject Sent(string call) {
			return Server.Calls.Last(c => c.Key == call).Value;
		}

		/// <summary>Runs until the game has sent the call (count times), then lets its reply land.</summary>
		protected void RunUntilCalled(string call, int count = 1) {
			RunUntil(() => CallCount(call) >= count, 10f);
			Run(0.5f);
		}

		protected static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		/// <summary>The item's row in a reply's "user_items".</summary>
		protected static JObject UserItem(JObject reply, int item) {
			return reply["user_items"].Cast<JObject>().First(i => (int)i["item_id"] == item);
		}

		protected static T Live<T>() where T : Object {
			return Object.FindObjectOfType<T>();
		}

		/// <summary>Waits until an object of the type (a popup) shows, then lets it settle.</summary>
		protected T Open<T>() where T : Component {
			RunUntil(() => Live<T>() != null, 5f);
			Run(0.5f);
			return Live<T>();
		}

		/// <summary>A player's tap on an object that takes pointer clicks (a building, a list row, a button).</summary>
		protected void Tap(Component target) {
			ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			Run(0.3f);
		}

		/// <summary>The text the label of that name under root shows: its own child first, then the nearest shown, then a hidden one.</summary>
		protected static string Text(Component root, string name) {
			Transform own = root.transform.Find(name);
			TMP_Text label = own != null ? own.GetComponent<TMP_Text>() : null;
			if (label == null) {
				label = root.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.name == name) ?? root.GetComponentsInChildren<TMP_Text>(true).FirstOrDefault(t => t.name == name);
			}
			return label != null ? label.text : null;
		}

		/// <summary>Whether the object of that name under root is shown.</summary>
		protected static bool Shown(Component root, string name) {
			return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject.activeInHierarchy;
		}

		/// <summary>Boots a first start through the intro's taps to the champion's naming.</summary>
		protected void PassIntro() {
			RunUntil(() => Object.FindObjectOfType<IntroCutsceneController>() != null);
			RunUntil(() => {
				if (Object.FindObjectOfType<ChampionPopup>() != null) {
					return true;
				}
				if (Object.FindObjectOfType<IntroCutsceneController>() != null) {
					Do("IntroCutsceneController.OnTap");
				}
				Run(1f);
				return false;
			});
		}

		/// <summary>
		/// Boots a first start through the intro and the champion's name to the hideout, the server's init
		/// reply changed first when asked.
		/// </summary>
		protected void BootToHideout(Action<JObject> changeInit = null) {
			if (changeInit != null) {
				JObject init = Server.Reply("init");
				changeInit(init);
				Server.SetReply("init", init);
			}
			PassIntro();
			Do("type Bobby");
			Do("ChampionPopup.Save");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.Hideout && Live<HideoutController>() != null);
		}

		/// <summary>The building on the hideout's cell.</summary>
		protected static HideoutBuilding Building(int cell) {
			return Object.FindObjectsOfType<HideoutBuilding>().First(b => b.Cell != null && b.Cell.CellID == cell);
		}

		/// <summary>Waits until every cell of the hideout shows its building.</summary>
		protected void RunUntilBuildingsShown() {
			RunUntil(() => Object.FindObjectsOfType<HideoutBuilding>().Count(b => b.Cell != null) == Managers.Hideout.Cells.Count, 10f);
			Run(0.5f);
		}

		/// <summary>From the hideout through the mission picker to the world map, the mission's node, its popup and Attack: the lane battle, once its first round is under way.</summary>
		protected BattleController StartLaneBattle() {
			Do("HideoutController.GoToMission");
			Run(1f);
			Do("MissionSelectionPopup.OnAdventureTapped");
			RunUntil(() => Object.FindObjectsOfType<MapNode>().Any(n => n.LocationID == "690"));
			Run(1f);
			Do("tap Node 690");
			RunUntil(() => Live<MapLocationDetailsPopup>() != null);
			Do("MapLocationDetailsPopup.OnActionTapped");
			RunUntil(() => Live<BattleController>() != null && Live<BattleController>().GetTurn() >= 1);
			return Live<BattleController>();
		}

		/// <summary>The device's back key, pressed once.</summary>
		protected void PressBackKey() {
			Input.SetKeyState(KeyCode.Escape, true, true);
			Run(0.1f);
			Input.ResetState();
		}

		/// <summary>The settings menu's mailbox, once its mail has come.</summary>
		protected void OpenMailbox() {
			Do("HideoutController.GoToMainMenu");
			Run(0.5f);
			Do("MenuItemElement:Mailbox.OnTapped");
			RunUntilCalled("getMailMessages");
		}
	}
}
