/*
 * Covers settings, server replies, the guide, account deletion, telemetry, debug tools, version
 * and revision checks, the quality test and tutorial reporting, each driven through GameSession
 * and checked against managers, PlayerPrefs, engine state or recorded server calls. Tests that
 * change global engine state, such as Time.timeScale, QualitySettings, EngineLoop.FrameStep or
 * QuitRequested, set it back themselves.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	public class MetaTests : GameSession {
		[Fact]
		public void TheSettingsMenuKeepsTheMusicVolumeAcrossARestart() {
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			// The volume set here must survive a forced restart, read back once the champion popup
			// shows again.
			Do("SettingsPopup.OnMusicVolumeChanged 0.25");
			Do("SynapsePopup.RequestClose");
			Run(0.5f);

			Managers.ForceRestartGame();
			RunUntil(() => Object.FindObjectOfType<ChampionPopup>() != null);

			Assert.Equal(0.25f, Managers.Audio.MusicVolume);
		}

		[Fact]
		public void AReplysResultMessageIsShown() {
			BootToHideout();
			// The replaced reply carries a result_message array, whose text must show as a message
			// while the combat mode still switches to Tactics.
			Server.SetReply("switchCombatMode", new JObject { ["result_message"] = new JArray("Mode changed") });
			Do("HideoutController.GoToMainMenu");
			Do("SettingsPopup.OnToggleTacticsCombatTapped");
			RunUntilCalled("switchCombatMode");

			Assert.Contains("Mode changed", Do("show"));
			Assert.Equal(CombatMode.Tactics, Managers.Combat.GetCombatMode());
		}

		[Fact]
		public void TheGuideListsItsCategoriesAndAnUnknownGuideOpensIt() {
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			Do("MenuItemElement:Guide.OnTapped");
			Run(0.5f);
			Assert.Contains("Your Squad", Do("show"));

			// The error count is taken first, so an unknown guide ID passes only if it adds no
			// errors.
			int errors = Errors.Count;
			Do("GuideManager.OpenGuidePopupAndGoToID missing");
			Run(1f);
			Assert.Equal(errors, Errors.Count);
		}

		[Fact]
		public void DeletingTheAccountAsksFirstThenStartsOverWithANewAccount() {
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			Do("SettingsPopup.OnDeleteAccountTapped");
			// Before confirming, only the boot's getUserAccount call has been made; the confirm
			// brings a second, then the intro, with IntroPlayed reset to 0.
			Assert.Equal(1, CallCount("getUserAccount"));
			Do("ConfirmPopup.Confirm");
			RunUntil(() => CallCount("getUserAccount") == 2);
			RunUntil(() => Live<IntroCutsceneController>() != null);

			Assert.Equal(0, PlayerPrefs.GetInt("IntroPlayed"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TelemetryIsSentWhileThePlayerPlaysAndWhenTheGameQuits() {
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			Do("SynapsePopup.RequestClose");
			// The wait allows up to 60 seconds of game time for the first performance report,
			// which must mention the settings popup.
			RunUntil(() => CallCount("recordPerformanceData") > 0, 60f);
			Assert.Contains("settings_popup", Server.Calls.First(c => c.Key == "recordPerformanceData").Value.ToString());

			// One frame after quitting is enough for the session_ends event to be recorded.
			Application.Quit();
			EngineLoop.Frame();
			Assert.Equal("session_ends", Sent("recordEvent")["category"].ToString());
		}

		[Fact]
		public void ThreeTapsInACornerShowTheDebugPanelAndTheKeypadScalesTime() {
			BootToHideout();
			for (int i = 0; i < 3; i++) {
				// Each tap begins near the bottom-left corner in one frame and ends in the next;
				// three of them open the debug panel.
				Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(5, 5) });
				EngineLoop.Frame();
				Input.SetTouches();
				EngineLoop.Frame();
			}
			Assert.True(SRDebug.Instance.IsDebugPanelVisible);

			Input.SetKeyState(KeyCode.Keypad1, true, true, false);
			EngineLoop.Frame();
			Input.ResetState();
			Assert.Equal(0.1f, Time.timeScale, 3);
			// The time scale is global, so it is restored for the tests that follow.
			Time.timeScale = 1f;
		}

		[Fact]
		public void AClientOlderThanTheServersVersionRestartsInsteadOfPlaying() {
			// Setting version 2 in the init reply makes the client restart rather than play, so
			// init runs at least three times and the intro never appears.
			JObject init = Server.Reply("init");
			init["version"] = "2";
			Server.SetReply("init", init);

			RunUntil(() => CallCount("init") >= 3);
			Run(5f);

			Assert.Null(Live<IntroCutsceneController>());
		}

		[Fact]
		public void ANewServerRevisionIsKeptAndAnnouncedOnlyWhenItChanges() {
			int announced = 0;
			// Both boots receive revision 2, so only the first counts as a change and the listener
			// fires once.
			Messenger.AddListener(Messages.SERVER_REVISION_CHANGED, () => announced++);
			JObject init = Server.Reply("init");
			init["server_revision"] = 2;
			Server.SetReply("init", init);
			RunUntil(() => CallCount("init") == 1);
			Run(1f);

			Managers.ForceRestartGame();
			RunUntil(() => CallCount("init") == 2);
			Run(1f);

			Assert.Equal("2", AppInfo.ServerRevision);
			Assert.Equal(1, announced);
		}

		[Fact]
		public void TheDebugPanelsAutoRunOptionTapsWhatIsOnScreenOnceThePanelIsHidden() {
			BootToHideout();
			// BackQuote toggles the debug panel; AutoRun taps nothing while the panel is open, but
			// once it is hidden it opens and closes the chat popup, and turning AutoRun off
			// restores tutorials.
			Do("key BackQuote");
			EngineLoop.Frame();
			Do("option AutoRun true");
			Assert.True(TutorialManager.DisableTutorials);
			Run(5f);
			Assert.Null(Live<ChatPopup>());

			Do("key BackQuote");
			RunUntil(() => Live<ChatPopup>() != null);
			RunUntil(() => Live<ChatPopup>() == null);

			Do("key BackQuote");
			EngineLoop.Frame();
			Do("option AutoRun false");
			Do("key BackQuote");
			EngineLoop.Frame();
			Assert.False(TutorialManager.DisableTutorials);
		}

		[Fact]
		public void ASwitchedTestAccountSignsInAtTheNextStart() {
			BootToHideout();
			Do("DebugController.ChangeAccountSetup");
			Do("type @userIdField 2002");
			Do("type @passwordField secret-2002");
			Do("tap accountEnter");
			// Entering the account asks the game to quit; the flag is cleared before restarting so
			// the next init can be checked for the new user ID.
			Assert.True(EngineLoop.QuitRequested);

			EngineLoop.QuitRequested = false;
			Managers.ForceRestartGame();
			RunUntil(() => CallCount("init") == 2);
			Assert.Equal("2002", Sent("init")["user_id"].ToString());
		}

		[Fact]
		public void TheQualityTestLowersTheQualityWhileFramesAreSlow() {
			// The current level is kept so it can be restored, since quality settings are global.
			int level = QualitySettings.GetQualityLevel();
			// A frame step of a tenth of a second makes frames slow enough for the quality test to
			// lower the level to 0.
			EngineLoop.FrameStep = 1f / 10f;
			BootToHideout();
			RunUntil(() => PlayerPrefs.HasKey("quality_setting"), 120f);
			EngineLoop.FrameStep = 1f / 30f;

			Assert.Equal(0, PlayerPrefs.GetInt("quality_setting"));
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			QualitySettings.SetQualityLevel(level);
		}

		[Fact]
		public void AQuestsTutorialIsReadLineByLineAndReportedWithTheNextCall() {
			BootToHideout();
			Do("QuestElement:Champion.OnCollectTapped");
			// Each dialogue line is shown for a second before tapping; once the dialogue ends, the
			// next server call carries the tutorial analytics marked Completed.
			RunUntil(() => DialogueShows("The headquarters runs"));

			Run(1f);
			Do("DialoguePopup.OnTap");
			RunUntil(() => DialogueShows("Tap it to upgrade"));
			Run(1f);
			Do("DialoguePopup.OnTap");
			RunUntil(() => !Object.FindObjectOfType<DialogueController>().IsDialogueActive);

			Do("HideoutController.GoToStore");
			RunUntil(() => Server.Calls.Any(c => c.Value["tutorial_analytics"] != null));
			Assert.Contains("Completed", Server.Calls.Last(c => c.Value["tutorial_analytics"] != null).Value["tutorial_analytics"].ToString());
		}

		/// <summary>
		/// True only while a DialogueController exists, its dialogue is active and one of its child
		/// texts contains the given words.
		/// </summary>
		static bool DialogueShows(string text) {
			DialogueController dialogue = Object.FindObjectOfType<DialogueController>();
			return dialogue != null && dialogue.IsDialogueActive && dialogue.GetComponentsInChildren<TMPro.TMP_Text>().Any(label => label.text.Contains(text));
		}
	}
}
