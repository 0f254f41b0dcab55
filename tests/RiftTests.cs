/*
 * Xunit scenarios that drive a game session from the hideout through the rift map, the vehicle
 * yard, ship launches, trips and battle replays. Each test may first replace a canned server
 * reply, then boots with BootToHideout and drives the interface with named actions through Do, Tap
 * and Run. It then asserts on the requests recorded by Sent and CallCount, on objects found in the
 * scene and on the logged Errors. The helpers near the top build ship and map replies out of the
 * init data, so the scenarios can put ships on chosen trips without restating whole records.
 */
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	/// <summary>
	/// Inherits the session helpers (Server, Do, Run, RunUntil, Sent, CallCount, Errors, Now,
	/// Managers) from GameSession, so each test works on one booted session.
	/// </summary>
	public class RiftTests : GameSession {
		/// <summary>Ship 1 of the data file, out to the Timber Outpost (3, 2) on the given times.</summary>
		JObject ShipOut(long launch, long arrival, long back) {
			// The cast is needed because indexing a JToken cannot assign fields. The three times
			// are compared with Now in seconds by the trip tests below.
			JObject ship = (JObject)DataShip(0);
			ship["launch_time"] = launch;
			ship["arrival_time"] = arrival;
			ship["return_time"] = back;
			// (3, 2) is the same destination the launch test expects sendVehicleToDestination to
			// carry, so a ship built here matches one launched through the interface.
			ship["destination_x"] = 3;
			ship["destination_y"] = 2;
			return ship;
		}

		/// <summary>The map's reply with the ships given in place of the player's own.</summary>
		JObject MapWithShips(params JToken[] ships) {
			JObject reply = Server.Reply("getRiftMap");
			// Replaces the whole vehicle list. Calling it with no arguments gives a player with no
			// ships.
			reply["user_vehicle_data"] = new JArray(ships);
			return reply;
		}

		/// <summary>
		/// Reads the ship at the given position in the init reply's user_vehicle_data. Index 0 is
		/// the ship the tests call ship 1 and index 1 is ship 2.
		/// </summary>
		JToken DataShip(int index) {
			return Server.Reply("init")["user_vehicle_data"][index];
		}

		void OpenRiftMap() {
			Do("HideoutController.GoToRiftMap");
			// Waits for both the screen switch and at least three labels, the node count the map
			// tests assert. Checking only the screen could return before the labels have spawned.
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.RiftMap && Labels().Length >= 3);
			Run(0.5f);
		}

		static RiftMapNodeLabel[] Labels() {
			return Object.FindObjectsOfType<RiftMapNodeLabel>();
		}

		static string[] LabelTexts() {
			// Gathers the text of every TMP_Text under every node label and drops empty strings,
			// so the Contains checks match a node name on any of its text parts.
			return Labels().SelectMany(l => l.GetComponentsInChildren<TMP_Text>()).Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
		}

		/// <summary>Taps the hideout's vehicle yard and its special button.</summary>
		void OpenYard() {
			// Waits until a building with that ID exists, because the First call on the next line
			// throws if none does.
			RunUntil(() => Object.FindObjectsOfType<HideoutBuilding>().Any(b => b.Building != null && b.Building.ID == 301));
			Tap(Object.FindObjectsOfType<HideoutBuilding>().First(b => b.Building != null && b.Building.ID == 301));
			Do("HideoutSelectionUI.SpecialSelected");
			Run(0.5f);
		}

		/// <summary>From the rift map: the outpost's launch button, ship 1 in the yard, the launch preparation.</summary>
		void PrepareLaunch() {
			Do("RiftMapNodeLabel:Timber.OnTapped");
			Do("RiftNodePopup.OnButtonTapped");
			Run(0.5f);
			Do("VehicleYardPopup.OnAction");
			Run(0.5f);
		}

		/// <summary>Drags the first equipment slider of the launch preparation to the value.</summary>
		void DragCharge(long value) {
			Do("VehicleInventoryElement.OnSliderBeginDrag");
			// The value goes onto the slider without notification, and the explicit
			// OnSliderValueChanged after it then runs the element's own handling once, inside a
			// begin and end drag pair.
			Do("SynSlider.SetValueWithoutNotify " + value);
			Do("VehicleInventoryElement.OnSliderValueChanged");
			Do("VehicleInventoryElement.OnSliderEndDrag");
		}

		static Transform ShipModelOf(RiftMapPath path) {
			return path.transform.Find("Ship");
		}

		[Fact]
		public void TheRiftMapShowsTheNodesAroundTheBaseAndFetchesMoreAtItsEdge() {
			BootToHideout();
			OpenRiftMap();

			// Exactly one getRiftMap call is expected when the map opens. The later fetch for far
			// nodes goes through getRiftMapData instead.
			Assert.Equal(1, CallCount("getRiftMap"));
			Assert.Contains("Timber Outpost", LabelTexts());
			Assert.Contains("Gold Outpost", LabelTexts());
			Assert.Contains("Vexa", LabelTexts());
			Assert.Equal(3, Object.FindObjectsOfType<RiftMapNode>().Length);
			// A node at (60, 0, 40) is the one the trip tests later draw lines to and from.
			Assert.Contains(Object.FindObjectsOfType<RiftMapNode>(), n => n.transform.localPosition == new Vector3(60f, 0f, 40f));
			MapCameraController camera = Object.FindObjectOfType<MapCameraController>();
			Assert.Equal(new Vector3(100f, 0f, 100f), camera.CamBounds.max);

			// Panning far past the starting bounds (max x 100) should request more map data.
			// Afterwards the bounds are expected to reach x = 300.
			camera.PanTo(new Vector3(300f, 0f, 0f));
			RunUntil(() => LabelTexts().Contains("Far Outpost"));
			Run(1f);

			JObject fetch = Sent("getRiftMapData");
			Assert.Equal(1, CallCount("getRiftMapData"));
			Assert.Equal("15", fetch["x_max"].ToString());
			Assert.Equal("-5", fetch["x_min"].ToString());
			Assert.Equal(300f, camera.CamBounds.max.x);
			Assert.Empty(Errors);
		}

		[Fact]
		public void WithNoBaseOnTheRiftTheMapStillShowsItsNodes() {
			// Removing rift_map_home from the init reply checks that the map still lays out its
			// three nodes without a home base entry.
			BootToHideout(init => init.Remove("rift_map_home"));
			OpenRiftMap();

			Assert.Equal(3, Object.FindObjectsOfType<RiftMapNode>().Length);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ANodeShowsAnOutpostsDetailsOrAnotherPlayersBase() {
			BootToHideout();
			OpenRiftMap();

			Do("RiftMapNodeLabel:Timber.OnTapped");
			string outpost = Do("show");
			Assert.Contains("Rift Raider", outpost);
			Assert.Contains("Cash: 120", outpost);
			Assert.Contains("Launch", outpost);
			Do("SynapsePopup.RequestClose");
			Run(0.5f);

			Do("RiftMapNodeLabel:Vexa.OnTapped");
			Assert.Contains("Vexa's Base", Do("show"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheYardListsTheShipsAFreeSlotAndTheSlotOfTheTopLevel() {
			BootToHideout();
			OpenYard();

			string yard = Do("show");
			Assert.Contains("S.S. Fruity Oak", yard);
			Assert.Contains("S.S. Sweet Pine", yard);
			// These count strings come from the data the session serves, so they change if that
			// data changes.
			Assert.Contains("4/20", yard);
			Assert.Contains("40/50", yard);
			Assert.Contains("NameLabel: Empty", yard);
			Assert.Contains("Unlocks at level 2", yard);
			Assert.Contains("LaunchLabel: Info", yard);
			// Claim only appears after a ship with cargo is selected, as the tap below shows.
			Assert.DoesNotContain("ClaimLabel: Claim", yard);

			Do("tap UserVehicleElement:Sweet Pine");
			Assert.Contains("ClaimLabel: Claim", Do("show"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void BuildingAShipSendsItsNameAndTheYardShowsItUnderConstruction() {
			BootToHideout();
			OpenYard();

			Do("UserVehicleElement:Empty.OnBuild");
			Run(0.5f);
			ShipDetailPopup popup = Object.FindObjectOfType<ShipDetailPopup>();
			string name = popup.GetComponentInChildren<TMP_InputField>().text;
			Assert.StartsWith("S.S. ", name);
			Assert.Contains("ActionLabel: Build", Do("show"));
			// Randomizing first and then typing shows that the typed name, not a generated one,
			// reaches buildUserVehicle.
			Do("ShipDetailPopup.RandomizeName");
			Do("type S.S. Rift Runner");
			Do("CostDetail:Cash.OnActionButtonPressed");
			RunUntilCalled("buildUserVehicle");

			JObject build = Sent("buildUserVehicle");
			Assert.Equal("S.S. Rift Runner", build["vehicle_name"].ToString());
			Assert.Equal("1", build["hull_id"].ToString());
			// The detail popup is expected to close once the build request goes out.
			Assert.Null(Object.FindObjectOfType<ShipDetailPopup>());

			OpenYard();
			string yard = Do("show");
			Assert.Contains("Under Construction", yard);
			Assert.DoesNotContain("NameLabel: Empty", yard);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AShipIsBrowsedRenamedAndUpgraded() {
			BootToHideout();
			OpenYard();
			Do("VehicleYardPopup.OnAction");
			Run(0.5f);

			ShipDetailPopup popup = Object.FindObjectOfType<ShipDetailPopup>();
			TMP_InputField field = popup.GetComponentInChildren<TMP_InputField>();
			Transform art = popup.transform.Find("ArtSlot");
			Assert.Equal("S.S. Fruity Oak", field.text);
			Assert.Contains("ActionLabel: Upgrade", Do("show"));
			Do("ShipDetailPopup.NextShip");
			Run(0.2f);
			Assert.Equal("S.S. Sweet Pine", field.text);
			Do("ShipDetailPopup.NextShip");
			Run(0.2f);
			// Two NextShip calls with two ships wrap back to the first. The art slot holding one
			// child shows that switching ships replaces the model rather than stacking it.
			Assert.Equal("S.S. Fruity Oak", field.text);
			Assert.Equal(1, art.childCount);

			Do("type S.S. Old Oak");
			// The action button is addressed by its cost label, here the upgrade time. Pressing it
			// with an edited name is expected to send both an upgrade and a rename for the same
			// vehicle_index.
			Do("CostDetail:02:00:00.OnActionButtonPressed");
			RunUntil(() => CallCount("startUpgradeUserVehicle") == 1 && CallCount("renameUserVehicle") == 1);
			Run(0.5f);

			Assert.Equal("1", Sent("startUpgradeUserVehicle")["vehicle_index"].ToString());
			Assert.Equal("S.S. Old Oak", Sent("renameUserVehicle")["new_vehicle_name"].ToString());
			Assert.Equal("1", Sent("renameUserVehicle")["vehicle_index"].ToString());
			// The yard task title for slot 1 is expected to read "Skiff", the hull name also seen
			// in the battle log test.
			Assert.Equal("Skiff", VehicleYardSlotData.GetAssociatedTask(1).Title);
			Assert.Empty(Errors);
		}

		[Fact]
		public void FinishingNowBuildsAndUpgradesAtOnceForTheFinishPrice() {
			BootToHideout();
			long stone = Managers.Inventory.GetNumUserItem(4);
			OpenYard();
			Do("UserVehicleElement:Empty.OnBuild");
			Run(0.5f);
			string name = Object.FindObjectOfType<ShipDetailPopup>().GetComponentInChildren<TMP_InputField>().text;
			Do("CostDetail:Cash.OnFinishButtonPressed");
			RunUntil(() => Managers.Vehicle.UserVehicles.Count == 3);
			Assert.Equal(name, Sent("buildUserVehicleImmediate")["vehicle_name"].ToString());
			// Building at once costs one of item 4. The upgrade below costs two more, so after
			// both steps the count is stone - 3.
			Assert.Equal(stone - 1, Managers.Inventory.GetNumUserItem(4));

			OpenYard();
			Assert.Contains("S.S. Minty Cedar", Do("show"));
			Do("VehicleYardPopup.OnAction");
			Run(0.5f);
			Do("CostDetail:02:00:00.OnFinishButtonPressed");
			RunUntil(() => Managers.Vehicle.GetUserVehicle(1).Level == 2);
			Assert.Equal("1", Sent("upgradeVehicleImmediate")["vehicle_index"].ToString());
			Assert.Equal(stone - 3, Managers.Inventory.GetNumUserItem(4));
			// Neither timed request is sent on the finish-now path.
			Assert.Equal(0, CallCount("buildUserVehicle") + CallCount("startUpgradeUserVehicle"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void LaunchingAShipSavesItsChargeSendsItAndDrawsItsTrip() {
			BootToHideout();
			OpenRiftMap();
			PrepareLaunch();

			string prep = Do("show");
			Assert.Contains("ShipName: S.S. Fruity Oak", prep);
			// The travel time comes from the session's data for ship 1 and the outpost.
			Assert.Contains("TimeToDestination: 00:03:37", prep);
			DragCharge(30);
			// Dragging to 30 is expected to show a current charge of 20. A later drag to 8 then
			// sets the value the loadout request should carry.
			Assert.Contains("ChargeCurrent: 20", Do("show"));
			DragCharge(8);
			Do("LaunchPrepPopup.OnLaunchTapped");
			RunUntil(() => Object.FindObjectOfType<RiftMapPath>() != null);

			JObject loadout = Sent("setVehicleLoadout");
			Assert.Equal("1", loadout["vehicle_index"].ToString());
			// Equipment 501 with charge 8 confirms that the last drag, not the first, was saved
			// before the ship was sent.
			Assert.Contains(loadout["equipment"], e => e["vehicle_equipment_id"].ToString() == "501" && e["charge"].ToString() == "8");
			JObject send = Sent("sendVehicleToDestination");
			Assert.Equal("3", send["x"].ToString());
			Assert.Equal("2", send["y"].ToString());
			RiftMapPath path = Object.FindObjectOfType<RiftMapPath>();
			Assert.Equal("Timber Outpost", path.PathData.Destination);
			Assert.Equal(1, path.PathData.Vehicle.ID);
			// The path spawns one ship model under its "Ship" child.
			Assert.Equal(1, ShipModelOf(path).childCount);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ALaunchWithoutEquipmentPointsToTheChargingStationAndSendsNothing() {
			JObject bare = (JObject)DataShip(0);
			bare["equipment"] = new JArray();
			JObject map = MapWithShips(bare, DataShip(1));
			// An empty equipment depot together with a ship stripped of equipment leaves the
			// launch preparation with no slider elements at all.
			map["current_shipyard_data"] = new JObject { ["vehicles_buildable"] = 3, ["equipment_depot"] = new JArray() };
			Server.SetReply("getRiftMap", map);
			BootToHideout();
			OpenRiftMap();
			PrepareLaunch();
			Assert.Empty(Object.FindObjectsOfType<VehicleInventoryElement>());

			Do("LaunchPrepPopup.OnLaunchTapped");
			Run(0.5f);
			// The upper-casing lets the match find the missing-equipment message whatever its
			// case.
			Assert.Contains("MISSING", Do("show").ToUpperInvariant());
			Assert.NotNull(Object.FindObjectOfType<LaunchPrepPopup>());
			Assert.Equal(0, CallCount("setVehicleLoadout") + CallCount("sendVehicleToDestination"));
		}

		[Fact]
		public void APlayerWithNoShipsNorYardGetsAnEmptyYardFromAnOutpostsLaunch() {
			Server.SetReply("getRiftMap", MapWithShips());
			BootToHideout(init => {
				init["user_vehicle_data"] = new JArray();
				// Keeps every building except ID 301, so the player has no yard building. With
				// vehicles_buildable at 0 there is also no slot to build in.
				init["user_buildings"] = new JArray(init["user_buildings"].Where(b => (int)b["building_id"] != 301));
				init["current_shipyard_data"]["vehicles_buildable"] = 0;
			});
			OpenRiftMap();
			Do("RiftMapNodeLabel:Timber.OnTapped");
			Do("RiftNodePopup.OnButtonTapped");
			Run(0.5f);

			// An outpost's launch button is still expected to open a yard popup, just with no ship
			// elements in it.
			Assert.NotNull(Live<VehicleYardPopup>());
			Assert.Empty(Object.FindObjectsOfType<UserVehicleElement>());
			Assert.Empty(Errors);
		}

		[Fact]
		public void ALaunchWithNoChargeIsRefusedAndSendsNothing() {
			BootToHideout();
			OpenRiftMap();
			PrepareLaunch();
			DragCharge(0);
			Do("LaunchPrepPopup.OnLaunchTapped");
			Run(0.5f);

			// With the charge dragged to 0, launching is refused with a message and neither
			// request is sent.
			Assert.Contains("No Charge", Do("show"));
			Assert.Equal(0, CallCount("setVehicleLoadout") + CallCount("sendVehicleToDestination"));
		}

		[Fact]
		public void AShipUnderWayIsDrawnWhenTheMapOpensAndCanBeRecalled() {
			long now = Now;
			// The ship left 60 s ago and arrives in 60 s, so it is halfway out. Halfway from the
			// base at the origin to the node at (60, 0, 40) is (30, 0, 20), and the ranges below
			// allow about 10 and 7 units on either side of that point.
			Server.SetReply("getRiftMap", MapWithShips(ShipOut(now - 60, now + 60, now + 180), DataShip(1)));
			BootToHideout();
			OpenRiftMap();
			RiftMapPath path = Open<RiftMapPath>();

			Vector3 ship = ShipModelOf(path).position;
			Assert.InRange(ship.x, 20f, 40f);
			Assert.InRange(ship.z, 13f, 27f);
			Assert.False(path.PathData.IsReturning);

			// The test taps the last label found and expects it to be the ship's label, opening
			// its info popup.
			Labels().Last().OnTapped();
			Run(0.2f);
			string info = Do("show");
			Assert.Contains("Destination: Timber Outpost", info);
			Assert.Matches("timeLabel: 00:0[01]:", info);
			Do("VehicleInfoPopup.OnRecallTapped");
			RunUntil(() => path.PathData.IsReturning);
			Run(0.5f);

			Assert.Equal("1", Sent("recallVehicleToHome")["vehicle_index"].ToString());
			// After recall the path heads back to the origin. The end time should lie about a
			// minute ahead, roughly the minute already spent travelling out.
			Assert.Equal(Vector3.zero, path.PathData.To);
			Assert.InRange(path.PathData.EndTime - Now, 50, 70);
			Labels().Last().OnTapped();
			Run(0.2f);
			Assert.Matches("timeLabel: 00:0[01]:", Do("show"));
			// Once the ship is returning, the info popup hides its button group, so there is no
			// second recall.
			Assert.False(Object.FindObjectOfType<VehicleInfoPopup>().transform.Find("ButtonGroup").gameObject.activeSelf);
			Assert.Empty(Errors);
		}

		[Fact]
		public void AFinishedTripIsPolledOnceEachLegAwayFromTheMap() {
			BootToHideout();
			OpenRiftMap();
			PrepareLaunch();
			long now = Now;
			// The launch reply places arrival 2 s and return 3 s after now. Each leg's end should
			// cause exactly one getVehicleStatusUpdate poll while the hideout is shown.
			Server.SetReply("sendVehicleToDestination", new JObject { ["user_vehicle_data"] = new JArray(ShipOut(now, now + 2, now + 3), DataShip(1)) });
			Do("LaunchPrepPopup.OnLaunchTapped");
			RunUntil(() => Managers.Vehicle.UserVehiclePaths.Count == 1);
			Do("RiftMapController.OnTapBackButton");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.Hideout);

			// The 10 ms sleep on every check lets real time pass, so the second-based arrival and
			// return times can come due while the loop keeps polling.
			RunUntil(() => { Thread.Sleep(10); return CallCount("getVehicleStatusUpdate") == 1; });
			Run(0.5f);
			Assert.True(Managers.Vehicle.UserVehiclePaths.Single().IsReturning);
			RunUntil(() => { Thread.Sleep(10); return CallCount("getVehicleStatusUpdate") == 2; });
			Run(1f);

			Assert.Empty(Managers.Vehicle.UserVehiclePaths);
			Assert.Equal(2, CallCount("getVehicleStatusUpdate"));
			// When the trip is done its path is dropped, and the ship is expected to be flagged
			// with new battle results.
			Assert.True(Managers.Vehicle.GetUserVehicle(1).HasNewBattleResults);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ATripOnTheMapDrawsItsWayHomeUntilTheShipIsHome() {
			BootToHideout();
			OpenRiftMap();
			PrepareLaunch();
			long now = Now;
			// Arrival at now + 2 and return at now + 4 leave a 2 s window in which the map should
			// show the return leg.
			Server.SetReply("sendVehicleToDestination", new JObject { ["user_vehicle_data"] = new JArray(ShipOut(now, now + 2, now + 4), DataShip(1)) });
			Do("LaunchPrepPopup.OnLaunchTapped");
			RiftMapPath path = Open<RiftMapPath>();
			int labels = Labels().Length;

			RunUntil(() => { Thread.Sleep(10); return CallCount("getVehicleStatusUpdate") == 1 && Now > now + 2; });
			Run(0.5f);
			LineRenderer line = path.GetComponent<LineRenderer>();
			Assert.True(path != null && path.PathData.IsReturning);
			// The line is drawn at y = -5 from the node at (60, 40) back to the base at the
			// origin. The label count stays the same during the return leg.
			Assert.Equal(new Vector3(60f, -5f, 40f), line.GetPosition(0));
			Assert.Equal(new Vector3(0f, -5f, 0f), line.GetPosition(1));
			Assert.Equal(labels, Labels().Length);

			RunUntil(() => { Thread.Sleep(10); return path == null; });
			Assert.True(Now > now + 4);
			// Once the ship is home the path object is destroyed and one label, the ship's, goes
			// away with it.
			Assert.Equal(labels - 1, Labels().Length);
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheReturnedShipToastOpensTheYardWhereResultsAreViewedWithoutTheReplayAndCloseBackToTheMap() {
			JObject emptied = (JObject)DataShip(1);
			// Ship 2 with no cargo has nothing to claim, so its element offers "View Battle" and
			// the results open without the battle replay. The screen stays on the rift map
			// throughout.
			emptied["cargo"] = new JArray();
			Server.SetReply("getRiftMap", MapWithShips(DataShip(0), emptied));
			BootToHideout();
			OpenRiftMap();

			VehicleCombatToast toast = Object.FindObjectOfType<VehicleCombatToast>();
			Assert.True(toast.ToastVisable);
			Do("VehicleCombatToast.OnTapView");
			Run(0.5f);
			Assert.False(toast.ToastVisable);
			Do("tap UserVehicleElement:Sweet Pine");
			Assert.Contains("ClaimLabel: View Battle", Do("show"));
			Do("VehicleYardPopup.OnVeiwResults");
			Open<BattleResultsPopup>();

			Assert.Equal("2", Sent("claimVehicleCargo")["vehicle_index"].ToString());
			Assert.Equal(TScreen.RiftMap, Managers.Display.CurrentScreen);
			string results = Do("show");
			Assert.Contains("RemainingChargeLabel: 5", results);
			Assert.Contains("chargeLabel: 0 / 4", results);
			// The rewards popup only appears after the results popup is closed.
			Assert.Null(Live<RewardsPopup>());

			Do("BattleResultsPopup.OnClose");
			Open<RewardsPopup>();
			Do("RewardsPopup.OnClose");
			Run(1f);
			Assert.False(DorvaDex.AbstractManagers.Popup.IsAnyPopupOpen());
			Assert.Equal(TScreen.RiftMap, Managers.Display.CurrentScreen);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ClaimingAShipsCargoReplaysItsBattleThenShowsTheResultsAndRewards() {
			BootToHideout();
			long wood = Managers.Inventory.GetNumUserItem(3);
			OpenYard();
			Do("tap UserVehicleElement:Sweet Pine");
			Do("VehicleYardPopup.OnClaim");
			RunUntil(() => Object.FindObjectOfType<VSPopup>() != null);
			Assert.Equal("2", Sent("claimVehicleCargo")["vehicle_index"].ToString());
			// The claim adds 40 of item 3 as soon as the reply arrives, before the replay starts.
			Assert.Equal(wood + 40, Managers.Inventory.GetNumUserItem(3));

			RunUntil(() => Object.FindObjectOfType<VSPopup>() == null);
			RunUntil(() => Object.FindObjectsOfType<CombatLogItem>().Length == 2, 10f);
			// Two log lines are up but the results popup has not appeared yet, so the results wait
			// for the replay to finish at three lines.
			Assert.Null(Object.FindObjectOfType<BattleResultsPopup>());
			RunUntil(() => Object.FindObjectOfType<BattleResultsPopup>() != null, 15f);
			Run(1f);

			Assert.Equal(3, Object.FindObjectsOfType<CombatLogItem>().Length);
			Assert.Contains(Object.FindObjectsOfType<CombatLogItem>(), l => l.GetComponentInChildren<TMP_Text>().text.StartsWith("<color=\"green\">Skiff</color> hit <color=\"orange\">Raider"));
			Assert.Single(Object.FindObjectsOfType<BattleResultsPopup>());
			Assert.Contains("LostChargeLabel: 4", Do("show"));
			Do("BattleResultsPopup.OnClose");
			Run(0.5f);
			Assert.Contains("Cash", Do("show"));
			Do("RewardsPopup.OnClose");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.RiftMap);
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheShipBattleHoldsWhilePausedAndGoesOnAtTheSecondTap() {
			BootToHideout();
			OpenYard();
			Do("tap UserVehicleElement:Sweet Pine");
			Do("VehicleYardPopup.OnClaim");
			RunUntil(() => Object.FindObjectOfType<VSPopup>() != null);
			RunUntil(() => Object.FindObjectOfType<VSPopup>() == null);

			Do("tap Pause");
			// While paused for 20 s the fade cloth stays shown and no results appear. The second
			// tap resumes the replay until the results popup opens.
			Run(20f);
			Assert.True(Shown(Object.FindObjectOfType<VehicleCombatController>(), "fadecloth"));
			Assert.Null(Object.FindObjectOfType<BattleResultsPopup>());
			Do("tap Pause");
			RunUntil(() => Object.FindObjectOfType<BattleResultsPopup>() != null, 15f);
			Assert.Empty(Errors);
		}

		[Fact]
		public void SkippingAShipBattleAfterItsLastTurnShowsOneResultsPopup() {
			BootToHideout();
			OpenYard();
			Do("tap UserVehicleElement:Sweet Pine");
			Do("VehicleYardPopup.OnClaim");
			// Waits for the third and last log line, then skips. Exactly one results popup should
			// appear, not a second one opened by the skip.
			RunUntil(() => Object.FindObjectsOfType<CombatLogItem>().Length == 3, 30f);
			Run(1f);
			Do("VehicleCombatController.OnTapSkip");
			Run(6f);

			Assert.Single(Object.FindObjectsOfType<BattleResultsPopup>());
			Assert.Contains("LostChargeLabel: 4", Do("show"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void ABattleReportFromTheMailboxReplaysItsBattle() {
			BootToHideout();
			OpenMailbox();
			Do("MailElement:Ship battle.OnTap");
			Run(0.5f);
			Assert.True(Shown(Live<MailContentDetail>(), "ViewButton"));
			Do("MailboxPopup.OnViewButtonPressed");
			RunUntil(() => Object.FindObjectOfType<BattleResultsPopup>() != null, 30f);

			// The mail's view button fetches the battle by its UUID and replays the same three log
			// lines before the results popup opens.
			Assert.Equal("rift-battle-1", Sent("getVehicleBattleDataByUUID")["battle_uuid"].ToString());
			Assert.Equal(3, Object.FindObjectsOfType<CombatLogItem>().Length);
			Do("BattleResultsPopup.OnClose");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.RiftMap);
			Assert.Empty(Errors);
		}
	}
}
