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
			Server.SetReply("switchCombatMode", new JObject { ["result_message"] = new JArray("Mode changed") });
			Do("HideoutController.GoToMainMenu");
			Do("SettingsPopup.OnToggleTacticsCombatTapped");
			RunUntil(() => CallCount("switchCombatMode") == 1);
			Run(0.5f);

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
			Assert.Equal(1, CallCount("getUserAccount"));
			Do("ConfirmPopup.Confirm");
			RunUntil(() => CallCount("getUserAccount") == 2);

			Assert.Equal(0, PlayerPrefs.GetInt("IntroPlayed"));
		}

		[Fact]
		public void TelemetryIsSentWhileThePlayerPlaysAndWhenTheGameQuits() {
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			Do("SynapsePopup.RequestClose");
			RunUntil(() => CallCount("recordPerformanceData") > 0, 60f);
			Assert.Contains("settings_popup", Server.Calls.First(c => c.Key == "recordPerformanceData").Value.ToString());

			Application.Quit();
			EngineLoop.Frame();
			Assert.Equal("session_ends", Server.Calls.Last(c => c.Key == "recordEvent").Value["category"].ToString());
		}
	}
}
