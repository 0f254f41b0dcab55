/*
 * Covers the hideout's base screen. It checks how buildings are drawn from the init reply's
 * user_buildings, how a first tap selects and a second opens a popup, building and upgrading with
 * their instant variants, and refusals for requirements or resources that lead to purchases. It
 * also covers task bars with speed-up, rush, boosts and automatic completion, collection from
 * generators limited by storage, and the HUD shortcuts. Tests edit the init reply through
 * BootToHideout or preset a later reply with Server.SetReply before acting. They then check the
 * body the game sent and the inventory, task and building state after the reply lands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	public class HideoutTests : GameSession {
		/// <summary>
		/// Cell IDs in the init reply's user_buildings, used with Building and Cell.
		/// </summary>
		const int HQ = 0, ScrapYard = 1, EmptyLot = 2, PowerGenerator = 3;

		/// <summary>
		/// Finds the user_buildings row for the cell; First throws if the cell is absent.
		/// </summary>
		static JObject Cell(JObject reply, int cell) {
			return reply["user_buildings"].Cast<JObject>().First(c => (int)c["cell_id"] == cell);
		}

		/// <summary>
		/// task_type 1 is read as a Construction task, as FrameworkTests checks. task_id_1 is the
		/// cell and task_id_2 the building.
		/// </summary>
		static JObject ConstructionTask(int index, int cell, int building, long start, long end) {
			return new JObject { ["task_type"] = 1, ["task_index"] = index, ["task_id_1"] = cell, ["task_id_2"] = building, ["start_time"] = start, ["end_time"] = end };
		}

		/// <summary>
		/// FindObjectsOfType returns only active objects, so this counts the task bars currently
		/// shown.
		/// </summary>
		static HideoutProgressElement[] TaskBars() {
			return Object.FindObjectsOfType<HideoutProgressElement>();
		}

		[Fact]
		public void TheBaseShowsEachCellsBuildingWithItsLevelAndTheHUD() {
			BootToHideout();
			RunUntilBuildingsShown();
			Run(2f);

			// Every row of the init reply must appear as a drawn building with the same building
			// ID and level.
			JArray cells = (JArray)Server.Reply("init")["user_buildings"];
			Assert.Equal(cells.Count, Managers.Hideout.Cells.Count);
			foreach (JObject cell in cells) {
				HideoutBuilding building = Building((int)cell["cell_id"]);
				Assert.Equal((int)cell["building_id"], building.Building.ID);
				Assert.Equal((int)cell["level"], building.Cell.Level);
			}
			// A building's GameObject name starts with HideoutBuilding: followed by the building's
			// name.
			Assert.StartsWith("HideoutBuilding: Headquarters", Building(HQ).name);
			Assert.Equal("1", Text(Building(HQ).BuildingUI, "levelLabel"));
			Assert.True(HideoutCSystem.HasInstance);

			HideoutController hud = Object.FindObjectOfType<HideoutController>();
			ItemElement cash = hud.GetComponentsInChildren<ItemElement>().First(e => e.name == "cashElement");
			Assert.Equal(FormatUtils.FormatLargeNumberAsString(Managers.Inventory.GetNumUserItem(3), false, 1), cash.Quantity.text);
			Assert.Equal(Managers.User.GetLevel().ToString(), hud.playerLevelLabel.text);
			// With no tasks running, the in-progress group stays hidden, and the quest toast shows
			// exactly when a quest is toasted.
			Assert.False(hud.InProgressGroup.activeSelf);
			Assert.Equal(hud.QuestToast.gameObject.activeSelf, Managers.Quests.GetToastedQuest() != null);
			Assert.Empty(Errors);
		}

		[Fact]
		public void TappingABuildingSelectsItAndASecondTapOpensItsPopup() {
			BootToHideout();
			RunUntilBuildingsShown();

			Tap(Building(HQ));
			// The first tap only highlights the building and fills the selection panel, and no
			// popup opens.
			Assert.True(Building(HQ).IsHighlighted);
			HideoutSelectionUI panel = Object.FindObjectOfType<HideoutSelectionUI>();
			Assert.Equal("Headquarters", Text(panel, "NameLabel"));
			Assert.Null(Object.FindObjectOfType<BuildingUpgradePopup>());

			Tap(Building(HQ));
			BuildingUpgradePopup upgrade = Open<BuildingUpgradePopup>();
			Assert.Equal("1", Text(upgrade, "CurrentLevelLabel"));
			Assert.Equal("2", Text(upgrade, "NextLevelLabel"));
			// Popups are closed first so the next tap reaches the empty lot.
			DorvaDex.AbstractManagers.Popup.CloseAllPopups();
			Run(0.5f);

			Tap(Building(EmptyLot));
			// Selecting another cell clears the previous highlight.
			Assert.False(Building(HQ).IsHighlighted);
			Do("HideoutSelectionUI.SpecialSelected");
			EmptyRoomPopup build = Open<EmptyRoomPopup>();
			Assert.Contains(build.GetComponentsInChildren<BuildingElement>(), e => e.BuildingID == 101);
		}

		[Fact]
		public void BuildingOnAnEmptyLotStartsItsConstruction() {
			BootToHideout();
			RunUntilBuildingsShown();
			long cash = Managers.Inventory.GetNumUserItem(3);

			Tap(Building(EmptyLot));
			Tap(Building(EmptyLot));
			Open<EmptyRoomPopup>();
			Do("BuildingElement.OnSelected");
			Do("CostDetail.OnActionButtonPressed");
			RunUntilCalled("startBuilding");

			// Sent values are compared as strings, so the JSON number and string forms both pass.
			Assert.Equal("2", Sent("startBuilding")["cell_id"].ToString());
			Assert.Equal("101", Sent("startBuilding")["building_id"].ToString());
			Assert.Null(Sent("startBuilding")["instant"]);
			// Scrap Yard costs 50 cash, taken by the time the reply has landed.
			Assert.Equal(cash - 50, Managers.Inventory.GetNumUserItem(3));
			Assert.Null(Object.FindObjectOfType<EmptyRoomPopup>());
			// The new construction shows one task bar, titled with the building being built.
			RunUntil(() => TaskBars().Length == 1, 10f);
			Assert.Equal("Scrap Yard", Text(TaskBars()[0], "title"));
			Assert.True(Building(EmptyLot).BuildingUI.ConstructionGroup.activeSelf);
		}

		[Fact]
		public void BuildNowSpendsCoinsAndPlacesTheBuilding() {
			BootToHideout();
			RunUntilBuildingsShown();
			// startBuilding answers with the rush reply, so an instant build arrives already
			// finished.
			Server.SetReply("startBuilding", Server.Reply("rushUserTask"));
			long coins = Managers.Inventory.GetNumUserItem(4);
			// The instant build is expected to cost the speed-up price of 600 seconds.
			long price = Managers.Task.GetCostForSpeedUp(600);

			Tap(Building(EmptyLot));
			Tap(Building(EmptyLot));
			Open<EmptyRoomPopup>();
			Do("BuildingElement.OnSelected");
			Do("CostDetail.OnFinishButtonPressed");
			RunUntilCalled("startBuilding");

			Assert.Equal("1", Sent("startBuilding")["instant"].ToString());
			Assert.Equal(coins - price, Managers.Inventory.GetNumUserItem(4));
			RunUntil(() => Building(EmptyLot).Building.ID == 101, 10f);
			Assert.StartsWith("HideoutBuilding: Scrap Yard", Building(EmptyLot).name);
		}

		[Fact]
		public void UpgradingABuildingStartsItsUpgrade() {
			BootToHideout();
			RunUntilBuildingsShown();
			long cash = Managers.Inventory.GetNumUserItem(3);

			Tap(Building(HQ));
			// The panel's upgrade action opens the same popup as a second tap.
			Do("HideoutSelectionUI.UpgradeSelected");
			Open<BuildingUpgradePopup>();
			Do("CostDetail.OnActionButtonPressed");
			RunUntilCalled("startUpgradeBuilding");

			Assert.Equal("0", Sent("startUpgradeBuilding")["cell_id"].ToString());
			Assert.Null(Sent("startUpgradeBuilding")["instant"]);
			// The headquarters upgrade costs 100 cash.
			Assert.Equal(cash - 100, Managers.Inventory.GetNumUserItem(3));
			Assert.Null(Object.FindObjectOfType<BuildingUpgradePopup>());
			RunUntil(() => TaskBars().Length == 1, 10f);
			Assert.Equal("Headquarters", Text(TaskBars()[0], "title"));
			Assert.True(Building(HQ).BuildingUI.ConstructionGroup.activeSelf);
		}

		[Fact]
		public void UpgradeNowSpendsCoinsAndRaisesTheLevel() {
			BootToHideout();
			RunUntilBuildingsShown();
			// A copy of the init reply with headquarters at level 2 becomes the upgrade's reply,
			// and only its user_buildings is sent back.
			JObject upgraded = Server.Reply("init");
			Cell(upgraded, HQ)["level"] = 2;
			Server.SetReply("startUpgradeBuilding", new JObject { ["user_buildings"] = upgraded["user_buildings"] });
			long coins = Managers.Inventory.GetNumUserItem(4);

			Tap(Building(HQ));
			Tap(Building(HQ));
			Open<BuildingUpgradePopup>();
			Do("CostDetail.OnFinishButtonPressed");
			RunUntilCalled("startUpgradeBuilding");

			Assert.Equal("1", Sent("startUpgradeBuilding")["instant"].ToString());
			// The instant upgrade is expected to cost the speed-up price of 3600 seconds.
			Assert.Equal(coins - Managers.Task.GetCostForSpeedUp(3600), Managers.Inventory.GetNumUserItem(4));
			RunUntil(() => Building(HQ).Cell.Level == 2, 10f);
			Run(0.2f);
			Assert.Equal("2", Text(Building(HQ).BuildingUI, "levelLabel"));
		}
		[Fact]
		public void AnUnmetRequirementRefusesTheUpgradeAndLeadsToWhereItIsMet() {
			BootToHideout();
			RunUntilBuildingsShown();

			Tap(Building(ScrapYard));
			Tap(Building(ScrapYard));
			Open<BuildingUpgradePopup>();
			Do("CostDetail.OnActionButtonPressed");
			ConfirmPopup confirm = Open<ConfirmPopup>();
			Assert.Contains("Headquarters", Text(confirm, "MessageLabel"));
			// An extra wait makes sure the refusal sent nothing.
			Run(0.5f);
			Assert.Equal(0, CallCount("startUpgradeBuilding"));

			Do("ConfirmPopup.Confirm");
			RunUntil(() => Object.FindObjectOfType<BuildingUpgradePopup>() != null && Building(HQ).IsHighlighted, 5f);
			Assert.Null(Object.FindObjectOfType<ConfirmPopup>());
			Assert.Equal("Headquarters", Text(Object.FindObjectOfType<HideoutSelectionUI>(), "NameLabel"));
			Do("CostDetail.OnActionButtonPressed");
			RunUntilCalled("startUpgradeBuilding");
			Assert.Equal("0", Sent("startUpgradeBuilding")["cell_id"].ToString());
		}

		/// <summary>The power generator's next level costs more cash than the player holds: the refusal leads to buying the shortfall.</summary>
		PurchaseResourcesPopup OpenShortfallPurchase() {
			// The generator's next level needs 1000 cash, more than the player holds.
			Tap(Building(PowerGenerator));
			Tap(Building(PowerGenerator));
			Open<BuildingUpgradePopup>();
			Do("CostDetail.OnActionButtonPressed");
			Open<ConfirmPopup>();
			Do("ConfirmPopup.Confirm");
			return Open<PurchaseResourcesPopup>();
		}

		[Fact]
		public void MissingResourcesAreBoughtWithGems() {
			BootToHideout();
			RunUntilBuildingsShown();
			// For example, holding 400 cash gives a shortfall of 600 to buy.
			long shortfall = 1000 - Managers.Inventory.GetNumUserItem(3);

			PurchaseResourcesPopup popup = OpenShortfallPurchase();
			long price = Managers.Store.GetItemsCost(new List<ServiceUserItemData> { new ServiceUserItemData(3, shortfall) });
			Assert.Equal(price.ToString(), Text(popup, "CostLabel"));
			Do("PurchaseResourcesPopup.OnBuyTapped");
			RunUntilCalled("buyResources");

			// item_list is sent as a JSON string keyed by item ID, so it is parsed before reading
			// item 3.
			Assert.Equal(shortfall, (long)JObject.Parse(Sent("buyResources")["item_list"].ToString())["3"]);
			Assert.Null(Object.FindObjectOfType<PurchaseResourcesPopup>());
			// Buying fills cash to exactly 1000, and the upgrade is not started by itself.
			RunUntil(() => Managers.Inventory.GetNumUserItem(3) == 1000, 5f);
			Assert.Equal(0, CallCount("startUpgradeBuilding"));
		}

		[Fact]
		public void ARefusalAskedAgainAfterGoingToThePurchaseShowsItsReasonAndLeadsThereAgain() {
			BootToHideout();
			RunUntilBuildingsShown();
			OpenShortfallPurchase();
			// The back key closes the purchase popup without buying.
			PressBackKey();
			Run(0.5f);
			Assert.Null(Object.FindObjectOfType<PurchaseResourcesPopup>());

			Do("CostDetail.OnActionButtonPressed");
			// Asking again gives the refusal once more, naming Cash.
			Assert.Contains("Cash", Text(Open<ConfirmPopup>(), "MessageLabel"));
			Do("ConfirmPopup.Confirm");
			Assert.NotNull(Open<PurchaseResourcesPopup>());
		}

		[Fact]
		public void BuyingWithTooFewGemsIsRefusedAndPointsToTheGemStore() {
			// Gems are set to 1, too few for the purchase.
			BootToHideout(init => UserItem(init, 4)["quantity"] = 1);
			RunUntilBuildingsShown();

			PurchaseResourcesPopup popup = OpenShortfallPurchase();
			Do("PurchaseResourcesPopup.OnBuyTapped");
			Run(1f);

			Assert.Equal(0, CallCount("buyResources"));
			Assert.NotNull(Object.FindObjectOfType<PurchaseResourcesPopup>());
			// A lack of gems swaps the resource view for the gem store's container.
			Assert.True(popup.transform.Find("HardCurrencyContainer").gameObject.activeSelf);
			Assert.False(popup.transform.Find("ResourcesContainer").gameObject.activeSelf);
		}

		[Fact]
		public void ATaskBarOpensTheSpeedUpThatRushesItOrUsesABoost() {
			// The task ends two hours ahead, and the boost's reply moves its end an hour earlier.
			long end = Now + 7200;
			BootToHideout(init => init["user_tasks"] = new JArray(ConstructionTask(7, EmptyLot, 101, Now - 600, end)));
			RunUntilBuildingsShown();
			Server.SetReply("speedUpUserTask", new JObject { ["user_tasks"] = new JArray(ConstructionTask(7, EmptyLot, 101, Now - 600, end - 3600)) });
			Assert.True(Building(EmptyLot).BuildingUI.ConstructionGroup.activeSelf);

			Do("HideoutProgressElement.Tapped");
			SpeedUpPopup popup = Open<SpeedUpPopup>();
			// The cost label is the speed-up price of the seconds left.
			Assert.Equal(Managers.Task.GetCostForSpeedUp(end - Now).ToString(), Text(popup, "CostLabel"));
			// The popup offers a single boost item. Using it sends speedUpUserTask with that item
			// counted once in item_list.
			popup.GetComponentsInChildren<ItemElement>().Single().Use();
			RunUntilCalled("speedUpUserTask");
			JObject boost = Sent("speedUpUserTask");
			Assert.Equal("7", boost["task_index"].ToString());
			Assert.Equal(1, (int)JObject.Parse(boost["item_list"].ToString())["110"]);

			Do("HideoutProgressElement.Tapped");
			Open<SpeedUpPopup>();
			Do("SpeedUpPopup.Finish");
			RunUntilCalled("rushUserTask");
			Assert.Equal("7", Sent("rushUserTask")["task_index"].ToString());
			// The rush empties the task list, removes the bar and places the finished building.
			RunUntil(() => Managers.Task.Count == 0, 5f);
			Run(0.5f);
			Assert.Empty(TaskBars());
			Assert.Equal(101, Building(EmptyLot).Building.ID);
			Assert.False(Building(EmptyLot).BuildingUI.ConstructionGroup.activeSelf);
		}

		[Fact]
		public void AFinishedTaskCompletesByItselfAndOneWithinTheFreeTimeIsRushedAtOnce() {
			// Ends 120 seconds from now. completeUserTask answers with only this task, which
			// removes task 9.
			JObject almostDone = ConstructionTask(8, EmptyLot, 101, Now - 600, Now + 120);
			Server.SetReply("completeUserTask", new JObject { ["user_tasks"] = new JArray(almostDone) });
			// Task 9 ended 10 seconds ago, so the game completes it without a tap.
			BootToHideout(init => init["user_tasks"] = new JArray(ConstructionTask(9, HQ, 100, Now - 3600, Now - 10), almostDone));
			RunUntilBuildingsShown();

			RunUntilCalled("completeUserTask");
			Assert.Equal("9", Sent("completeUserTask")["task_index"].ToString());
			RunUntil(() => TaskBars().Length == 1, 5f);

			Do("HideoutProgressElement.Tapped");
			// A tap on a task this close to its end rushes it at once, with no speed-up popup and
			// no second completion.
			RunUntilCalled("rushUserTask");
			Assert.Equal("8", Sent("rushUserTask")["task_index"].ToString());
			Assert.Null(Object.FindObjectOfType<SpeedUpPopup>());
			Assert.Equal(1, CallCount("completeUserTask"));
		}

		[Fact]
		public void RushingWithTooFewCoinsOpensTheCoinPurchaseAndSendsNothing() {
			BootToHideout(init => {
				// A hundred days left with only 5 coins makes the rush unaffordable.
				init["user_tasks"] = new JArray(ConstructionTask(7, EmptyLot, 101, Now - 600, Now + 100 * 24 * 3600));
				UserItem(init, 4)["quantity"] = 5;
			});
			RunUntilBuildingsShown();

			Do("HideoutProgressElement.Tapped");
			Open<SpeedUpPopup>();
			Do("SpeedUpPopup.Finish");
			PurchaseResourcesPopup purchase = Open<PurchaseResourcesPopup>();
			Run(0.5f);

			Assert.Equal(0, CallCount("rushUserTask"));
			Assert.Null(Object.FindObjectOfType<SpeedUpPopup>());
			Assert.True(purchase.transform.Find("HardCurrencyContainer").gameObject.activeSelf);
		}

		[Fact]
		public void TappingAGeneratorCollectsTheStockGrownSinceItsLastUpdate() {
			// The last update is 1800 seconds ago, so stock has grown for half an hour.
			BootToHideout(init => Cell(init, ScrapYard)["last_update_time"] = Now - 1800);
			RunUntilBuildingsShown();
			long scrap = Managers.Inventory.GetNumUserItem(2);
			long stock = Building(ScrapYard).Cell.GetCurrentItemAmount();
			// The range allows for the generator's rate and the seconds that passed during boot.
			Assert.InRange(stock, 30, 40);
			HideoutGeneratorItem bubble = Object.FindObjectOfType<HideoutGeneratorItem>();
			// The bubble shows the stock formatted with N0.
			Assert.Equal(stock.ToString("N0"), bubble.GetComponentInChildren<TMP_Text>(true).text);

			Tap(Building(ScrapYard));
			RunUntilCalled("claimBuildingResources");
			Assert.Equal("1", Sent("claimBuildingResources")["cell_id"].ToString());
			Assert.Equal(scrap + stock, Managers.Inventory.GetNumUserItem(2));
			// Collecting empties the building, so a second tap sends no further claim.
			Assert.Equal(0, Building(ScrapYard).Cell.GetCurrentItemAmount());

			Tap(Building(ScrapYard));
			Run(0.5f);
			Assert.Equal(1, CallCount("claimBuildingResources"));
			Assert.Equal(scrap + stock, Managers.Inventory.GetNumUserItem(2));
		}

		[Fact]
		public void ACollectionIsCutToTheFreeStorageAndTheRestStaysInTheBuilding() {
			BootToHideout(init => {
				Cell(init, ScrapYard)["last_update_time"] = Now - 1800;
				// Capacity 60 with 50 held leaves room for 10.
				init["user_data"]["resource_capacity"] = new JArray(new JObject { ["item_id"] = 2, ["quantity"] = 60 });
				UserItem(init, 2)["quantity"] = 50;
			});
			RunUntilBuildingsShown();
			long stock = Building(ScrapYard).Cell.GetCurrentItemAmount();

			Tap(Building(ScrapYard));
			RunUntilCalled("claimBuildingResources");

			Assert.Equal(60, Managers.Inventory.GetNumUserItem(2));
			// Only 10 are collected. For example, a stock of 33 leaves 23 in the building.
			Assert.Equal(stock - 10, Building(ScrapYard).Cell.GetCurrentItemAmount());
		}

		[Fact]
		public void TheHUDButtonsReachTheOtherFeatures() {
			BootToHideout();
			RunUntilBuildingsShown();
			// Each HUD handler paired with the popup type it must open.
			var popups = new (string handler, Type popup)[] {
				("GoToStore", typeof(StorePopup)), ("GoToQuests", typeof(QuestPopup)), ("GoToEditDeck", typeof(EditDeckPopup)),
				("GoToMainMenu", typeof(SettingsPopup)), ("GoToRewards", typeof(SafesPopup)), ("GoToGuildScreen", typeof(GuildSearchPopup)),
			};
			foreach (var (handler, popup) in popups) {
				Do("HideoutController." + handler);
				RunUntil(() => Object.FindObjectOfType(popup) != null, 5f);
				// Popups are closed before the next handler so that each check sees only its own
				// popup.
				DorvaDex.AbstractManagers.Popup.CloseAllPopups();
				Run(0.5f);
			}

			// The rift map is a screen rather than a popup, so the current screen is checked
			// instead.
			Do("HideoutController.GoToRiftMap");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.RiftMap, 10f);
		}
	}
}
