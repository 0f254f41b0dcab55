/*
 * Declares the hideout rooms' scenes, the recipe text asset and the room popups' layouts, and
 * builds those scenes. Each popup callback gets the popup and builds its lists and parts, then
 * binds taps and clicks to methods named by string. SafeParts and RecipePanel are shared, so a
 * safe or a recipe panel has the same layout in every popup that uses it. Both cutscenes come from
 * BuildCutscene and differ only in name, animator states and story text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host {
	/// <summary>
	/// The rooms of the hideout: the popups of the research lab, training ground, charging station, kitchen, dojo,
	/// super computer and safes as their prefabs hold them, the recipes that ship with the game, another player's
	/// base and the invasion and victory cutscenes.
	/// </summary>
	public static partial class GameHost {
		static partial void DeclareHideoutRooms() {
			EngineLoop.DeclareScene("PlayerBase", BuildPlayerBaseScene);
			// The invasion passes three animator states and the victory passes two;
			// BuildCutscene's params array hands them on in this order.
			EngineLoop.DeclareScene("InvasionCutscene", () => BuildCutscene("Invasion", "invasion", "death", "end"));
			EngineLoop.DeclareScene("VictoryCutscene", () => BuildCutscene("Victory", "victory", "end"));
			// The recipe asset is declared under KitchenManager.RECIPE_DATA_PATH rather than a
			// literal path, so the asset's path follows that constant.
			DeclareTextAsset(KitchenManager.RECIPE_DATA_PATH, "kitchen_recipes.json");

			Popup<ResearchPopup>(popup => {
				DirectionalGrid grid = Part<DirectionalGrid>(popup, "ResearchGrid");
				// Taps are bound to popup methods by name, with the element type as the argument
				// type, so renaming OnResearchSelection or OnCategorySelection in the popup means
				// changing the string here too.
				TapCalls(ElementTemplate(grid, typeof(ResearchableElement)), popup, "OnResearchSelection", typeof(ResearchableElement));
				TapCalls(List(popup, "CategoryList", typeof(ResearchCategoryElement)), popup, "OnCategorySelection", typeof(ResearchCategoryElement));
				Part<ResearchableElement>(popup, "Selection");
				CostPanel(Part<CostDetail>(popup, "Cost"));
			});
			Popup<ResearchBonusPopup>(popup => List(popup, "BonusList", typeof(ResearchBonusElement)));
			Popup<AssignWorkerPopup>(popup => {
				GameObject hero = List(popup, "characterList", typeof(CardContainer));
				// The hero list and the selected card both load their card prefab from the same
				// CardPrefab path.
				EngineLoop.SetField(hero.GetComponent<CardContainer>(), "CardPrefab", Resources.Load<CardUI>(CardPrefab));
				// Unlike the other bindings, this one passes GameObject as the argument type
				// rather than the element type.
				TapCalls(hero, popup, "OnSelectHero", typeof(GameObject));
				AssignWorkerElement selected = Part<AssignWorkerElement>(popup, "selectedCard");
				EngineLoop.SetField(selected, "cardPrefab", Resources.Load<CardUI>(CardPrefab));
				List(selected, "bonuses", typeof(CardUpgradeElement));
				CostPanel(Part<CostDetail>(selected, "CostPanel"));
			});
			Popup<ChargeBayPopup>(popup => {
				TapCalls(List(popup, "Equipment", typeof(EquipmentElement)), popup, "OnEquipmentSelected", typeof(EquipmentElement));
				// The slider reports through a persistent listener named by string, so
				// OnSliderChanged must stay a method on the popup.
				Part<SynSlider>(popup, "QuantitySlider").onValueChanged.AddPersistentListener(popup, "OnSliderChanged");
				CostPanel(Part<CostDetail>(popup, "Cost"));
			});
			Popup<KitchenPopup>(popup => {
				// Only the oven template gets a recipe element and a button, and the button's
				// clicks go to the oven's own OnTapped, not to the popup.
				KitchenOvenElement oven = List(popup, "brickOvens", typeof(KitchenOvenElement)).GetComponent<KitchenOvenElement>();
				RecipePanel(Part<KitchenRecipeElement>(oven, "recipeElement"));
				Part<Button>(oven, "button").onClick.AddPersistentListener(oven, "OnTapped");
			});
			Popup<KitchenRecipeBrowserPopup>(popup => {
				RecipePanel(Part<KitchenRecipeElement>(popup, "recipeInfo"));
				GameObject recipe = List(popup, "recipesList", typeof(KitchenRecipeElement));
				RecipePanel(recipe.GetComponent<KitchenRecipeElement>());
				// The recipe template's taps call the template's own OnTapped, and null is passed
				// as the argument type.
				TapCalls(recipe, recipe.GetComponent<KitchenRecipeElement>(), "OnTapped", null);
				Part<Button>(popup, "CraftButton").onClick.AddPersistentListener(popup, "ConfirmRecipe");
			});
			// The safe row here and the single safe in SafePossibleRewardsPopup both go through
			// SafeParts, so a change there affects both popups.
			Popup<SafesPopup>(popup => SafeParts(List(popup, "pvpSafes", typeof(Safe)).GetComponent<Safe>()));
			Popup<SafePossibleRewardsPopup>(popup => {
				List(popup, "itemList", typeof(ItemElement));
				SafeParts(Part<Safe>(popup, "safe"));
			});
		}

		/// <summary>A safe: its icon button, the progress group (gauge, countdown, fast-forward button), the mission label.</summary>
		static void SafeParts(Safe safe) {
			Part<Button>(safe, "safeImageButton").onClick.AddPersistentListener(safe, "OnSafeClicked");
			// The progress and label groups are created and stored in their fields first, because
			// the parts below are parented under their transforms.
			GameObject progress = Child(safe.gameObject, "progressGroup", typeof(RectTransform));
			EngineLoop.SetField(safe, "progressGroup", progress);
			Part<Image>(safe, "progressGauge", progress.transform);
			Part<TextMeshProUGUI>(safe, "progressText", progress.transform);
			Part<Button>(safe, "fastForwardButton", progress.transform).onClick.AddPersistentListener(safe, "OnFastForwardPressed");
			GameObject label = Child(safe.gameObject, "labelGroup", typeof(RectTransform));
			EngineLoop.SetField(safe, "labelGroup", label);
			Part<SynTextMeshPro>(safe, "missionLabel", label.transform);
		}

		/// <summary>A recipe panel: its ingredient rows.</summary>
		static void RecipePanel(KitchenRecipeElement recipe) {
			List(recipe, "ingredients", typeof(ItemElement));
		}

		/// <summary>Another player's base: the name banner and quest toast over the same 3D base, not interactable.</summary>
		static void BuildPlayerBaseScene() {
			// PlayerBaseViewController is found by name in the assembly that holds Managers rather
			// than through typeof.
			Type view = typeof(Managers).Assembly.GetType("PlayerBaseViewController");
			// The toast goes into the view's field named "Quest", whereas the hideout's control
			// scene uses "QuestToast".
			QuestToast(DrawnByCamera(Root("HUD", typeof(Canvas), view)).GetComponent(view), "Quest");
			// These are the same three roots as the hideout's control scene, without its
			// HideoutController or chat panel.
			Root("Headquarters", typeof(HeadquartersController));
			Root("Camera Rig", typeof(Camera), typeof(MapCameraController));
			Root("EventSystem", typeof(EventSystem), typeof(SynapseInputModule));
		}

		/// <summary>A cutscene: its animator runs through the states, the story text types itself out.</summary>
		static void BuildCutscene(string name, params string[] states) {
			GameObject root = Root(name, typeof(Canvas), typeof(Animator), typeof(InvasionCutsceneController));
			// The animator's controller is built from the state names in the order they were
			// given.
			root.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(states);
			GameObject text = Child(root, "Story", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(TextMeshTyper));
			// Any name other than "Invasion" gets the victory text.
			text.GetComponent<TextMeshProUGUI>().text = name == "Invasion"
				? "The rift has opened and the invaders are coming for the base."
				: "The boss has fallen and the base is safe again.";
			EngineLoop.SetField(root.GetComponent<InvasionCutsceneController>(), "typer", text.GetComponent<TextMeshTyper>());
			// Each cutscene scene creates its own event system root.
			Root("EventSystem", typeof(EventSystem), typeof(SynapseInputModule));
		}
	}
}
