using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
	/// <summary>
	/// The hideout: the HUD scene (BaseControlScene, with its event system and chat panel), the 3D base with a building slot per map node (BaseScene2),
	/// the building art, the parts a building slot instantiates, and the popups of building, upgrading and
	/// speeding up as their prefabs hold them.
	/// </summary>
	public static partial class GameHost {
		const string BuildingHUDPath = "Host/Building HUD";
		const string GeneratorItemPath = "Host/Generator Item";
		const string ConstructionPath = "Host/Construction Scaffold";
		const string UpgradePath = "Host/Upgrade Scaffold";
		const string SelectionPath = "Host/Building Selection";

		static partial void DeclareHideout() {
			EngineLoop.DeclareScene("BaseControlScene", BuildBaseControlScene);
			EngineLoop.DeclareScene("BaseScene2", BuildBaseScene);
			EngineLoop.DeclareAssetFolder("Hideout/RoomData/", BuildingArt);
			EngineLoop.DeclarePrefab(BuildingHUDPath, typeof(RectTransform), typeof(HideoutBuildingUI));
			EngineLoop.DeclarePrefab(ConstructionPath, typeof(MeshRenderer));
			EngineLoop.DeclarePrefab(UpgradePath, typeof(MeshRenderer));
			EngineLoop.DeclarePrefab(SelectionPath, typeof(MeshRenderer));
			EngineLoop.DeclareAsset(GeneratorItemPath, BuildGeneratorItem);

			Popup<EmptyRoomPopup>(popup => {
				BuildingPanel(List(popup, "BuildingList", typeof(BuildingElement)).GetComponent<BuildingElement>());
				CostPanel(Part<CostDetail>(popup, "CostPanel"));
			});
			Popup<BuildingUpgradePopup>(popup => {
				CostPanel(Part<CostDetail>(popup, "CostPanel"));
				BuildingPanel(Part<BuildingElement>(popup, "BuildingElement"));
				List(popup, "NextLevelBonus", typeof(BuildingBonusElement));
			});
			Popup<BuildingInfoPopup>(popup => BuildingPanel(Part<BuildingElement>(popup, "element")));
			Popup<SpeedUpPopup>(popup => {
				GameObject boosts = Child(popup.gameObject, "TimeBoostGroup", typeof(RectTransform));
				EngineLoop.SetField(popup, "TimeBoostGroup", boosts);
				ElementTemplate(Part<DataList>(popup, "Items", boosts.transform), typeof(ItemElement));
				Part<ProgressBar>(popup, "Progress");
			});
			Popup<PurchaseResourcesPopup>(popup => {
				GameObject resources = Child(popup.gameObject, "ResourcesContainer", typeof(RectTransform));
				EngineLoop.SetField(popup, "ResourcesContainer", resources);
				ElementTemplate(Part<DataList>(popup, "ItemList", resources.transform), typeof(ItemElement));
			});
		}

		/// <summary>The HUD over the base: currencies, level bar, task bars, the selection panel; the camera rig.</summary>
		static void BuildBaseControlScene() {
			GameObject hud = DrawnByCamera(Root("HUD Canvas", typeof(Canvas), typeof(HideoutController)));
			HideoutController controller = hud.GetComponent<HideoutController>();
			foreach (string field in new[] { "energyElement", "scrapElement", "cashElement", "coinElement", "xpElement" }) {
				Part<ItemElement>(controller, field);
			}
			Part<StoreItem>(controller, "StoreHighlight");
			QuestToast(controller, "QuestToast");
			controller.InProgressGroup = Child(hud, "InProgressGroup", typeof(RectTransform));
			ElementTemplate(Part<DataList>(controller, "InProgressList", controller.InProgressGroup.transform), typeof(HideoutProgressElement));
			controller.selectionGroup = Child(hud, "SelectionGroup", typeof(RectTransform));
			Part<HideoutSelectionUI>(controller, "SelectionUI");
			controller.uiCamera = Root("UI Camera", typeof(Camera)).GetComponent<Camera>();
			controller.uiCamera.orthographic = true;
			controller.BuildingFollowers = Child(hud, "BuildingFollowers", typeof(RectTransform)).transform;
			// The legacy 2D room view is left unassigned in the scene (the blank fill would fill a null field).
			EngineLoop.SetField(controller, "rooms", Missing<RoomsGrid>());
			EngineLoop.SetField(controller, "roomUIList", Missing<DataList>());
			Root("Headquarters", typeof(HeadquartersController));
			Root("Camera Rig", typeof(Camera), typeof(MapCameraController));
			Root("EventSystem", typeof(EventSystem), typeof(SynapseInputModule));
			BuildChatPanel(DrawnByCamera(Root("Chat HUD", typeof(Canvas))));
		}

		/// <summary>The 3D base: a map node per cell ("0".."27"), each with its building slot, and the ambient life.</summary>
		static void BuildBaseScene() {
			List<HideoutSpaceArtDefinition.BuildingLevelDefinition> selections = Enum.GetValues(typeof(BuildingSizeCategory)).Cast<BuildingSizeCategory>()
				.Select(size => new HideoutSpaceArtDefinition.BuildingLevelDefinition {
					size = size, buildingPrefab = Resources.Load<Transform>(SelectionPath), colliderSize = new Vector3(4f, 3f, 4f)
				}).ToList();
			GameObject handler = Root("MapNodeHandler", typeof(MapNodeHandler));
			for (int i = 0; i < 28; i++) {
				GameObject node = Child(handler, "Node " + i, typeof(MapNode));
				EngineLoop.SetField(node.GetComponent<MapNode>(), "id", i.ToString());
				GameObject slot = Child(node, "Building", typeof(HideoutBuilding), typeof(BoxCollider));
				HideoutBuilding building = slot.GetComponent<HideoutBuilding>();
				EngineLoop.SetField(building, "VisualSlot", Child(slot, "VisualSlot").transform);
				EngineLoop.SetField(building, "Selections", selections);
				EngineLoop.SetField(building, "buildingCollider", slot.GetComponent<BoxCollider>());
				EngineLoop.SetField(building, "HUDPrefab", Resources.Load<HideoutBuildingUI>(BuildingHUDPath));
				EngineLoop.SetField(building, "ConstructionPrefab", Resources.Load<Transform>(ConstructionPath));
				EngineLoop.SetField(building, "UpgradePrefab", Resources.Load<Transform>(UpgradePath));
				EngineLoop.SetField(building, "hideoutGeneratorItemPrefab", Resources.Load<HideoutGeneratorItem>(GeneratorItemPath));
			}
			Root("Scenery", typeof(CarSpawner), typeof(Taxi), typeof(HideoutHeroController), typeof(TrainningGroundVisual));
		}

		/// <summary>A generator's stock bubble: the bubble (root, with its icon) that a claim punches and hides.</summary>
		static Object BuildGeneratorItem() {
			GameObject go = new GameObject("Generator Item", typeof(RectTransform));
			HideoutGeneratorItem item = go.AddComponent<HideoutGeneratorItem>();
			GameObject bubble = Child(go, "root", typeof(RectTransform));
			Child(bubble, "Bubble", typeof(RectTransform), typeof(Image));
			EngineLoop.SetField(item, "root", bubble);
			return go;
		}

		/// <summary>A building's art: a blank model for every level and size (missing art).</summary>
		static Object BuildingArt(string name) {
			HideoutSpaceArtDefinition art = ScriptableObject.CreateInstance<HideoutSpaceArtDefinition>();
			art.levels = new List<HideoutSpaceArtDefinition.BuildingLevelDefinition> {
				new HideoutSpaceArtDefinition.BuildingLevelDefinition { level = 0, buildingPrefab = Template("Building " + name, typeof(MeshRenderer)).transform, colliderSize = Vector3.one }
			};
			art.SelectionPrefab = Resources.Load<GameObject>(SelectionPath);
			return art;
		}

		/// <summary>A building row: its cost rows and its bonus rows.</summary>
		static void BuildingPanel(BuildingElement element) {
			List(element, "ItemCost", typeof(ItemElement));
			List(element, "Bonus", typeof(BuildingBonusElement));
		}
	}
}
