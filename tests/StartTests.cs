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
			Assert.Equal(4, Managers.Hideout.Cells.Count);
		}
	}
}
