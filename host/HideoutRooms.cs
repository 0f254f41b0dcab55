using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
	/// <summary>
	/// The rooms of the hideout: the popups of the research lab, training ground, charging station, kitchen, dojo,
	/// super computer and safes as their prefabs hold them, the recipes that ship with the game, another player's
	/// base and the invasion and victory cutscenes.
	/// </summary>
	public static partial class GameHost {
		static partial void DeclareHideoutRooms() {
			EngineLoop.DeclareScene("PlayerBase", BuildPlayerBaseScene);
			EngineLoop.DeclareScene("InvasionCutscene", () => BuildCutscene("Invasion", "invasion", "death", "end"));
			EngineLoop.DeclareScene("VictoryCutscene", () => BuildCutscene("Victory", "victory", "end"));
			DeclareTextAsset(KitchenManager.RECIPE_DATA_PATH, "kitchen_recipes.json");

			RoomPopup<ResearchPopup>(popup => {
				DirectionalGrid grid = Part<DirectionalGrid>(popup, "ResearchGrid");
				TapCalls(ElementTemplate(grid, typeof(ResearchableElement)), popup, "OnResearchSelection", typeof(ResearchableElement));
				TapCalls(ElementTemplate(Part<DataList>(popup, "CategoryList"), typeof(ResearchCategoryElement)), popup, "OnCategorySelection", typeof(ResearchCategoryElement));
				Part<ResearchableElement>(popup, "Selection");
				CostPanel(Part<CostDetail>(popup, "Cost"));
			});
			RoomPopup<ResearchBonusPopup>(popup => ElementTemplate(Part<DataList>(popup, "BonusList"), typeof(ResearchBonusElement)));
			RoomPopup<AssignWorkerPopup>(popup => {
				GameObject hero = ElementTemplate(Part<DataList>(popup, "characterList"), typeof(CardContainer));
				EngineLoop.SetField(hero.GetComponent<CardContainer>(), "CardPrefab", Resources.Load<CardUI>(CardPrefab));
				TapCalls(hero, popup, "OnSelectHero", typeof(GameObject));
				AssignWorkerElement selected = Part<AssignWorkerElement>(popup, "selectedCard");
				EngineLoop.SetField(selected, "cardPrefab", Resources.Load<CardUI>(CardPrefab));
				ElementTemplate(Part<DataList>(selected, "bonuses"), typeof(CardUpgradeElement));
				CostPanel(Part<CostDetail>(selected, "CostPanel"));
			});
			RoomPopup<ChargeBayPopup>(popup => {
				TapCalls(ElementTemplate(Part<DataList>(popup, "Equipment"), typeof(EquipmentElement)), popup, "OnEquipmentSelected", typeof(EquipmentElement));
				Part<SynSlider>(popup, "QuantitySlider").onValueChanged.AddPersistentListener(popup, "OnSliderChanged");
				CostPanel(Part<CostDetail>(popup, "Cost"));
			});
			RoomPopup<KitchenPopup>(popup => {
				KitchenOvenElement oven = ElementTemplate(Part<DataList>(popup, "brickOvens"), typeof(KitchenOvenElement)).GetComponent<KitchenOvenElement>();
				RecipePanel(Part<KitchenRecipeElement>(oven, "recipeElement"));
				Part<Button>(oven, "button").onClick.AddPersistentListener(oven, "OnTapped");
			});
			RoomPopup<KitchenRecipeBrowserPopup>(popup => {
				RecipePanel(Part<KitchenRecipeElement>(popup, "recipeInfo"));
				GameObject recipe = ElementTemplate(Part<DataList>(popup, "recipesList"), typeof(KitchenRecipeElement));
				RecipePanel(recipe.GetComponent<KitchenRecipeElement>());
				TapCalls(recipe, recipe.GetComponent<KitchenRecipeElement>(), "OnTapped", null);
				Part<Button>(popup, "CraftButton").onClick.AddPersistentListener(popup, "ConfirmRecipe");
			});
			RoomPopup<SafesPopup>(popup => SafeParts(ElementTemplate(Part<DataList>(popup, "pvpSafes"), typeof(Safe)).GetComponent<Safe>()));
			RoomPopup<SafePossibleRewardsPopup>(popup => {
				ElementTemplate(Part<DataList>(popup, "itemList"), typeof(ItemElement));
				SafeParts(Part<Safe>(popup, "safe"));
			});
		}

		/// <summary>
		/// Makes a list element tappable: a Button on it whose click calls the method on the target, passing the
		/// element (its component of the given type, or its GameObject) or nothing.
		/// </summary>
		static void TapCalls(GameObject element, Component target, string method, Type argument) {
			Button button = element.AddComponent<Button>();
			if (argument == null) {
				button.onClick.AddPersistentListener(target, method, PersistentListenerMode.Void);
			} else {
				Object arg = argument == typeof(GameObject) ? element : (Object)element.GetComponent(argument);
				button.onClick.AddPersistentListener(target, method, PersistentListenerMode.Object, arg);
			}
		}

		/// <summary>A safe: its icon button, the progress group (gauge, countdown, fast-forward button), the mission label.</summary>
		static void SafeParts(Safe safe) {
			Part<Button>(safe, "safeImageButton").onClick.AddPersistentListener(safe, "OnSafeClicked");
			GameObject progress = Child(safe.gameObject, "progressGroup", typeof(RectTransform));
			EngineLoop.SetField(safe, "progressGroup", progress);
			Part<Image>(progress.transform, "progressGauge", safe);
			Part<TextMeshProUGUI>(progress.transform, "progressText", safe);
			Part<Button>(progress.transform, "fastForwardButton", safe).onClick.AddPersistentListener(safe, "OnFastForwardPressed");
			GameObject label = Child(safe.gameObject, "labelGroup", typeof(RectTransform));
			EngineLoop.SetField(safe, "labelGroup", label);
			Part<SynTextMeshPro>(label.transform, "missionLabel", safe);
		}

		/// <summary>Declares the popup prefab of T (at its ResourcePath) with the parts its prefab holds.</summary>
		static void RoomPopup<T>(Action<T> build) where T : Component {
			string path = (string)typeof(T).GetProperty("ResourcePath").GetValue(null);
			EngineLoop.DeclareAsset(path, () => {
				GameObject go = new GameObject(path, typeof(RectTransform));
				go.AddComponent<DorvaDex.SynapsePopup>();
				build(go.AddComponent<T>());
				return go;
			});
		}

		/// <summary>An active child named after the owner's field, carrying T, set into that field.</summary>
		static T Part<T>(Component owner, string field) where T : Component {
			GameObject go = new GameObject(field, typeof(RectTransform));
			go.transform.SetParent(owner.transform, false);
			T part = go.GetComponent<T>() ?? go.AddComponent<T>();
			EngineLoop.SetField(owner, field, part);
			return part;
		}

		/// <summary>The element template of a list (DataList, DirectionalGrid): an inactive child with the element's components.</summary>
		static GameObject ElementTemplate(Component list, params Type[] components) {
			GameObject go = new GameObject("template", typeof(RectTransform));
			go.transform.SetParent(list.transform, false);
			foreach (Type type in components) {
				go.AddComponent(type);
			}
			go.SetActive(false);
			EngineLoop.SetField(list, "template", go.transform);
			return go;
		}

		/// <summary>A cost panel: its requirement rows, the action button with its label, the finish-now group.</summary>
		static void CostPanel(CostDetail cost) {
			ElementTemplate(Part<DataList>(cost, "costList"), typeof(CostElement));
			Button action = Part<Button>(cost, "actionButton");
			action.onClick.AddPersistentListener(cost, "OnActionButtonPressed");
			Child(action.gameObject, "Label", typeof(RectTransform), typeof(SynTextMeshPro));
			GameObject finish = Child(cost.gameObject, "finishGroup", typeof(RectTransform));
			EngineLoop.SetField(cost, "finishGroup", finish);
			Button finishButton = Child(finish, "finishButton", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
			finishButton.onClick.AddPersistentListener(cost, "OnFinishButtonPressed");
			EngineLoop.SetField(cost, "finishButton", finishButton);
			EngineLoop.SetField(cost, "finishCost", Child(finish, "finishCost", typeof(RectTransform), typeof(ItemElement)).GetComponent<ItemElement>());
		}

		/// <summary>A recipe panel: its ingredient rows.</summary>
		static void RecipePanel(KitchenRecipeElement recipe) {
			ElementTemplate(Part<DataList>(recipe, "ingredients"), typeof(ItemElement));
		}

		/// <summary>Another player's base: the name banner and quest toast over the same 3D base, not interactable.</summary>
		static void BuildPlayerBaseScene() {
			Type view = typeof(Managers).Assembly.GetType("PlayerBaseViewController");
			QuestToast(Root("HUD", typeof(Canvas), view).GetComponent(view), "Quest");
			Root("Headquarters", typeof(HeadquartersController));
			Root("Camera Rig", typeof(Camera), typeof(MapCameraController));
			Root("EventSystem", typeof(EventSystem), typeof(SynapseInputModule));
		}

		/// <summary>A cutscene: its animator runs through the states, the story text types itself out.</summary>
		static void BuildCutscene(string name, params string[] states) {
			GameObject root = Root(name, typeof(Canvas), typeof(Animator), typeof(InvasionCutsceneController));
			root.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(states);
			GameObject text = Child(root, "Story", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(TextMeshTyper));
			text.GetComponent<TextMeshProUGUI>().text = name == "Invasion"
				? "The rift has opened and the invaders are coming for the base."
				: "The boss has fallen and the base is safe again.";
			EngineLoop.SetField(root.GetComponent<InvasionCutsceneController>(), "typer", text.GetComponent<TextMeshTyper>());
			Root("EventSystem", typeof(EventSystem), typeof(SynapseInputModule));
		}
	}
}
