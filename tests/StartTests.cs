using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests {
	public class StartTests : GameSession {
		[Fact]
		public void AFirstStartPlaysTheIntroNamesTheChampionAndReachesTheHideout() {
			BootToHideout();

			Assert.Equal(1, PlayerPrefs.GetInt("IntroPlayed"));
			Assert.Equal("Bobby", Server.Calls.Last(c => c.Key == "setAvatarName").Value["name"].ToString());
			Assert.Equal(1, CallCount("setAvatarData"));
			Assert.NotEmpty(Managers.Hideout.Cells);
			Assert.All(Managers.Hideout.Cells, cell => Assert.NotNull(Managers.Hideout.GetBuilding(cell.BuildingID)));
		}

		[Fact]
		public void AChampionNameShorterThanFourLettersIsRefusedAndNothingIsSent() {
			PassIntro();
			Do("type Bob");
			Do("ChampionPopup.Save");
			Run(1f);

			Assert.Contains("Invalid Name", Do("show"));
			Assert.Equal(0, CallCount("setAvatarName") + CallCount("setAvatarData"));
			Assert.NotEqual(TScreen.Hideout, Managers.Display.CurrentScreen);
		}
	}
}
