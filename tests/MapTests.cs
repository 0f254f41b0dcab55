/*
 * Exercises the world map flow against a GameSession: booting to the hideout, opening the world
 * picker, choosing a world, then checking the loaded scenes, node types, HUD icons, the details
 * popup, exploration, filters and leaderboards. Each test drives the game with Do command strings,
 * lets it run with Run or RunUntil, and then reads managers, live scene objects and the calls
 * recorded as sent to the server (Sent, CallCount). OpenWorld bundles the picker steps that
 * several tests share, and AssertNoMapErrors checks the collected Errors. Expected texts and
 * numbers rest on the data the session boots with.
 */
using System;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	public class MapTests : GameSession {
		/// <summary>
		/// Single throws when no node or more than one node has this LocationID, so a missing or
		/// duplicated map node fails the test here.
		/// </summary>
		static MapNode Node(string location) {
			return Object.FindObjectsOfType<MapNode>().Single(n => n.LocationID == location);
		}

		void AssertNoMapErrors() {
			// An error counts when its message contains any of these class names as a substring;
			// errors that name none of them are ignored.
			string[] ours = { "MapController", "MapNode", "MapLocationDetailsPopup", "MissionManager", "VehicleNavigator", "Leaderboard", "WorldNode", "MapSelection" };
			Assert.DoesNotContain(Errors, e => ours.Any(e.Contains));
		}

		/// <summary>The hideout's world button, then the picker's world: the world's map is up with its details popup.</summary>
		MapLocationDetailsPopup OpenWorld(int worldID) {
			// Each step waits for the screen the next one needs: the picker's WorldNode objects
			// before the tap, and the details popup before returning.
			Do("HideoutController.GoToVehicleMission");
			RunUntil(() => Live<WorldNode>() != null, 10f);
			Do("tap World " + worldID);
			// The short run gives the confirm popup time to appear before it is confirmed.
			Run(0.5f);
			Do("ConfirmPopup.Confirm");
			RunUntil(() => Live<MapLocationDetailsPopup>() != null, 10f);
			Run(0.5f);
			return Live<MapLocationDetailsPopup>();
		}

		[Fact]
		public void TheWorldButtonOpensThePickerAndTheChosenWorldShowsItsMissionsAtTheNextOne() {
			BootToHideout();
			Do("HideoutController.GoToVehicleMission");
			RunUntil(() => Live<WorldNode>() != null, 10f);
			Assert.Equal(TScreen.WorldMap, Managers.Display.CurrentScreen);
			Assert.True(SceneManager.GetSceneByName("MapSelectionV2").isLoaded);
			Assert.Equal("Rifthaven", Text(Object.FindObjectsOfType<WorldNode>().Single(n => n.name == "World 1"), "label"));

			Do("tap World 1");
			Run(0.5f);
			Assert.Contains("Travel to Rifthaven?", Do("show"));
			Do("ConfirmPopup.Confirm");
			RunUntil(() => Live<MapLocationDetailsPopup>() != null, 10f);
			Run(0.5f);

			Assert.True(SceneManager.GetSceneByName("RifthavenScene").isLoaded);
			// Choosing a world removes the picker's controller, so it no longer takes input over
			// the world map.
			Assert.Null(Live<WorldMapSelectionController>());
			Assert.Equal(1, Managers.Map.SelectedMapID);
			Assert.Equal(MapManager.MapPointType.Mission, Node("802").MapPointType);
			Assert.Equal(MapManager.MapPointType.Arena, Node("arena").MapPointType);
			// The hideout node is typed NONE, which is what leaves it without a HUD icon in the
			// count below.
			Assert.Equal(MapManager.MapPointType.NONE, Node("hideout").MapPointType);
			// A HUD icon for each mission node (the hideout's node has none).
			int missionNodes = GameHost.RifthavenNodes.Count(p => Managers.Missions.GetMissions(m => m.WorldID == 1 && m.MissionPlacement == p).Count > 0);
			Assert.Equal(missionNodes, Object.FindObjectsOfType<MapNodeHudElement>().Count(h => h.TappedCallback != null));
			// The next mission of the world is selected: 801 is won, so 802 is open.
			Assert.Equal("Lantern Row", Text(Live<MapLocationDetailsPopup>(), "nameLabel"));
			AssertNoMapErrors();
		}

		[Fact]
		public void ThePickerSendsHomeOrSaysAWorldIsNotYetAvailable() {
			BootToHideout();
			Do("HideoutController.GoToVehicleMission");
			RunUntil(() => Live<WorldNode>() != null, 10f);

			Do("tap World 2");
			Run(0.5f);
			Assert.Contains("Gloomweave is not yet available.", Do("show"));
			Do("ConfirmPopup.Confirm");
			Run(1f);
			Assert.Equal(0, Managers.Map.SelectedMapID);
			Assert.False(SceneManager.GetSceneByName("GloomweaveScene").isLoaded);
			Assert.NotNull(Live<WorldMapSelectionController>());

			Do("tap World 0");
			Run(0.5f);
			Assert.Contains("Return to your base?", Do("show"));
			Do("ConfirmPopup.Confirm");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.Hideout && Live<HideoutController>() != null, 10f);
		}

		[Fact]
		public void TheOlderPickerOpensAWorldOnceItsBuildingReachesTheLevel() {
			// The callback edits the init reply before boot, setting level 2 on the user_buildings
			// entry with building_id 100; First throws if that entry is absent.
			BootToHideout(init => ((JArray)init["user_buildings"]).First(c => (int)c["building_id"] == 100)["level"] = 2);
			Do("HideoutController.GoToVehicleMission");
			RunUntil(() => Live<WorldNode>() != null, 10f);
			// The older picker is reached from the world screen's map selection button, not from
			// the hideout.
			Do("MapController.OnTapMapSelectionButton");
			RunUntil(() => Live<MapSelectionController>() != null, 10f);

			Button[] buttons = Live<MapSelectionController>().GetComponentsInChildren<Button>();
			Assert.True(buttons.Single(b => b.name == "rifthaven").interactable);
			// Gloomweave needs the headquarters at level 2 (it is at 2); Arcos the vehicle yard at 3 (it is at 1).
			Assert.True(buttons.Single(b => b.name == "gloomweave").interactable);
			Assert.False(buttons.Single(b => b.name == "arcos").interactable);

			// Tapping the non-interactable Arcos button must leave the older picker open; only
			// Gloomweave goes on to load its scene.
			Do("tap arcos");
			Run(1f);
			Assert.NotNull(Live<MapSelectionController>());
			Do("tap gloomweave");
			RunUntil(() => SceneManager.GetSceneByName("GloomweaveScene").isLoaded, 10f);
			Assert.Equal(2, Managers.Map.SelectedMapID);
			// Loading Gloomweave also unloads the picker scene.
			Assert.False(SceneManager.GetSceneByName("MapSelectionV2").isLoaded);
			AssertNoMapErrors();
		}

		[Fact]
		public void AMissionsDetailsShowItsStateRewardsByDifficultyAndItsNeighbours() {
			BootToHideout();
			MapLocationDetailsPopup popup = OpenWorld(1);

			Assert.Equal("First Completion:", Text(popup, "rewardsLabel"));
			Assert.Equal("Who turned off the lights?", Text(popup, "dialogueText"));
			Assert.Equal("3/5", Text(popup, "lanternsLabel"));
			Assert.True(Shown(popup, "attackButton"));
			Assert.False(Shown(popup, "exploreButton"));
			Assert.Equal("60", Text(popup, "Quantity"));
			Do("MapLocationDetailsPopup.OnDifficultyRightPressed");
			Run(0.2f);
			Assert.Equal("90", Text(popup, "Quantity"));
			// Both presses land before a single run, so presses queue and do not need a frame
			// each.
			Do("MapLocationDetailsPopup.OnDifficultyRightPressed");
			Do("MapLocationDetailsPopup.OnDifficultyRightPressed");
			Run(0.2f);
			Assert.Equal("150", Text(popup, "Quantity"));

			// Going back selects the won mission 801: the label reads "Reward:", and the explore
			// button replaces attack.
			Do("MapLocationDetailsPopup.OnPrevTapped");
			Run(0.2f);
			// The same popup instance is refilled for each selection rather than rebuilt.
			Assert.Same(popup, Live<MapLocationDetailsPopup>());
			Assert.Equal("Harbour Watch", Text(popup, "nameLabel"));
			Assert.Equal("Smugglers at the docks.\nDrive them off.", Text(popup, "descLabel"));
			Assert.Equal("Reward:", Text(popup, "rewardsLabel"));
			Assert.False(Shown(popup, "attackButton"));
			Assert.True(Shown(popup, "exploreButton"));
			Assert.False(Shown(popup, "dialogue"));

			// Tapping a map node selects it in the open popup; from 803 the next entry is the
			// arena, which swaps the mission group for the arena group.
			Do("tap Node 803");
			Run(0.2f);
			Assert.Equal("Old Bridge", Text(popup, "nameLabel"));
			Do("MapLocationDetailsPopup.OnNextTapped");
			Run(0.2f);
			Assert.Equal("Rank #42", Text(popup, "currentRankLabel"));
			Assert.True(Shown(popup, "arenaGroup"));
			Assert.False(Shown(popup, "missionGroup"));
			AssertNoMapErrors();
		}

		[Fact]
		public void TheAttackButtonStartsTheMissionsBattleAtTheChosenDifficulty() {
			BootToHideout();
			OpenWorld(1);
			Do("MapLocationDetailsPopup.OnDifficultyRightPressed");
			Do("MapLocationDetailsPopup.OnActionTapped");
			RunUntil(() => CallCount("startBattle") == 1, 5f);

			JObject call = Sent("startBattle");
			Assert.Equal("lantern_row", (string)call["battle_id"]);
			Assert.Equal((int)TCombatType.Mission, (int)call["type"]);
			Assert.Equal("{\"difficulty\":2}", (string)call["extra_battle_data"]);
		}

		[Fact]
		public void TheArenaShowsTheRankAndAsksFirstWhenTheChestsAreFull() {
			// Three chests fill slots 0, 1 and 2, each with an end_time far after its start_time,
			// so every slot is taken when the arena is entered.
			BootToHideout(init => init["pvp_chests"] = new JArray(Enumerable.Range(0, 3).Select(slot =>
				new JObject { ["chest_type"] = 1, ["slot"] = slot, ["data"] = new JObject { ["id"] = 801, ["difficulty"] = 1, ["rarity"] = 1 }, ["start_time"] = 1, ["end_time"] = 4102444800L })));
			Do("HideoutController.GoToMission");
			RunUntil(() => Live<MissionSelectionPopup>() != null, 5f);
			Do("MissionSelectionPopup.OnArenaTapped");
			RunUntil(() => Live<MapLocationDetailsPopup>() != null, 10f);
			Run(0.5f);
			MapLocationDetailsPopup popup = Live<MapLocationDetailsPopup>();

			Assert.Equal("Rank #42", Text(popup, "currentRankLabel"));
			Assert.Equal("1200/2000", Text(popup, "rankProgressLabel"));
			Assert.Equal("rank_silver", popup.transform.Find("currentRankIcon").GetComponent<Image>().sprite.name);
			Assert.Equal("rank_gold", popup.transform.Find("nextRankIcon").GetComponent<Image>().sprite.name);

			// With the slots full, the action shows the Chests Full message and sends nothing;
			// only tapping its button lets startBattle go out.
			Do("MapLocationDetailsPopup.OnActionTapped");
			Run(1f);
			Assert.Contains("Chests Full", Do("show"));
			Assert.Equal(0, CallCount("startBattle"));

			Do("tap MessagePopup/Button");
			RunUntil(() => CallCount("startBattle") == 1, 5f);
			Assert.Equal("arena", (string)Sent("startBattle")["battle_id"]);
		}

		[Fact]
		public void ExploringAWonMissionSpendsEnergyAndShowsTheRewards() {
			BootToHideout();
			MapLocationDetailsPopup popup = OpenWorld(1);
			Do("MapLocationDetailsPopup.OnPrevTapped");
			// The true argument includes inactive children, so the button is found even while
			// hidden.
			Button explore = popup.GetComponentsInChildren<Button>(true).Single(b => b.name == "exploreButton");

			Do("MapLocationDetailsPopup.OnExploreTapped");
			RunUntil(() => CallCount("exploreMission") == 1, 5f);
			Run(0.2f);
			// The button, off while the call is out, is on again for the next exploration.
			Assert.True(explore.interactable);

			JObject call = Sent("exploreMission");
			Assert.Equal(801, (int)call["mission_id"]);
			Assert.Equal(1, (int)call["explore_amount"]);
			Assert.Equal(2, Managers.Missions.userMissionData.CurrentEnergy);
			Assert.Equal("2/5", Text(popup, "lanternsLabel"));
			Assert.Contains("Reward Popup", Do("show"));
			AssertNoMapErrors();
		}

		[Fact]
		public void TheScoutingVehicleDrivesToTheExploredMissionAndBackAtTheSamePaceEachTrip() {
			BootToHideout();
			OpenWorld(1);
			Do("MapLocationDetailsPopup.OnPrevTapped");
			VehicleNavigator scout = Live<VehicleNavigator>();
			Vector3 home = Node("hideout").transform.position;
			Vector3 target = Node("801").transform.position;
			// The vehicle stays hidden until the first exploration is sent.
			Assert.False(scout.transform.Find("Vehicle").gameObject.activeSelf);

			for (int trip = 0; trip < 2; trip++) {
				Do("MapLocationDetailsPopup.OnExploreTapped");
				// The wait needs both this trip's exploreMission call (trip + 1 in all) and the
				// vehicle shown.
				RunUntil(() => CallCount("exploreMission") == trip + 1 && scout.transform.Find("Vehicle").gameObject.activeSelf, 5f);
				Run(0.1f);
				TMP_Text remaining = Object.FindObjectsOfType<TMP_Text>().Single(t => t.name == "Time Remaining");
				Assert.Equal(home, scout.transform.position);
				Assert.Equal("00:01:00", remaining.text);

				Later(30);
				Assert.True(Vector3.Distance((home + target) / 2, scout.transform.position) < 1f, "halfway out at " + scout.transform.position);
				Later(60);
				Assert.Equal(target, scout.transform.position);
				Assert.Equal("00:01:30", remaining.text);
				Later(150);
				Assert.Equal(home, scout.transform.position);
			}
			AssertNoMapErrors();
		}

		/// <summary>The clock moves on by the given seconds (the game's clock is the server's).</summary>
		void Later(long seconds) {
			// Only the server time jumps; the short run afterwards gives the scene a tick to move
			// the vehicle and update its labels.
			DorvaDex.AbstractManagers.GameTime.SetServerTime(DorvaDex.AbstractManagers.GameTime.seconds + seconds);
			Run(0.1f);
		}

		[Fact]
		public void AFilterButtonHidesAndShowsTheIconsOfItsKindOnly() {
			BootToHideout();
			OpenWorld(1);
			// An icon belongs to the WorldToCanvasFollower whose transform is a child of the node,
			// and it counts as shown while its follower object is active.
			Func<string, bool> iconShown = location => Object.FindObjectsOfType<WorldToCanvasFollower>().Single(f => f.transform.parent == Node(location).transform).follower.gameObject.activeSelf;
			Assert.True(iconShown("802") && iconShown("arena"));

			// The mission filter hides every mission icon, 801 and 802 alike, but not the arena's;
			// a second tap of the same filter brings them back.
			Do("MapController.OnTapFilterButton " + (int)MapManager.MapPointType.Mission);
			Assert.False(iconShown("802"));
			Assert.False(iconShown("801"));
			Assert.True(iconShown("arena"));

			Do("MapController.OnTapFilterButton " + (int)MapManager.MapPointType.Mission);
			Assert.True(iconShown("802"));
		}

		[Fact]
		public void SelectingAWorldThatIsAlreadyShownRefillsItsNodes() {
			BootToHideout();
			OpenWorld(1);
			int huds = Object.FindObjectsOfType<MapNodeHudElement>().Length;

			Do("MapController.SelectWorld 1 arena");
			Run(1f);

			Assert.Equal(1, Enumerable.Range(0, SceneManager.sceneCount).Count(i => SceneManager.GetSceneAt(i).name == "RifthavenScene"));
			Assert.Equal(huds, Object.FindObjectsOfType<MapNodeHudElement>().Length);
			Assert.True(Shown(Live<MapLocationDetailsPopup>(), "arenaGroup"));
			AssertNoMapErrors();
		}

		[Fact]
		public void TheLeaderboardsListTheBoardsAndTheTopPlayersWithThePlayersOwnRowAppendedAndATapShowsAnotherBoard() {
			BootToHideout();
			Do("HideoutController.GoToLeaderboards");
			RunUntil(() => Object.FindObjectsOfType<LeaderboardNameElement>().Length > 1, 5f);
			Run(0.5f);

			Assert.Equal(1, CallCount("getLeaderboards"));
			LeaderboardPopup popup = Live<LeaderboardPopup>();
			Assert.Equal(new[] { "Arena", "Adventure" }, popup.GetComponentsInChildren<LeaderboardElement>().Select(e => Text(e, "Title")));
			Assert.Equal("Top: Ada", Text(popup.GetComponentsInChildren<LeaderboardElement>()[0], "DisplayedName"));
			LeaderboardNameElement[] rows = popup.GetComponentsInChildren<LeaderboardNameElement>();
			Assert.Equal(new[] { "Ada", "Bram", "Cyd", "Player" }, rows.Select(r => Text(r, "Name")));
			// The top row shows a rank icon, while the appended row shows its numeric rank
			// instead.
			Assert.True(rows[0].transform.Find("RankIcon").gameObject.activeSelf);
			Assert.Equal("42", Text(rows[3], "RankLabel"));
			Assert.True(rows[3].transform.Find("RankLabel").gameObject.activeSelf);
			Assert.Equal(Color.blue, rows[3].transform.Find("Name").GetComponent<TMP_Text>().color);
			Assert.NotEqual(Color.blue, rows[0].transform.Find("Name").GetComponent<TMP_Text>().color);

			Do("tap LeaderboardElement:Adventure");
			// No run comes between the tap and the check, so switching boards takes effect at
			// once; on this board the player is the second row and no row is appended.
			Assert.Equal(new[] { "Ada", "Bobby", "Cyd" }, popup.GetComponentsInChildren<LeaderboardNameElement>().Select(r => Text(r, "Name")));
			Assert.Equal(Color.blue, popup.GetComponentsInChildren<LeaderboardNameElement>()[1].transform.Find("Name").GetComponent<TMP_Text>().color);
		}
	}
}
