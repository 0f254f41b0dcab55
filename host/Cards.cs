using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host {
	/// <summary>
	/// The heroes' art (blank models: missing art) and what the squad, hero sheet, levelling, reward and
	/// affinity popups hold: their parts, their lists' element templates and the hero card they show.
	/// </summary>
	public static partial class GameHost {
		const string CardPrefab = "Host/Cards/Card";

		static partial void DeclareCards() {
			for (int id = 300; id < 400; id++) {
				int unit = id;
				EngineLoop.DeclareAsset("Cards/hero_" + unit, () => HeroArt("Hero " + unit));
			}
			EngineLoop.DeclareAsset(CardPrefab, () => {
				GameObject card = new GameObject("Card", typeof(RectTransform), typeof(CardUI));
				FillCard(card.GetComponent<CardUI>());
				return card;
			});
			Popup<EditDeckPopup>(FillEditDeck);
			Popup<CardDetailPopup>(popup => FillCard(Part<CardUI>(Part<CardDetail>(popup, "Detail"), "CardView")));
			Popup<HeroXPPopup>(popup => {
				CostPanel(Part<CostDetail>(popup, "Cost"));
				Part<SynSlider>(popup, "LevelSelector").onValueChanged.AddPersistentListener(popup, "OnSliderValueChanged");
			});
			Popup<XPLevelUpPopup>(popup => FillXPPanel(Part<XPLevelUpPanel>(popup, "levelUpPanel")));
			Popup<RewardsPopup>(popup => List(popup, "RewardList", typeof(RewardElement)));
			Popup<HeroUnlockedPopup>(popup => EngineLoop.SetField(popup, "cardPrefab", Resources.Load<CardUI>(CardPrefab)));
			Popup<AffinityPopup>(popup => List(popup, "AffinityList", typeof(AffinityElement)));
		}

		/// <summary>The art shown for a hero whose own art is missing, and for a random hero.</summary>
		static void DeclareCardArt(CardsManager cards) {
			EngineLoop.SetField(cards, "MissingArtAsset", HeroArt("Missing Hero"));
			EngineLoop.SetField(cards, "RandomArtAsset", HeroArt("Random Hero"));
		}

		/// <summary>A hero's art: a blank animated model; portraits and sounds stay blank (missing art).</summary>
		static CharacterArtDefinition HeroArt(string name) {
			return CharacterArt(name, name, typeof(Animator), typeof(MeshRenderer));
		}

		/// <summary>A hero card: its affinity row.</summary>
		static void FillCard(CardUI card) {
			List(Part<AffinityList>(card, "Affinities"), "list", typeof(AffinityElement));
		}

		static void FillSlot(EditDeckSlot slot, bool inInventory) {
			slot.isInInventory = inInventory;
			EngineLoop.SetField(slot, "CardPrefab", Resources.Load<CardUI>(CardPrefab));
		}

		/// <summary>The squad's five slots, the roster list, the lifted selection (whose slot starts empty).</summary>
		static void FillEditDeck(EditDeckPopup popup) {
			GameObject squad = Child(popup.gameObject, "Squad", typeof(RectTransform));
			EditDeckSlot[] slots = new EditDeckSlot[5];
			for (int i = 0; i < slots.Length; i++) {
				slots[i] = Child(squad, "Slot " + (i + 1), typeof(RectTransform), typeof(EditDeckSlot)).GetComponent<EditDeckSlot>();
				FillSlot(slots[i], false);
			}
			EngineLoop.SetField(popup, "Deck", slots);
			FillSlot(List(popup, "InventoryList", typeof(EditDeckSlot)).GetComponent<EditDeckSlot>(), true);
			EngineLoop.SetField(Part<SelectedEditDeckSlot>(popup, "SelectedSlot"), "RefSlot", Missing<EditDeckSlot>());
		}

		/// <summary>The XP item lists (an item is a button), the level slider wired to the panel.</summary>
		static void FillXPPanel(XPLevelUpPanel panel) {
			foreach (string field in new[] { "inventoryList", "selectedItemsList" }) {
				UpgradeItemElement item = List(panel, field, typeof(UpgradeItemElement)).GetComponent<UpgradeItemElement>();
				item.button = Part<Button>(item, "button");
			}
			Slider slider = Part<SynSlider>(panel, "desiredLevelSlider");
			slider.wholeNumbers = true;
			slider.onValueChanged.AddPersistentListener(panel, "OnSliderValueChanged", PersistentListenerMode.Void);
		}
	}
}
