/*
 * Checks the first start: booting plays the intro, sends the champion's name and avatar data once,
 * and lands in the hideout with a building for every cell. Names of three or twenty-five
 * characters each get an Invalid Name message, nothing is sent and the game stays off the hideout.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	public class StartTests : GameSession {
		[Fact]
		public void AFirstStartPlaysTheIntroNamesTheChampionAndReachesTheHideout() {
			BootToHideout();

			Assert.Equal(1, PlayerPrefs.GetInt("IntroPlayed"));
			Assert.Equal("Bobby", Sent("setAvatarName")["name"].ToString());
			Assert.Equal(1, CallCount("setAvatarData"));
			Assert.NotEmpty(Managers.Hideout.Cells);
			Assert.All(Managers.Hideout.Cells, cell => Assert.NotNull(Managers.Hideout.GetBuilding(cell.BuildingID)));
		}

		[Fact]
		public void AChampionNameOutsideFourToTwentyFourLettersIsRefusedAndNothingIsSent() {
			PassIntro();
			// "Bob" is one short of four letters, and the x string is one over twenty-four.
			foreach (string name in new[] { "Bob", new string('x', 25) }) {
				Do("type " + name);
				Do("ChampionPopup.Save");
				Run(0.5f);
			}

			Assert.Equal(2, Object.FindObjectsOfType<MessagePopup>().Length);
			Assert.Contains("Invalid Name", Do("show"));
			Assert.Equal(0, CallCount("setAvatarName") + CallCount("setAvatarData"));
			Assert.NotNull(Live<ChampionPopup>());
			Assert.NotEqual(TScreen.Hideout, Managers.Display.CurrentScreen);
		}
	}
}
