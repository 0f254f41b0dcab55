/*
 * Checks quests and the store through the booted game: claiming quests, the HUD quest toast, gem
 * purchases with and without a confirmation, top-ups when gems fall short, in-app purchases, store
 * tabs and the new-offer badge. Small text helpers find rows and labels by their TMP text, so
 * tests address items by what the player reads rather than by index. Each test compares the gem
 * balance, the requests sent to Server and the open popups before and after an action.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	public class StoreTests : GameSession {
		/// <summary>
		/// Item id of the hard currency, used to read the gem balance and to seed it in init data.
		/// </summary>
		const int Gems = ServiceItemDefinition.HardCurrencyID;

		static bool Shows(Component root, string text) {
			// GetComponentsInChildren skips inactive objects by default, so text on hidden labels
			// does not count as shown.
			return root.GetComponentsInChildren<TMP_Text>().Any(label => label.text != null && label.text.Contains(text));
		}

		/// <summary>The shown row of the open popup P whose text shows the given text.</summary>
		static T Row<P, T>(string text) where P : Component where T : Component {
			// First throws when no row matches, so a missing row fails the test at the lookup.
			return Object.FindObjectOfType<P>().GetComponentsInChildren<T>().First(row => Shows(row, text));
		}

		static string StoreShows() {
			// Joins each active StoreItem's BundleTitleLabel in child order, for example "Starter
			// Pack,Free Crate", so a tab's contents compare as one string.
			return string.Join(",", Object.FindObjectOfType<StorePopup>().GetComponentsInChildren<StoreItem>().Select(item => item.GetComponentsInChildren<TMP_Text>().First(t => t.name == "BundleTitleLabel").text));
		}

		[Fact]
		public void AQuestClaimedInTheQuestPopupGrantsItsRewardAndIsSentToTheServer() {
			BootToHideout();
			long gems = Managers.Inventory.GetNumUserItem(Gems);

			Do("HideoutController.GoToQuests");
			QuestPopup popup = Open<QuestPopup>();
			Assert.True(Shows(popup, "Upgrade the Headquarters") && Shows(popup, "Visit the Store"));
			Row<QuestPopup, QuestElement>("Name your Champion").OnCollectTapped();
			Run(0.05f);
			// The reward floater shows at once, before the server's reply arrives.
			Assert.NotNull(Object.FindObjectOfType<RewardSetFloater>());
			RunUntilCalled("completeAchievement");

			Assert.Equal(2, (int)Sent("completeAchievement")["achievement_id"]);
			// Claiming quest 2 adds its 10 gems, marks it claimed and removes its row.
			Assert.Equal(gems + 10, Managers.Inventory.GetNumUserItem(Gems));
			Assert.Equal(ServiceQuestData.QUEST_STATUS_CLAIMED, Managers.Quests.GetQuest(2).Status);
			Assert.False(Shows(popup, "Name your Champion"));
		}

		[Fact]
		public void AnUnfinishedQuestOffersNoCollectAndASecondTapOnACollectSendsNoSecondClaim() {
			BootToHideout();
			Do("HideoutController.GoToQuests");
			Open<QuestPopup>();

			QuestElement open = Row<QuestPopup, QuestElement>("Upgrade the Headquarters");
			Assert.False(Shown(open, "CollectButton"));
			Assert.True(Shown(open, "GoToButton"));
			QuestElement done = Row<QuestPopup, QuestElement>("Name your Champion");
			Assert.True(Shown(done, "CollectButton"));
			Assert.False(Shown(done, "GoToButton"));

			// Two taps in one frame must give one claim; the extra second of running leaves time
			// for a late duplicate to show.
			done.OnCollectTapped();
			done.OnCollectTapped();
			RunUntilCalled("completeAchievement");
			Run(1f);
			Assert.Equal(1, CallCount("completeAchievement"));
		}

		[Fact]
		public void TheHudToastShowsTheNextQuestAndItsGoToLeadsToTheBuildingToUpgrade() {
			BootToHideout();
			HideoutController hud = Object.FindObjectOfType<HideoutController>();
			Assert.True(Shows(hud.QuestToast, "Name your Champion"));

			Do("QuestElement:Champion.OnCollectTapped");
			RunUntilCalled("completeAchievement");
			// Once the champion quest is claimed, the toast moves on to the next quest.
			Assert.True(Shows(hud.QuestToast, "Upgrade the Headquarters"));

			Do("QuestElement:Headquarters.OnGoToTapped");
			// The toast's GoTo opens the upgrade popup for the Headquarters.
			BuildingUpgradePopup upgrade = Open<BuildingUpgradePopup>();
			Assert.True(Shows(upgrade, "Headquarters"));
		}

		[Fact]
		public void ClaimingTheLastQuestHidesTheToastWithoutAFault() {
			BootToHideout();
			JObject allClaimed = Server.Reply("completeAchievement");
			// Marking every quest claimed in the reply leaves no quest for the toast to show.
			foreach (JObject quest in allClaimed["user_achievements"]) {
				quest["status"] = ServiceQuestData.QUEST_STATUS_CLAIMED;
			}
			Server.SetReply("completeAchievement", allClaimed);

			Do("QuestElement:Champion.OnCollectTapped");
			RunUntilCalled("completeAchievement");

			Assert.Null(Managers.Quests.GetToastedQuest());
			Assert.False(Object.FindObjectOfType<HideoutController>().QuestToast.gameObject.activeSelf);
			// Hiding the toast must log no error.
			Assert.Empty(Errors);
		}

		[Fact]
		public void AStoreQuestsGoToClosesTheQuestsAndOpensTheStore() {
			BootToHideout();
			Do("HideoutController.GoToQuests");
			Open<QuestPopup>();

			Row<QuestPopup, QuestElement>("Visit the Store").OnGoToTapped();
			Open<StorePopup>();
			// GoTo opens the store and closes the quest popup.
			Assert.Null(Object.FindObjectOfType<QuestPopup>());
		}

		[Fact]
		public void BuyingAnOfferWithGemsAsksFirstThenSpendsThemAndShowsWhatWasBought() {
			BootToHideout();
			long gems = Managers.Inventory.GetNumUserItem(Gems);

			Do("HideoutController.GoToStore");
			Open<StorePopup>();
			Assert.Equal("Starter Pack,Free Crate", StoreShows());
			Do("StoreItem:Starter.OnBuyTapped");
			ConfirmPurchasePopup confirm = Open<ConfirmPurchasePopup>();
			// The confirmation shows the price of 50 gems, and nothing is sent until Yes.
			Assert.True(Shows(confirm, "50"));
			Assert.Equal(0, CallCount("buyStoreItem"));

			Do("ConfirmPurchasePopup.OnYesButtonTapped");
			RunUntilCalled("buyStoreItem");
			Assert.Equal(401, (int)Sent("buyStoreItem")["item_id"]);
			// The buy sends item 401, takes the 50 gems and shows the Energy reward.
			Assert.Equal(gems - 50, Managers.Inventory.GetNumUserItem(Gems));
			Assert.True(Shows(Open<RewardsPopup>(), "Energy"));
		}

		[Fact]
		public void DontAskAgainAndTimedCratesBuyWithoutAConfirmation() {
			BootToHideout();
			Do("HideoutController.GoToStore");
			Open<StorePopup>();
			Do("StoreItem:Starter.OnBuyTapped");
			Open<ConfirmPurchasePopup>();
			// Ticking the toggle before Yes makes later buys skip the confirmation.
			Do("ConfirmPurchasePopup.OnToggledValueChanged true");
			Do("ConfirmPurchasePopup.OnYesButtonTapped");
			RunUntilCalled("buyStoreItem");
			DorvaDex.AbstractManagers.Popup.CloseAllPopups();
			Run(0.5f);

			Do("HideoutController.GoToStore");
			Open<StorePopup>();
			Do("StoreItem:Starter.OnBuyTapped");
			// The second Starter buy goes out without a popup, and the Free crate is bought
			// without one as well.
			RunUntilCalled("buyStoreItem", 2);
			Do("StoreItem:Free.OnBuyTapped");
			RunUntilCalled("buyStoreItem", 3);

			Assert.Null(Object.FindObjectOfType<ConfirmPurchasePopup>());
			Assert.Equal(402, (int)Sent("buyStoreItem")["item_id"]);
		}

		[Fact]
		public void AnOfferTheGemsDontCoverOpensTheGemTopUpAndSendsNothing() {
			// Seeding 20 gems, below the 50 price, turns the buy into the gem top-up.
			BootToHideout(init => UserItem(init, Gems)["quantity"] = 20);

			Do("HideoutController.GoToStore");
			Open<StorePopup>();
			Do("StoreItem:Starter.OnBuyTapped");
			PurchaseResourcesPopup topUp = Open<PurchaseResourcesPopup>();

			Assert.True(Shown(topUp, "HardCurrencyContainer"));
			Assert.Null(Object.FindObjectOfType<ConfirmPurchasePopup>());
			Run(1f);
			Assert.Equal(0, CallCount("buyStoreItem"));
			Assert.Equal(20, Managers.Inventory.GetNumUserItem(Gems));
		}

		[Fact]
		public void AnInAppPurchaseIsVerifiedOnlyWhenTheStoreReportsItPaid() {
			BootToHideout();
			Do("HideoutController.GoToStore");
			StorePopup store = Open<StorePopup>();
			Do("StoreSectionElement:Gems.OnTap");
			Assert.Equal("Pouch of Gems", StoreShows());
			Assert.True(Shows(store, "$0.01"));

			Do("StoreItem:Pouch.OnBuyTapped");
			// With no payment queued the store reports a failure and verifyPurchase is never sent.
			Assert.True(Shows(Open<MessagePopup>(), "Purchase Failed"));
			Run(1f);
			Assert.Equal(0, CallCount("verifyPurchase"));
			DorvaDex.AbstractManagers.Popup.CloseAllPopups();
			Run(0.5f);

			// Once StandInStore.PayNext has queued gems_pouch, the buy sends verifyPurchase with
			// store item 451 and shows 100 as the reward.
			StandInStore.PayNext("gems_pouch");
			Do("HideoutController.OnCoinAddButtonPressed");
			Open<StorePopup>();
			Do("StoreItem:Pouch.OnBuyTapped");
			RunUntilCalled("verifyPurchase");
			Assert.Equal(451, (int)Sent("verifyPurchase")["store_item_id"]);
			Assert.True(Shows(Open<RewardsPopup>(), "100"));
		}

		[Fact]
		public void TheStoreStaysOnItsTabWhenAPurchaseBringsNewStoreData() {
			BootToHideout();
			JObject reply = Server.Reply("buyStoreItem");
			// The purchase reply carries full store data, which must refresh the items without
			// moving the store off its tab.
			reply["store_data"] = Server.Reply("getStoreData")["store_data"];
			Server.SetReply("buyStoreItem", reply);
			// Setting skipStoreConfirmation lets the buy go out with no confirmation popup.
			PlayerPrefs.SetInt("skipStoreConfirmation", 1);

			Do("HideoutController.OnCashAddButtonPressed");
			Open<StorePopup>();
			Assert.Equal("Crate of Cash,Crate of Scrap,Crate of XP", StoreShows());
			Do("StoreItem:Scrap.OnBuyTapped");
			RunUntilCalled("buyStoreItem");

			Assert.Equal(511, (int)Sent("buyStoreItem")["item_id"]);
			Assert.Equal("Crate of Cash,Crate of Scrap,Crate of XP", StoreShows());
		}

		[Fact]
		public void AnotherTabsOfferShowsOnlyItsOwnContents() {
			BootToHideout();
			Do("HideoutController.GoToStore");
			Open<StorePopup>();
			Do("tap StoreSectionElement:Heroes");
			Run(0.5f);

			Assert.Equal("Hero Shards", StoreShows());
			// The Heroes tab shows only its own box, whose label reads 10.
			Assert.Equal(new[] { "10" }, Object.FindObjectOfType<StorePopup>().GetComponentsInChildren<StoreBoxElement>().Select(row => Text(row, "TextLabel")));
		}

		[Fact]
		public void NewOffersBadgeTheStoreUntilItIsViewedAndTheHudHighlightsTheTopOffer() {
			BootToHideout();
			HideoutController hud = Object.FindObjectOfType<HideoutController>();
			StoreItem highlight = hud.GetComponentsInChildren<StoreItem>().Single();
			Assert.True(Shows(highlight, "Starter Pack"));
			// New offers set StoreNotif to 1 and badge the store.
			Assert.Equal(1, PlayerPrefs.GetInt("StoreNotif"));
			Assert.True(Shown(hud, "StoreNotification"));

			Do("HideoutController.OnStoreHighlightPressed");
			Open<StorePopup>();
			// Opening the store from the highlight clears the flag and the badge, and stores offer
			// 401's id as a PlayerPrefs key.
			Assert.Equal(0, PlayerPrefs.GetInt("StoreNotif"));
			Assert.False(Shown(hud, "StoreNotification"));
			Assert.True(PlayerPrefs.HasKey("401"));
		}
	}
}
