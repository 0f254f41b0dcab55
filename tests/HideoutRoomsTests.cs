/*
 * Exercises the hideout's special rooms through taps and console commands: lab research, hero
 * training, equipment charging, kitchen ovens, reward safes, a visit to another player's base from
 * the rift map, the first-win cutscenes and two older room popups. Most tests boot with
 * BootToHideout, sometimes after editing the init reply or presetting a later reply with
 * Server.SetReply. They then open the room with OpenRoom, act on its rows and buttons, and check
 * the request body through Sent and the managers' state once the reply has landed. Refusal tests
 * expect a ConfirmPopup, MessagingPopup or PurchaseResourcesPopup while CallCount stays at zero.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	/// <summary>The rooms of the hideout: research, training, charging, kitchen, safes, another player's base, cutscenes.</summary>
	public class HideoutRoomsTests : GameSession {
		/// <summary>
		/// Cell IDs of the rooms, passed to OpenRoom and Building.
		/// </summary>
		const int Lab = 10, TrainingGround = 11, ChargingStation = 12, Kitchen = 13, Dojo = 14, SuperComputer = 15;
		/// <summary>
		/// Item IDs read with GetNumUserItem or rewritten in the init reply through UserItem.
		/// </summary>
		const int Wood = 3, Coins = 4, Cheese = 202, Pepperoni = 203, CheesePizza = 204;

		/// <summary>
		/// Builds one user_tasks row that started now. The training reply below uses task_type 2,
		/// index 7 and cell TrainingGround for unit 301.
		/// </summary>
		static JObject Task(int type, int index, int id1, int id2, long end) {
			return new JObject { ["task_type"] = type, ["task_index"] = index, ["task_id_1"] = id1, ["task_id_2"] = id2, ["start_time"] = Now, ["end_time"] = end };
		}

		/// <summary>Two taps on the building of the cell: the first selects it, the second opens its popup.</summary>
		T OpenRoom<T>(int cell) where T : Component {
			// Building uses First, which throws if no building sits on the cell yet, so the test
			// waits until every cell shows its building.
			RunUntilBuildingsShown();
			Tap(Building(cell));
			Tap(Building(cell));
			return Live<T>();
		}

		static T Row<T>(Func<T, bool> which) where T : Component {
			// Only objects that also carry a Button are considered, so the tappable row is picked.
			// First throws if nothing matches.
			return Object.FindObjectsOfType<T>().First(row => row.GetComponent<Button>() != null && which(row));
		}

		static Button ButtonOf(Component root, string name) {
			// Passing true includes inactive children, so a disabled or hidden button can still be
			// found and checked.
			return root.GetComponentsInChildren<Button>(true).First(b => b.name == name);
		}

		[Fact]
		public void ResearchingATechnologyLaysOutItsTreeAndStartsTheResearch() {
			BootToHideout();
			ResearchPopup popup = OpenRoom<ResearchPopup>(Lab);

			ResearchableElement scrap = Row<ResearchableElement>(e => e.ResearchDefinition.ResearchID == 210);
			ResearchableElement cash = Row<ResearchableElement>(e => e.ResearchDefinition.ResearchID == 211);
			// Local y grows upward, so a smaller y means research 211 is laid out below 210 in the
			// tree.
			Assert.True(cash.transform.localPosition.y < scrap.transform.localPosition.y);
			// Research 210 starts at level 1 of 2. After the level-2 reply in the next test, the
			// same label reads 2/2.
			Assert.Equal("1/2", Text(scrap, "ProgressLabel"));
			// Research 211 shows its lock because its prerequisite is unmet. The refusal test
			// below relies on this.
			Assert.True(cash.transform.Find("LockGroup").gameObject.activeSelf);

			// Research 212 is listed under the Storage category, so the category has to be chosen
			// before its row can be tapped.
			Tap(Row<ResearchCategoryElement>(e => e.Category == "Storage"));
			Tap(Row<ResearchableElement>(e => e.ResearchDefinition.ResearchID == 212));
			Assert.Equal("Silo Capacity", Text(popup.transform.Find("Selection"), "TitleLabel"));
			Do("tap ResearchPopup/actionButton");
			RunUntilCalled("startResearch");

			Assert.Equal(212, (int)Sent("startResearch")["research_id"]);
			// A timed research sends no instant key. Finishing now sends instant = 1, as the next
			// test checks.
			Assert.Null(Sent("startResearch")["instant"]);
			// Unity's bool conversion is false for a destroyed object, so this asserts the popup
			// closed after starting.
			Assert.False(popup);
			Assert.NotNull(Managers.Task.GetTask(ServiceTaskData.TaskType.Research, 212));
		}

		[Fact]
		public void FinishingAResearchNowRaisesItsLevelAndItsBonusReachesTheGenerators() {
			// Preset before the boot, so that finishing now returns research 210 at level 2
			// together with a 0.2 scrap production boost.
			Server.SetReply("startResearch", new JObject {
				["user_research_data"] = new JArray { new JObject { ["research_id"] = 210, ["level"] = 2 } },
				["user_research_boost_data"] = new JArray { new JObject { ["id"] = "wood_speed", ["name"] = "Scrap production", ["value"] = 0.2 } }
			});
			BootToHideout();
			// The definition is kept and asked again after the finish. GetQuantityPerHour moves
			// from 66 to 72, so the research bonus is applied when the rate is read.
			ServiceHideoutGeneratorDefinition scrapYard = Managers.Hideout.GetBuilding(101).GetLevel(1).ItemGen;
			Assert.Equal(66, scrapYard.GetQuantityPerHour());
			long coins = Managers.Inventory.GetNumUserItem(Coins);

			ResearchPopup popup = OpenRoom<ResearchPopup>(Lab);
			Tap(Row<ResearchableElement>(e => e.ResearchDefinition.ResearchID == 210));
			Do("tap ResearchPopup/finishButton");
			RunUntilCalled("startResearch");

			Assert.Equal(1, (int)Sent("startResearch")["instant"]);
			// Finishing now costs coins. Only the drop is checked, not the price.
			Assert.True(Managers.Inventory.GetNumUserItem(Coins) < coins);
			Assert.Equal(72, scrapYard.GetQuantityPerHour());
			OpenRoom<ResearchPopup>(Lab);
			Assert.Equal("2/2", Text(Row<ResearchableElement>(e => e.ResearchDefinition.ResearchID == 210), "ProgressLabel"));
			Do("ResearchPopup.OnShowBonuses");
			Run(0.3f);
			// The 0.2 boost value is shown as +20%.
			Assert.Equal("+20%", Text(Live<ResearchBonusPopup>(), "ValueLabel"));
		}

		[Fact]
		public void AResearchWhosePrerequisiteIsUnmetIsRefusedWithTheRequirementShown() {
			BootToHideout();
			ResearchPopup popup = OpenRoom<ResearchPopup>(Lab);
			Tap(Row<ResearchableElement>(e => e.ResearchDefinition.ResearchID == 211));
			Do("tap ResearchPopup/actionButton");
			// No call is expected, so a fixed wait replaces RunUntilCalled, which would time out.
			Run(1f);

			Assert.NotNull(Live<ConfirmPopup>());
			Assert.Equal(0, CallCount("startResearch"));
		}

		[Fact]
		public void TrainingAHeroAssignsItToTheTrainingGround() {
			// The reply carries the training task for unit 301 in the training ground, ending 900
			// seconds from now.
			Server.SetReply("assignUnitTraining", new JObject { ["result"] = true, ["user_tasks"] = new JArray { Task(2, 7, TrainingGround, 301, Now + 900) } });
			BootToHideout();
			AssignWorkerPopup popup = OpenRoom<AssignWorkerPopup>(TrainingGround);
			Tap(Row<CardContainer>(c => c.Unit.UnitID == 301));
			AssignWorkerElement selected = popup.GetComponentInChildren<AssignWorkerElement>();
			Assert.Equal(301, selected.Unit.UnitID);
			// The cost row reads the wood held over the 40 that training requires.
			Assert.Contains(popup.GetComponentsInChildren<CostElement>(), row => Text(row, "value") == Managers.Inventory.GetNumUserItem(Wood) + "/40");

			Do("tap AssignWorkerPopup/actionButton");
			RunUntilCalled("assignUnitTraining");

			Assert.Equal(301, (int)Sent("assignUnitTraining")["unit_id"]);
			Assert.Equal(TrainingGround, (int)Sent("assignUnitTraining")["cell_id"]);
			// The selected element picks up the task from the reply.
			Assert.NotNull(selected.Task);
			Assert.Equal(301, Managers.Task.GetHeroIDTraining());
			// The training ground's visual puts the hero's art under artslot.
			Assert.True(Live<TrainningGroundVisual>().transform.Find("artslot").childCount > 0);
		}

		[Fact]
		public void TrainingWithoutTheCostIsRefusedAndFinishingNowSendsAnInstantTraining() {
			// Wood is set to 10, below the 40 training needs, so the normal start is refused.
			BootToHideout(init => UserItem(init, Wood)["quantity"] = 10);
			AssignWorkerPopup popup = OpenRoom<AssignWorkerPopup>(TrainingGround);
			Tap(Row<CardContainer>(c => c.Unit.UnitID == 301));

			Do("tap AssignWorkerPopup/actionButton");
			Run(1f);
			Assert.NotNull(Live<ConfirmPopup>());
			Assert.Equal(0, CallCount("assignUnitTraining"));

			Do("ConfirmPopup.Cancel");
			Run(0.5f);
			// Finish sends an instant training even though the wood check refused the normal
			// start.
			Do("tap AssignWorkerPopup/finishButton");
			RunUntilCalled("assignUnitTraining");
			Assert.Equal(1, (int)Sent("assignUnitTraining")["instant"]);
			Assert.Equal(301, (int)Sent("assignUnitTraining")["unit_id"]);
		}

		[Fact]
		public void ChargingEquipmentSendsTheChosenQuantity() {
			BootToHideout();
			ChargeBayPopup popup = OpenRoom<ChargeBayPopup>(ChargingStation);
			Tap(Row<EquipmentElement>(e => e.EquipmentDefinition.ID == 250));
			// Setting the slider directly picks quantity 3. The wood cost then reads /30, that is
			// 10 per charge.
			popup.GetComponentInChildren<SynSlider>().value = 3;
			Assert.Contains(popup.GetComponentsInChildren<CostElement>(), row => Text(row, "value") == Managers.Inventory.GetNumUserItem(Wood) + "/30");

			Do("tap ChargeBayPopup/actionButton");
			RunUntilCalled("chargeVehicleEquipment");

			Assert.Equal(250, (int)Sent("chargeVehicleEquipment")["vehicle_equipment_id"]);
			Assert.Equal(3, (int)Sent("chargeVehicleEquipment")["quantity"]);
			Assert.False(popup);
			// Charging adds an EquipmentUpgrade task.
			Assert.NotNull(Managers.Task.GetTask(ServiceTaskData.TaskType.EquipmentUpgrade));
		}

		[Fact]
		public void CookingAPizzaTakesItsIngredientsAndASpeedUpServesIt() {
			BootToHideout();
			KitchenPopup kitchen = OpenRoom<KitchenPopup>(Kitchen);
			KitchenOvenElement[] ovens = kitchen.GetComponentsInChildren<KitchenOvenElement>();
			// Of the four ovens, only the first is unlocked, and a locked oven's button does not
			// respond.
			Assert.Equal(new[] { "Empty Oven", "Locked Oven", "Locked Oven", "Locked Oven" }, ovens.Select(o => Text(o, "recipeName")));
			Assert.False(ButtonOf(ovens[1], "button").interactable);

			Do("tap KitchenOvenElement:Empty Oven/button");
			KitchenRecipeBrowserPopup browser = Open<KitchenRecipeBrowserPopup>();
			Tap(Row<KitchenRecipeElement>(r => r.Recipe.RecipeID == 2));
			Do("tap KitchenRecipeBrowserPopup/CraftButton");
			// Cooking starts without waiting for any server call, so the client's state is checked
			// after a short run.
			Run(0.3f);

			Assert.False(browser);
			// Cheese starts at 3 (see the refusal test below), so recipe 2 takes 2 cheese.
			Assert.Equal(1, Managers.Inventory.GetNumUserItem(Cheese));
			Assert.Equal("Cheese Pizza", Text(ovens[0], "recipeName"));
			Assert.Equal("Cooking...", Text(ovens[0], "buttonLabel"));

			// Speeding up serves the pizza at once: one CheesePizza joins the inventory and the
			// oven shows Empty Oven again.
			Do("KitchenOvenElement.OnSpeedup");
			Run(0.3f);
			Assert.Equal(1, Managers.Inventory.GetNumUserItem(CheesePizza));
			Assert.Equal("Empty Oven", Text(ovens[0], "recipeName"));
		}

		[Fact]
		public void CookingWithoutTheIngredientsIsRefused() {
			BootToHideout();
			KitchenPopup kitchen = OpenRoom<KitchenPopup>(Kitchen);
			Do("tap KitchenOvenElement:Empty Oven/button");
			KitchenRecipeBrowserPopup browser = Open<KitchenRecipeBrowserPopup>();
			Tap(Row<KitchenRecipeElement>(r => r.Recipe.RecipeID == 1));
			// Recipe 1 lacks its ingredients, so the craft button is disabled.
			Assert.False(ButtonOf(browser, "CraftButton").interactable);

			// The handler is called directly, bypassing the disabled button, so the refusal inside
			// the handler is tested as well.
			Do("KitchenRecipeBrowserPopup.ConfirmRecipe");
			Run(0.3f);
			Assert.NotNull(Live<MessagingPopup>());
			Assert.True(browser);
			Assert.Equal(3, Managers.Inventory.GetNumUserItem(Cheese));
			Assert.Equal(1, Managers.Inventory.GetNumUserItem(Pepperoni));
			// The oven stays empty (RecipeID -1), and the ingredients are untouched.
			Assert.Equal(-1, Managers.Kitchen.GetOven(0).RecipeID);
		}

		[Fact]
		public void AReadySafeIsClaimedAndACountingOneIsSpedUp() {
			JObject claimed = Server.Reply("claimRewardChest");
			// After the claim, the second PvP safe is still counting for 600 seconds, so it can be
			// sped up below.
			claimed["pvp_chests"][1]["end_time"] = Now + 600;
			Server.SetReply("claimRewardChest", claimed);
			BootToHideout();
			Assert.True(Managers.Safes.CanAnySafeBeOpened());
			Do("HideoutController.GoToRewards");
			Run(0.5f);
			Safe[] safes = Live<SafesPopup>().GetComponentsInChildren<Safe>();
			Assert.Equal("READY!", Text(safes[0], "progressText"));

			Do("tap Safe:READY!/safeImageButton");
			RunUntilCalled("claimRewardChest");
			// The ready safe is PvP chest type 1 in slot 0.
			Assert.Equal(1, (int)Sent("claimRewardChest")["chest_type"]);
			Assert.Equal(0, (int)Sent("claimRewardChest")["slot"]);
			Assert.NotNull(Live<RewardsPopup>());
			Assert.False(safes[0].transform.Find("progressGroup").gameObject.activeSelf);
			// Once it is claimed, no safe can be opened, and its progress group is hidden.
			Assert.False(Managers.Safes.CanAnySafeBeOpened());

			Do("RewardsPopup.OnClose");
			Run(0.5f);
			Tap(ButtonOf(safes[1], "fastForwardButton"));
			Assert.NotNull(Live<SpeedUpPopup>());
			Do("SpeedUpPopup.Finish");
			RunUntilCalled("speedUpRewardChest");
			// The speed-up names the counting safe's slot, 1.
			Assert.Equal(1, (int)Sent("speedUpRewardChest")["slot"]);
		}

		[Fact]
		public void SpeedingUpASafeShortOfCoinsOffersCoinsInstead() {
			BootToHideout();
			Do("HideoutController.GoToRewards");
			Run(0.5f);
			// With the unchanged init data the player lacks the coins, so Finish leads to the coin
			// purchase instead of a call.
			Tap(ButtonOf(Live<SafesPopup>().GetComponentsInChildren<Safe>()[1], "fastForwardButton"));
			Do("SpeedUpPopup.Finish");
			Run(1f);

			Assert.NotNull(Live<PurchaseResourcesPopup>());
			Assert.Equal(0, CallCount("speedUpRewardChest"));
		}

		[Fact]
		public void AnotherPlayersBaseIsShownFromTheRiftMapAndCannotBeUsed() {
			// The visited base belongs to Vexa and has two buildings. The one on the Lab cell is
			// building 401.
			Server.SetReply("getPlayerBaseData", new JObject {
				["player_base_data"] = new JObject {
					["name"] = "Vexa",
					["buildings"] = new JArray {
						new JObject { ["cell_id"] = 0, ["slot_type"] = 1, ["building_id"] = 100, ["level"] = 2 },
						new JObject { ["cell_id"] = Lab, ["slot_type"] = 2, ["building_id"] = 401, ["level"] = 1 }
					}
				}
			});
			BootToHideout();
			int ownCells = Managers.Hideout.Cells.Count;
			Do("HideoutController.GoToRiftMap");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.RiftMap && Object.FindObjectOfType<RiftMapNodeLabel>() != null);
			Run(2f);
			Do("RiftMapNodeLabel:Vexa.OnTapped");
			Run(0.5f);
			Do("RiftNodePopup.OnButtonTapped");
			// The player-base screen counts as ready once buildings are bound to cells.
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.PlayerBase && Object.FindObjectsOfType<HideoutBuilding>().Any(b => b.Cell != null));
			Run(1f);

			// The target user ID sent comes from the rift map data of the tapped node.
			Assert.Equal("2002", (string)Sent("getPlayerBaseData")["target_user_id"]);
			Assert.Contains(Object.FindObjectsOfType<TMP_Text>(), label => label.text.StartsWith("Vexa's"));
			HideoutBuilding lab = Object.FindObjectsOfType<HideoutBuilding>().Single(b => b.Cell != null && b.Cell.CellID == Lab);
			Assert.Equal(401, lab.Building.ID);
			Assert.Equal("Vexa", Managers.RiftMap.PlayerName);
			Assert.Equal(2, Managers.RiftMap.PlayerCells.Count);
			// The visited base is kept in RiftMap.PlayerCells, apart from the player's own cells,
			// which keep their count.
			Assert.Equal(ownCells, Managers.Hideout.Cells.Count);
			// Two taps on the visited lab open nothing, so buildings in another player's base
			// cannot be used.
			Tap(lab);
			Tap(lab);
			Assert.Null(Live<ResearchPopup>());

			Do("PlayerBaseViewController.OnBackTapped");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.RiftMap && Object.FindObjectsOfType<RiftMapNodeLabel>().Length >= 3);
			// Leaving the base clears PlayerCells. The rift map is shown again from its first
			// fetch, without a second getRiftMap call.
			Assert.Null(Managers.RiftMap.PlayerCells);
			Assert.Equal(1, CallCount("getRiftMap"));
			Assert.Equal(3, Object.FindObjectsOfType<RiftMapNode>().Length);
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheTrainingTipOfALostBattleOpensTheTrainingGroundsPopupReadyToTrain() {
			BootToHideout(init => {
				// Removes each user item whose item_data has hero_xp above zero. Without XP items,
				// the lost battle's tip points to training.
				var xpItems = init["item_data"].Where(i => (int?)i["hero_xp"] > 0).Select(i => (int)i["id"]).ToList();
				foreach (JToken item in init["user_items"].Where(i => xpItems.Contains((int)i["item_id"])).ToList()) {
					item.Remove();
				}
			});
			StartLaneBattle();
			// The back key surrenders, and the lost battle shows its tip.
			PressBackKey();
			RunUntil(() => Object.FindObjectOfType<ConfirmPopup>() != null);
			Do("ConfirmPopup.Confirm");
			RunUntil(() => Object.FindObjectOfType<CombatResultsPopup>() != null);
			Run(1f);
			Assert.Contains("training", Do("show"));

			// The tip's button leads back to the hideout with the training popup open, ready to
			// assign.
			Do("tap CombatResultsPopup/GoToButton");
			RunUntil(() => Object.FindObjectOfType<AssignWorkerPopup>() != null && Object.FindObjectOfType<HideoutController>() != null);
			Run(1f);
			Do("tap AssignWorkerPopup/actionButton");
			RunUntilCalled("assignUnitTraining");
			Assert.Equal(TrainingGround, (int)Sent("assignUnitTraining")["cell_id"]);
		}

		[Theory]
		[InlineData("FirstWin", "InvasionCutscene")]
		[InlineData("FirstBossWin", "VictoryCutscene")]
		public void AFirstWinPlaysItsCutsceneOnTheWayToTheHideout(string flag, string scene) {
			// The flag chooses which cutscene scene plays after naming, and the flag is reset to 0
			// once the hideout is reached.
			PlayerPrefs.SetInt(flag, 1);
			PassIntro();
			Do("type Bobby");
			Do("ChampionPopup.Save");
			// Both scenes use InvasionCutsceneController, so the scene's name is what tells them
			// apart.
			RunUntil(() => Object.FindObjectOfType<InvasionCutsceneController>() != null);
			Assert.Equal(scene, SceneManager.GetActiveScene().name);

			TextMeshTyper story = Live<TextMeshTyper>();
			Assert.False(story.IsTextDone());
			// The first Continue completes the typing text while the scene stays. The second press
			// leaves for the hideout.
			Do("InvasionCutsceneController.OnPressContinue");
			Assert.True(story.IsTextDone());
			Assert.True(Live<InvasionCutsceneController>());
			Do("InvasionCutsceneController.OnPressContinue");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.Hideout && Object.FindObjectOfType<HideoutController>() != null);
			Assert.Equal(0, PlayerPrefs.GetInt(flag));
		}

		[Theory]
		[InlineData(Dojo, typeof(DojoPopup), "Dojo")]
		[InlineData(SuperComputer, typeof(SuperComputerPopup), "Super Computer")]
		public void TheOlderRoomsOpenTheirPopups(int cell, Type popup, string title) {
			BootToHideout();
			// RectTransform is only used to get the two taps. The popup is then found by its Type,
			// and its title label is checked.
			OpenRoom<RectTransform>(cell);

			Component shown = (Component)Object.FindObjectOfType(popup);
			Assert.NotNull(shown);
			Assert.Equal(title, Text(shown, "title"));
		}
	}
}
