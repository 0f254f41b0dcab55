/*
 * Drives the shared framework through whole sessions on simulated time: the managers' boot to
 * readiness, an init the server refuses, the merge of server replies into manager data, a console
 * handler that throws, and a popup's close handler. Each test acts through the GameSession
 * helpers, then checks what the game shows, what it logged and which calls reached the server.
 */
using System.Collections.Generic;
using DorvaDex.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	/// <summary>The game's framework as every job uses it: the start of the managers, the replies' readers, the popups.</summary>
	public class FrameworkTests : GameSession {
		[Fact]
		public void TheManagersStartReportTheirProgressAndAreReadyOnceTheServerAnswers() {
			List<int> progress = new List<int>();
			int ready = 0;
			Messenger<int>.AddListener("INIT_PROGRESS", progress.Add);
			Messenger.AddListener(Messenger.MANAGERS_BECAME_READY, () => ready++);

			RunUntil(() => ready > 0);
			// The extra second after readiness gives a second MANAGERS_BECAME_READY a chance to
			// fire, so the check for exactly one event means something.
			Run(1f);

			Assert.True(AbstractManagers.IsReady);
			Assert.Equal(1, ready);
			Assert.Equal(100, progress[progress.Count - 1]);
			Assert.True(CallCount("getUserAccount") == 1 && CallCount("init") == 1);
		}

		[Fact]
		public void AnInitTheServerRefusesShowsItsMessageAndTheManagersStayNotReady() {
			int ready = 0;
			Messenger.AddListener(Messenger.MANAGERS_BECAME_READY, () => ready++);
			JObject init = Server.Reply("init");
			// With a false result, the message list must be shown through the show command, and
			// the managers must not become ready.
			init["result"] = false;
			init["result_message"] = new JArray("Down for maintenance");
			Server.SetReply("init", init);

			RunUntil(() => CallCount("init") == 1);
			Run(5f);

			Assert.False(AbstractManagers.IsReady);
			Assert.Equal(0, ready);
			Assert.Contains("Down for maintenance", Do("show"));
		}

		[Fact]
		public void AReplysFieldsAreReadOutToTheirDefaultRefKeptListsReplacedAndKeyedBySelector() {
			BootToHideout();
			int xpForLevel3 = Managers.Card.GetXPReqForLevel(3);

			AbstractManagers.DispatchAPIResponse(new JSONObject("{\"config_data\": {\"mastery_power_increase\": 0.7}}"));
			Assert.Equal(0.7f, Managers.Card.GetMasteryModifier());
			// This reply's config_data has no mastery_power_increase, so the modifier goes back to
			// 0.2 instead of keeping 0.7. The XP table, also missing here, keeps its old values.
			// The shard list it does carry replaces the old one, so rank 1 now gives null.
			AbstractManagers.DispatchAPIResponse(new JSONObject("{\"config_data\": {\"shard_level\": {\"level\": [{\"id\": 7, \"num_shards\": 70}]}},"
				+ " \"user_tasks\": [{\"task_type\": 1, \"task_index\": 9, \"task_id_1\": 2, \"task_id_2\": 101, \"start_time\": 10, \"end_time\": 70}]}"));

			Assert.Equal(0.2f, Managers.Card.GetMasteryModifier());
			Assert.Equal(xpForLevel3, Managers.Card.GetXPReqForLevel(3));
			Assert.Equal(70, Managers.Card.GetShardCostForRank(7));
			Assert.Null(Managers.Card.GetShardCostForRank(1));
			ServiceTaskData task = Assert.Single(Managers.Task.Tasks);
			Assert.Equal(ServiceTaskData.TaskType.Construction, task.Category);
			Assert.Equal(101, task.TaskID2);
			Assert.Equal(70L, task.EndTime);
		}

		[Fact]
		public void AHandlerThatThrowsIsLoggedAndTheGameGoesOn() {
			BootToHideout();
			// Level -1 makes the handler throw. The console reports the throw and the log records
			// it, and the exception does not end the run.
			Assert.Contains("threw ArgumentOutOfRangeException", Do("CardsManager.GetXPReqForLevels -1 1"));
			Assert.Contains(Errors, e => e.Contains("CardsManager.GetXPReqForLevels"));

			Do("HideoutController.GoToMainMenu");
			Open<SettingsPopup>();
		}

		[Fact]
		public void ClosingAPopupAsksItsCloseHandlerAndOtherwiseCloses() {
			PassIntro();
			// The first open popup is the champion naming. Its close handler asks for confirmation
			// instead of closing, and Cancel keeps it open.
			Do("SynapsePopup:0.RequestClose");
			Run(0.5f);
			Assert.Contains("Are you sure you want to quit?", Do("show"));
			Do("ConfirmPopup.Cancel");
			Run(0.5f);
			Assert.NotNull(Object.FindObjectOfType<ChampionPopup>());

			Do("type Bobby");
			Do("ChampionPopup.Save");
			RunUntil(() => Object.FindObjectOfType<ChampionPopup>() == null);
			Assert.False(AbstractManagers.Popup.IsAnyPopupOpen());
		}
	}
}
