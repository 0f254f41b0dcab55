using UnityEngine;
using UnityEngine.UI;

namespace Host {
	/// <summary>The quests' and the store's popups: their lists' element templates, the store tabs' link to the store, the offers' art.</summary>
	public static partial class GameHost {
		const string RewardFloaterPath = "Host/Reward Set Floater";

		static partial void DeclareStore() {
			EngineLoop.DeclarePrefab(RewardFloaterPath, typeof(RectTransform), typeof(RewardSetFloater));
			Popup<QuestPopup>(popup => {
				GameObject group = HiddenTemplate(List(popup, "QuestGroupsList", typeof(QuestGroupElement)));
				GameObject quest = HiddenTemplate(List(group.GetComponent<QuestGroupElement>(), "QuestsList", typeof(Image), typeof(QuestElement)));
				EngineLoop.SetField(quest.GetComponent<QuestElement>(), "rewardSetFloaterTemplate", RewardFloater());
				HiddenTemplate(List(popup, "RewardsList", typeof(ItemInvElement)));
			});
			Popup<StorePopup>(popup => {
				// A tab finds its store through its button's inspector-wired call (StoreSectionElement.OnTap).
				GameObject tab = HiddenTemplate(List(popup, "StoreSections", typeof(Image), typeof(Button), typeof(ToggleButton), typeof(StoreSectionElement)));
				tab.GetComponent<Button>().onClick.AddPersistentListener(popup, "EmptyFunctionButton");
				GameObject offer = HiddenTemplate(List(popup, "StoreItems", typeof(StoreItem)));
				StoreItem item = offer.GetComponent<StoreItem>();
				HiddenTemplate(List(item, "ContentsLeft", typeof(StoreBoxElement)));
				HiddenTemplate(List(item, "ContentsRight", typeof(StoreBoxElement)));
				Part<ItemElement>(item, "CostElement");
				Part<ItemElement>(popup, "gemElement");
			});
			EngineLoop.DeclareAssetFolder("Store", name => Template("Store " + name, typeof(Image)));
		}

		/// <summary>The floater a quest's claim shows its rewards in (QuestElement.rewardSetFloaterTemplate).</summary>
		static RewardSetFloater RewardFloater() {
			return Resources.Load<GameObject>(RewardFloaterPath).GetComponent<RewardSetFloater>();
		}

		/// <summary>A screen's quest toast (its controller's QuestElement field), with the floater its claim shows.</summary>
		static void QuestToast(Component controller, string field) {
			QuestElement toast = Child(controller.gameObject, field, typeof(RectTransform), typeof(QuestElement)).GetComponent<QuestElement>();
			EngineLoop.SetField(toast, "rewardSetFloaterTemplate", RewardFloater());
			EngineLoop.SetField(controller, field, toast);
		}

		static GameObject HiddenTemplate(GameObject template) {
			template.SetActive(false);
			return template;
		}
	}
}
