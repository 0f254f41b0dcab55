using UnityEngine;
using UnityEngine.UI;

namespace Host {
	/// <summary>The quests' and the store's popups: their lists' element templates, the store tabs' link to the store, the offers' art.</summary>
	public static partial class GameHost {
		const string RewardFloaterPath = "Host/Reward Set Floater";

		static partial void DeclareStore() {
			EngineLoop.DeclarePrefab(RewardFloaterPath, typeof(RectTransform), typeof(RewardSetFloater));
			Popup<QuestPopup>(popup => {
				GameObject group = List(popup, "QuestGroupsList", typeof(QuestGroupElement));
				GameObject quest = List(group.GetComponent<QuestGroupElement>(), "QuestsList", typeof(Image), typeof(QuestElement));
				EngineLoop.SetField(quest.GetComponent<QuestElement>(), "rewardSetFloaterTemplate", RewardFloater());
				List(popup, "RewardsList", typeof(ItemInvElement));
			});
			Popup<StorePopup>(popup => {
				// A tab finds its store through its button's inspector-wired call (StoreSectionElement.OnTap).
				GameObject tab = List(popup, "StoreSections", typeof(Image), typeof(Button), typeof(ToggleButton), typeof(StoreSectionElement));
				TapCalls(tab, popup, "EmptyFunctionButton", null);
				GameObject offer = List(popup, "StoreItems", typeof(StoreItem));
				StoreItem item = offer.GetComponent<StoreItem>();
				// Each side's rows sit under the root the offer shows or hides by its display.
				GameObject left = Child(offer, "ContentsLeftRoot", typeof(RectTransform));
				EngineLoop.SetField(item, "ContentsLeftRoot", left);
				ElementTemplate(Part<DataList>(item, "ContentsLeft", left.transform), typeof(StoreBoxElement));
				GameObject right = Child(offer, "RightRoot", typeof(RectTransform));
				EngineLoop.SetField(item, "RightRoot", right);
				ElementTemplate(Part<DataList>(item, "ContentsRight", right.transform), typeof(StoreBoxElement));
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
			GameObject safeFrame = Child(controller.gameObject, "Safe Frame", typeof(RectTransform));
			QuestElement toast = Child(safeFrame, "Quest Slider", typeof(RectTransform), typeof(QuestElement)).GetComponent<QuestElement>();
			EngineLoop.SetField(toast, "rewardSetFloaterTemplate", RewardFloater());
			EngineLoop.SetField(controller, field, toast);
		}
	}
}
