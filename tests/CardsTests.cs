using System;
using System.Linq;
using DorvaDex.Data;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	public class CardsTests : GameSession {
		/// <summary>
		/// Needs an open EditDeckPopup, since FindObjectOfType gives null otherwise. True gives the
		/// inventory's heroes; false gives the squad's slots, where an empty one has a null Unit.
		/// </summary>
		EditDeckSlot[] Slots(bool inInventory) {
			return Object.FindObjectOfType<EditDeckPopup>().GetComponentsInChildren<EditDeckSlot>().Where(s => s.isInInventory == inInventory).ToArray();
		}

		/// <summary>
		/// Gives null when no MessagePopup is up. Otherwise every label of the popup that was found
		/// is joined with '|', so a substring check matches any one of its texts.
		/// </summary>
		static string Message() {
			MessagePopup popup = Object.FindObjectOfType<MessagePopup>();
			return popup == null ? null : string.Join("|", popup.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
		}

		[Fact]
		public void TheChampionIsCustomisedFromTheThroneWithoutRenamingIt() {
			BootToHideout();
			RunUntilBuildingsShown();
			Tap(Building(5));
			Assert.NotNull(GameObject.Find("ChampionButton"));
			Do("HideoutSelectionUI.ChampionEditorSelected");
			Open<ChampionPopup>();

			// A change closed without saving is dropped.
			int head = Managers.Champion.ChampionData.HeadAsset;
			// The count is taken before the change, so the equality after closing shows that no
			// setAvatarData request went out.
			int saves = CallCount("setAvatarData");
			Do("ChampionPopup.Next HeadAsset");
			Do("ChampionPopup.OnClose");
			Run(0.5f);
			Assert.Equal(head, Managers.Champion.ChampionData.HeadAsset);
			Assert.Equal(saves, CallCount("setAvatarData"));
			// Closing removed the popup, so the editor is reached again from the building on cell
			// 5 before the saved change.
			Tap(Building(5));
			Do("HideoutSelectionUI.ChampionEditorSelected");
			Open<ChampionPopup>();

			Do("ChampionPopup.Next HeadAsset");
			Do("ChampionPopup.Next SkinColor");
			Do("ChampionPopup.Save");
			Run(0.5f);

			Assert.Null(Object.FindObjectOfType<ChampionPopup>());
			// Only one setAvatarName call was made in the whole run, and the name is still the
			// Bobby typed during BootToHideout, so saving from the throne did not rename the
			// champion.
			Assert.Equal(1, CallCount("setAvatarName"));
			// Sent reads the last setAvatarData request, so these are the values of this save.
			Assert.Equal("2", Sent("setAvatarData")["head_asset"].ToString());
			Assert.Equal("1", Sent("setAvatarData")["body_color"].ToString());
			Assert.Equal("Bobby", Managers.Champion.ChampionData.Name);
		}

		[Fact]
		public void AHeroIsMovedIntoTheSquadAndTheSquadIsSavedOnClose() {
			BootToHideout();
			Do("HideoutController.GoToEditDeck");
			Open<EditDeckPopup>();
			// At boot, 305 is the only usable hero shown in the inventory, which leaves the squad
			// a slot short.
			Assert.Equal(new[] { 305 }, Slots(true).Where(s => s.gameObject.activeInHierarchy && s.Unit.IsUsable).Select(s => s.Unit.UnitID));

			Do("EditDeckSlot:Mist.OnTapped");
			Do("EditDeckPopup.UseSelectionToSwap");
			// The hero goes into the first squad slot with no unit.
			Slots(false).First(s => s.Unit == null).OnTapped();
			Run(1f);
			Do("EditDeckPopup.OnClose");
			Run(0.5f);

			Assert.Null(Object.FindObjectOfType<EditDeckPopup>());
			// Single fails unless exactly one setDeckUnits request was sent, and it was sent on
			// close, not on the swap.
			var sent = Server.Calls.Single(c => c.Key == "setDeckUnits").Value;
			Assert.Equal("1", sent["deck_id"].ToString());
			Assert.Equal("[301,302,303,304,305]", sent["units"].ToString());
			Assert.Equal(new[] { 301, 302, 303, 304, 305 }, Managers.Deck.ActiveDeck.Units.Select(u => u.UnitID));
		}

		[Fact]
		public void ClosingTheSquadIsRefusedWhileItIsShortAndAUsableHeroWaits() {
			BootToHideout();
			Do("HideoutController.GoToEditDeck");
			Open<EditDeckPopup>();

			Do("EditDeckPopup.OnClose");
			Run(0.5f);

			// With the squad short and hero 305 waiting, closing shows a message and sends
			// nothing.
			Assert.Contains("Your squad has empty slots", Message());
			Assert.NotNull(Object.FindObjectOfType<EditDeckPopup>());
			Assert.Equal(0, CallCount("setDeckUnits"));
		}

		/// <summary>The squad popup, then a hero's sheet from its slot's Details button.</summary>
		CardDetail OpenHero(string name, Action<JObject> changeInit = null) {
			// changeInit edits the server's init reply before the boot. Single below fails unless
			// exactly one CardDetail shows the named hero.
			BootToHideout(changeInit);
			Do("HideoutController.GoToEditDeck");
			Open<EditDeckPopup>();
			Do("EditDeckSlot:" + name + ".OnDetailsTapped");
			Open<CardDetailPopup>();
			return Object.FindObjectsOfType<CardDetail>().Single(d => d.CardData.Definition.Name == name);
		}

		static string[] Texts(Component root, string name) {
			// Unlike Text, this returns every active label of that name, in hierarchy order.
			return root.GetComponentsInChildren<TMP_Text>().Where(t => t.name == name).Select(t => t.text).ToArray();
		}

		[Fact]
		public void AHeroIsLevelledToTheLevelItsHeroXPPaysFor() {
			CardDetail detail = OpenHero("Ember");
			Assert.Equal("1", Text(detail, "LevelLabel"));

			Do("CardDetail.OnLevelUpTapped");
			HeroXPPopup popup = Open<HeroXPPopup>();
			Assert.Equal("1 > 2", Text(popup, "LevelLabel"));
			Assert.Equal(new[] { "200/20", "10/10" }, Texts(popup, "value"));
			Do("CostDetail.OnActionButtonPressed");
			// This waits up to 5 simulated seconds for the popup to close after its upgradeUnitXP
			// request.
			RunUntil(() => Object.FindObjectOfType<HeroXPPopup>() == null, 5f);

			var sent = Server.Calls.Single(c => c.Key == "upgradeUnitXP").Value;
			Assert.Equal("301", sent["unit_id"].ToString());
			Assert.Equal("2", sent["target_level"].ToString());
			Assert.Equal(2, Managers.Deck.GetCardFromID(301).Level);
			Assert.Equal("2", Text(detail, "LevelLabel"));
			// Hidden labels are included here; the last LevelLabel shows the new level inside a
			// rich-text colour tag.
			Assert.Equal("<color=#00FF00>2</color>", detail.GetComponentsInChildren<TMP_Text>(true).Last(t => t.name == "LevelLabel").text);
		}

		[Fact]
		public void XPItemsPickedForTheNextLevelAreFedToAHero() {
			OpenHero("Tide");
			Do("CardDetail.OnXPItemsTapped");
			Open<XPLevelUpPopup>();

			Do("XPLevelUpPanel.OnPlusButtonPressed");
			// Run(1f) after a press lets the panel update before the next command.
			Run(1f);
			Do("XPLevelUpPanel.OnUseButtonPressed");
			RunUntil(() => Object.FindObjectOfType<XPLevelUpPopup>() == null, 5f);

			var sent = Server.Calls.Single(c => c.Key == "addUnitXP").Value;
			Assert.Equal("302", sent["unit_id"].ToString());
			Assert.Equal("{\"301\":2}", sent["item_list"].ToString());
			Assert.Equal(4, Managers.Deck.GetCardFromID(302).Level);
		}

		[Fact]
		public void AnXPFeedTheServerRefusesShowsItsErrorAndLeavesThePopupOpen() {
			// The reply is set before the boot so that the XP feed gets the error.
			Server.SetReply("addUnitXP", new JObject { ["error"] = "Not enough cash" });
			OpenHero("Tide");
			Do("CardDetail.OnXPItemsTapped");
			Open<XPLevelUpPopup>();
			Do("XPLevelUpPanel.OnPlusButtonPressed");
			Run(1f);
			Do("XPLevelUpPanel.OnUseButtonPressed");
			RunUntilCalled("addUnitXP");

			// The error appears in the console's show output, the popup stays open and Tide stays
			// at level 2.
			Assert.Contains("Not enough cash", Do("show"));
			Assert.NotNull(Live<XPLevelUpPopup>());
			Assert.Equal(2, Managers.Deck.GetCardFromID(302).Level);
		}

		[Fact]
		public void TheXPPanelsMinusButtonStepsTheTargetOneLevelDown() {
			OpenHero("Tide");
			Do("CardDetail.OnXPItemsTapped");
			XPLevelUpPopup popup = Open<XPLevelUpPopup>();
			for (int i = 0; i < 3; i++) {
				Do("XPLevelUpPanel.OnPlusButtonPressed");
				Run(1f);
			}
			// Three presses move the target from Tide's level 2 to 5.
			Assert.Equal("5", Text(popup, "sliderLabel"));
			string xpShown = Text(popup, "levelXPLabel");
			JToken tide = Server.Reply("init")["user_units"].First(u => (int)u["unit_id"] == 302);
			// Tide's unchanged row from the init reply is dispatched again as an API response. The
			// panel must keep its target of 5 and its XP text rather than resetting to level 2.
			AbstractManagers.DispatchAPIResponse(new JSONObject(new JObject { ["user_units"] = new JArray(tide) }.ToString()));
			Run(0.5f);
			Assert.Equal("5", Text(popup, "levelNumberLabel"));
			Assert.Equal(xpShown, Text(popup, "levelXPLabel"));
			Assert.Equal("2", Text(popup, "sliderCurrentLevelLabel"));

			// The minus press steps the target from 5 to 4.
			Do("XPLevelUpPanel.OnMinusButtonPressed");
			Run(2f);

			Assert.Equal("4", Text(popup, "sliderLabel"));
			Assert.Equal("4", Text(popup, "levelNumberLabel"));
			Assert.Equal("20/40", Text(popup, "levelXPLabel"));
		}

		[Fact]
		public void FeedingMoreXPThanTheCashPaysForOpensTheResourcePurchaseInstead() {
			OpenHero("Tide");
			Do("CardDetail.OnXPItemsTapped");
			XPLevelUpPopup popup = Open<XPLevelUpPopup>();
			for (int i = 0; i < 4; i++) {
				Do("XPLevelUpPanel.OnPlusButtonPressed");
				Run(1f);
			}
			// Four presses target level 6, which costs more cash than there is. Use then opens the
			// purchase popup over the XP popup and sends no addUnitXP.
			Assert.Equal("6", Text(popup, "sliderLabel"));

			Do("XPLevelUpPanel.OnUseButtonPressed");
			Run(0.5f);

			Assert.NotNull(Object.FindObjectOfType<PurchaseResourcesPopup>());
			Assert.NotNull(Object.FindObjectOfType<XPLevelUpPopup>());
			Assert.Equal(0, CallCount("addUnitXP"));
		}

		[Fact]
		public void AHeroRanksUpWhenItsShardsAndItemsSuffice() {
			CardDetail detail = OpenHero("Spark");
			Assert.Equal("25/20", Text(detail, "ShardLabel"));

			Do("CardDetail:Spark.OnRankUpTapped");
			RunUntil(() => CallCount("upgradeUnitRank") == 1, 5f);
			Run(0.5f);

			Assert.Equal("304", Server.Calls.Single(c => c.Key == "upgradeUnitRank").Value["unit_id"].ToString());
			Assert.Equal(2, Managers.Deck.GetCardFromID(304).Rank);
			// The 25 shards minus the 20 spent leave 5, and the next rank asks for 40.
			Assert.Equal("5/40", Text(detail, "ShardLabel"));
			Assert.Equal("150", Text(detail, "PowerLabel"));
		}

		[Fact]
		public void RankingUpWithoutEnoughShardsOrItemsIsRefused() {
			// Ember has too few shards (3/20). The init change sets quantity 40 for item 1.
			OpenHero("Ember", init => UserItem(init, 1)["quantity"] = 40);
			Do("CardDetail:Ember.OnRankUpTapped");
			Run(0.5f);
			Assert.Contains("Shards 3/20", Message());

			Do("EditDeckSlot:Spark.OnDetailsTapped");
			Run(0.5f);
			Do("CardDetail:Spark.OnRankUpTapped");
			Run(0.5f);
			// All MessagePopups are searched, because Ember's refusal popup may still be up beside
			// Spark's.
			Assert.Contains(Object.FindObjectsOfType<MessagePopup>(), m => m.GetComponentsInChildren<TMP_Text>().Any(t => t.text == "Energy 40/100"));

			Assert.Equal(0, CallCount("upgradeUnitRank"));
		}

		[Fact]
		public void ALockedHeroIsUnlockedWithItsShardsAndShownAsNew() {
			CardDetail detail = OpenHero("Thorn");
			// A locked hero's rank-up button reads Unlock and sends unlockUnit instead of
			// upgradeUnitRank.
			Assert.Equal("Unlock", Text(detail, "RankUpLabel"));

			Do("CardDetail:Thorn.OnRankUpTapped");
			HeroUnlockedPopup unlocked = Open<HeroUnlockedPopup>();

			Assert.Equal("306", Server.Calls.Single(c => c.Key == "unlockUnit").Value["unit_id"].ToString());
			Assert.Equal("You've unlocked Thorn", Text(unlocked, "headerLabel"));
			Assert.True(Managers.Deck.GetCardFromID(306).IsUsable);
			Do("HeroUnlockedPopup.OnContinueButtonPressed");
			Run(0.5f);
			Assert.Null(Object.FindObjectOfType<HeroUnlockedPopup>());
			// After Continue, the unlocked hero no longer waits in UnlockedHeroes.
			Assert.Empty(Managers.Deck.UnlockedHeroes);
		}

		/// <summary>The mailbox's mail claimed and its rewards popup tapped open.</summary>
		RewardsPopup ClaimMailRewards() {
			OpenMailbox();
			Do("MailboxPopup.OnClaimButtonPressed");
			RewardsPopup rewards = Open<RewardsPopup>();
			Do("RewardsPopup.OnTapScreen");
			Run(1.5f);
			return rewards;
		}

		[Fact]
		public void AMailsRewardIsShownThenTheHeroItsShardsUnlocked() {
			BootToHideout();
			RewardsPopup rewards = ClaimMailRewards();

			ItemInvElement item = rewards.GetComponentInChildren<ItemInvElement>();
			Assert.Equal("Energy", Text(item, "Name"));
			Assert.Equal("100", Text(item, "Quantity"));
			CardShardReward shards = rewards.GetComponentInChildren<CardShardReward>();
			Assert.Equal("Nova", Text(shards, "nameLabel"));
			// StartsWith is used because the count label may carry more text after the 10.
			Assert.StartsWith("10", Text(shards, "countLabel"));

			Do("RewardsPopup.OnClose");
			// Closing the rewards shows the hero that the shards unlocked.
			HeroUnlockedPopup unlocked = Open<HeroUnlockedPopup>();
			Assert.Equal("You've unlocked Nova", Text(unlocked, "headerLabel"));
			Do("HeroUnlockedPopup.OnContinueButtonPressed");
			Run(0.5f);
			Assert.Null(Object.FindObjectOfType<HeroUnlockedPopup>());
			Assert.Null(Object.FindObjectOfType<RewardsPopup>());
		}

		[Fact]
		public void ShardsOfAHeroNotYetOwnedShowOnTheReward() {
			BootToHideout();
			// An empty claimMessageRewards reply adds no units, so Nova's shard card is built for
			// a hero not yet owned. Errors shows nothing was logged as an error or exception.
			Server.SetReply("claimMessageRewards", new JObject());
			RewardsPopup rewards = ClaimMailRewards();

			CardShardReward shards = rewards.GetComponentInChildren<CardShardReward>();
			Assert.Equal("Nova", Text(shards, "nameLabel"));
			Assert.StartsWith("10", Text(shards, "countLabel"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheAffinityListShowsTheVisibleAffinitiesInTacticsMode() {
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			Open<SettingsPopup>();
			// Before tactics mode is toggled, the menu has no Affinity List entry.
			Assert.Null(Object.FindObjectsOfType<MenuItemElement>().FirstOrDefault(m => m.GetComponentsInChildren<TMP_Text>().Any(t => t.text == "Affinity List")));

			Do("SettingsPopup.OnToggleTacticsCombatTapped");
			Do("MenuItemElement:Affinity.OnTapped");
			AffinityPopup popup = Open<AffinityPopup>();

			Assert.Equal(new[] { "Fire", "Water", "Earth" }, popup.GetComponentsInChildren<AffinityElement>().Select(e => Text(e, "Label")));
		}

		[Fact]
		public void ResourcesAddedBeyondTheCapacityAreCappedAndStockAboveItIsKept() {
			// Item 3 is capped at 250 and item 2 at 20.
			BootToHideout(init => init["user_data"]["resource_capacity"] = new JArray(new JObject { ["item_id"] = 3, ["quantity"] = 250 }, new JObject { ["item_id"] = 2, ["quantity"] = 20 }));

			Do("HideoutController.DebugAddItem 3");
			Do("HideoutController.DebugAddItem 2");

			Assert.Equal(250, Managers.Inventory.GetNumUserItem(3));
			// Item 2 ends above its capacity of 20, so stock already over the cap is kept rather
			// than cut down.
			Assert.Equal(50, Managers.Inventory.GetNumUserItem(2));
		}
	}
}
