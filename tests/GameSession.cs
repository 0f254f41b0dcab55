using System;
using System.Linq;
using GameServer;
using Host;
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

		protected GameSession() {
			Server = StandInServer.StartOnFreePort();
			Server.Quiet = true;
			AppInfo.SynapseServerUrl = Server.Url;
			Messenger.Cleanup();
			SceneManager.LoadScene(GameHost.FirstScene);
		}

		public override void Dispose() {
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
			return result;
		}

		protected int CallCount(string call) {
			return Server.Calls.Count(c => c.Key == call);
		}

		/// <summary>Boots a first start through the intro and the champion's name to the hideout.</summary>
		protected void BootToHideout() {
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
			Do("type Bobby");
			Do("ChampionPopup.Save");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.Hideout && Object.FindObjectOfType<HideoutController>() != null);
		}
	}
}
