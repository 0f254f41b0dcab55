using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
	/// <summary>
	/// The hideout: the HUD scene (BaseControlScene, with its event system), the 3D base with a building slot per map node (BaseScene2),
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

			RoomPopup<EmptyRoomPopup>(popup => {
				BuildingPanel(ElementTemplate(Part<DataList>(popup, "BuildingList"), typeof(BuildingElement)).GetComponent<BuildingElement>());
				CostPanel(Part<CostDetail>(popup, "CostPanel"));
			});
			RoomPopup<BuildingUpgradePopup>(popup => {
				CostPanel(Part<CostDetail>(popup, "CostPanel"));
				BuildingPanel(Part<BuildingElement>(popup, "BuildingElement"));
				ElementTemplate(Part<DataList>(popup, "NextLevelBonus"), typeof(BuildingBonusElement));
			});
			RoomPopup<BuildingInfoPopup>(popup => BuildingPanel(Part<BuildingElement>(popup, "element")));
			RoomPopup<SpeedUpPopup>(popup => {
				GameObject boosts = Child(popup.gameObject, "TimeBoostGroup", typeof(RectTransform));
				EngineLoop.SetField(popup, "TimeBoostGroup", boosts);
				ElementTemplate(Part<DataList>(boosts.transform, "Items", popup), typeof(ItemElement));
				Part<ProgressBar>(popup, "Progress");
			});
			RoomPopup<PurchaseResourcesPopup>(popup => {
				GameObject resources = Child(popup.gameObject, "ResourcesContainer", typeof(RectTransform));
				EngineLoop.SetField(popup, "ResourcesContainer", resources);
				ElementTemplate(Part<DataList>(resources.transform, "ItemList", popup), typeof(ItemElement));
			});
		}

		/// <summary>The HUD over the base: currencies, level bar, task bars, the selection panel; the camera rig.</summary>
		static void BuildBaseControlScene() {
			GameObject hud = Root("HUD", typeof(Canvas), typeof(HideoutController));
			HideoutController controller = hud.GetComponent<HideoutController>();
			foreach (string field in new[] { "energyElement", "scrapElement", "cashElement", "coinElement", "xpElement" }) {
				Part<ItemElement>(controller, field);
			}
			Part<StoreItem>(controller, "StoreHighlight");
			QuestToast(controller, "QuestToast");
			controller.InProgressGroup = Child(hud, "InProgressGroup", typeof(RectTransform));
			controller.InProgressList = Part<DataList>(controller.InProgressGroup.transform, "InProgressList", controller);
			ElementTemplate(controller.InProgressList, typeof(HideoutProgressElement));
			controller.selectionGroup = Child(hud, "SelectionGroup", typeof(RectTransform));
			Part<HideoutSelectionUI>(hud.transform, "SelectionUI", controller);
			controller.BuildingFollowers = Child(hud, "BuildingFollowers", typeof(RectTransform)).transform;
			Unassigned<RoomsGrid>(controller, "rooms");
			Unassigned<DataList>(controller, "roomUIList");
			Root("Headquarters", typeof(HeadquartersController));
			Root("Camera Rig", typeof(Camera), typeof(MapCameraController));
			Root("EventSystem", typeof(EventSystem), typeof(SynapseInputModule));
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
			ElementTemplate(Part<DataList>(element, "ItemCost"), typeof(ItemElement));
			ElementTemplate(Part<DataList>(element, "Bonus"), typeof(BuildingBonusElement));
		}

		/// <summary>
		/// Leaves a field unassigned, as the scene leaves the legacy 2D room view's (the blank fill would fill a
		/// null field): an object already destroyed reads as none to the game's checks.
		/// </summary>
		static void Unassigned<T>(Component owner, string field) where T : Component {
			GameObject none = new GameObject(field, typeof(T));
			EngineLoop.SetField(owner, field, none.GetComponent<T>());
			Object.DestroyImmediate(none);
		}

		/// <summary>An active child of parent carrying T, set into the owner's field of that name.</summary>
		static T Part<T>(Transform parent, string field, Component owner) where T : Component {
			T part = Child(parent.gameObject, field, typeof(RectTransform), typeof(T)).GetComponent<T>();
			EngineLoop.SetField(owner, field, part);
			return part;
		}
	}
}
