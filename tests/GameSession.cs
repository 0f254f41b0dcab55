using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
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
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.Hideout && Object.FindObjectOfType<HideoutController>() != null);
		}
	}
}
