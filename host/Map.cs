/*
 * Declares the map's scenes, node art prefabs, HUD icon prefab and two popups, and builds each
 * scene's objects. BuildMapControlScene creates the HUD canvas with its MapController, then wires
 * the controller's private fields to the camera pivot, hideout node and scout vehicle it builds
 * alongside. FilterButtons fills the controller's filter list through reflection. The two world
 * pickers build one node or button per world, and BuildWorldScene places one MapNode per placement
 * id along a diagonal under a single handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	/// <summary>The world map: its control scene, both world pickers, the worlds' scenes with their mission nodes, the node art and HUD icon.</summary>
	public static partial class GameHost {
		/// <summary>The mission nodes of the world scene (their LocationIDs, the missions' "mission_placement"; 690 is the combat area's mission).</summary>
		public static readonly string[] RifthavenNodes = { "690", "801", "802", "803", "arena" };

		static partial void DeclareMap() {
			EngineLoop.DeclareScene("MapControlScene", BuildMapControlScene);
			EngineLoop.DeclareScene("MapSelectionV2", BuildWorldPicker);
			EngineLoop.DeclareScene("MapSelection", BuildOldWorldPicker);
			// Only Rifthaven gets mission nodes; the Gloomweave and Arcos scenes get a handler
			// with no nodes.
			EngineLoop.DeclareScene("RifthavenScene", () => BuildWorldScene(RifthavenNodes));
			EngineLoop.DeclareScene("GloomweaveScene", () => BuildWorldScene(new string[0]));
			EngineLoop.DeclareScene("ArcosScene", () => BuildWorldScene(new string[0]));
			EngineLoop.DeclarePrefab("MapNodes/Outpost", typeof(MeshRenderer));
			EngineLoop.DeclarePrefab("MapNodes/Arena", typeof(MeshRenderer));
			EngineLoop.DeclarePrefab("MapNodes/Hideout", typeof(MeshRenderer));
			EngineLoop.DeclarePrefab(MapNodeHudElement.ResourcePath, typeof(RectTransform), typeof(MapNodeHudElement));
			Popup<MapLocationDetailsPopup>(popup => {
				// The scroll container is created and stored first, so the rewards list can be
				// parented under its transform.
				GameObject scroll = Child(popup.gameObject, "itemRewardsScrollRect", typeof(RectTransform));
				EngineLoop.SetField(popup, "itemRewardsScrollRect", scroll);
				ElementTemplate(Part<DataList>(popup, "RewardsList", scroll.transform), typeof(RewardElement));
				GameObject dialogue = Child(popup.gameObject, "dialogue", typeof(RectTransform));
				EngineLoop.SetField(popup, "dialogue", dialogue);
				Part<SynTextMeshPro>(popup, "dialogueText", dialogue.transform);
				List(popup, "pvpSafes", typeof(Safe));
				// The rank sprites are stored in a fixed order: bronze at index 0, then silver,
				// then gold.
				EngineLoop.SetField(popup, "rankSprites", new List<Sprite> { Resources.Load<Sprite>("Arena/rank_bronze"), Resources.Load<Sprite>("Arena/rank_silver"), Resources.Load<Sprite>("Arena/rank_gold") });
			});
			Popup<LeaderboardPopup>(popup => {
				TapCalls(List(popup, "LeaderboardList", typeof(LeaderboardElement)), popup, "OnLeaderboardSelected", typeof(LeaderboardElement));
				LeaderboardNameElement row = List(popup, "NameList", typeof(LeaderboardNameElement)).GetComponent<LeaderboardNameElement>();
				// The name-row template gets its two colors set directly: white by default and
				// blue for the other case.
				EngineLoop.SetField(row, "defaultColor", Color.white);
				EngineLoop.SetField(row, "blueColor", Color.blue);
			});
		}

		/// <summary>The map's HUD and camera, the hideout's node, and the scouting vehicle.</summary>
		static void BuildMapControlScene() {
			GameObject hud = DrawnByCamera(Root("Map HUD", typeof(Canvas), typeof(MapController)));
			MapController controller = hud.GetComponent<MapController>();
			GameObject pivot = Root("Camera_Pivot", typeof(MapCameraController));
			Camera camera = Child(pivot, "Map Camera", typeof(Camera)).GetComponent<Camera>();
			// The pivot's mapCam and the controller's mapCamera refer to the same camera object.
			pivot.GetComponent<MapCameraController>().mapCam = camera;
			EngineLoop.SetField(controller, "mapCamera", camera);
			EngineLoop.SetField(controller, "camController", pivot.GetComponent<MapCameraController>());
			EngineLoop.SetField(controller, "hudCanvas", hud.GetComponent<Canvas>());
			QuestToast(controller, "QuestToast");
			EngineLoop.SetField(controller, "HUDElementGroup", Child(hud, "HUD Elements", typeof(RectTransform)).transform);
			// Only the Mission and Arena point types get a filter toggle.
			FilterButtons(controller, MapManager.MapPointType.Mission, MapManager.MapPointType.Arena);

			GameObject hideout = Root("Hideout", typeof(MapNode));
			// The hideout node's id is "hideout", not a number, and the controller keeps it in its
			// Hideout field.
			EngineLoop.SetField(hideout.GetComponent<MapNode>(), "id", "hideout");
			EngineLoop.SetField(controller, "Hideout", hideout.GetComponent<MapNode>());

			GameObject scout = Root("Scout", typeof(VehicleNavigator));
			VehicleNavigator navigator = scout.GetComponent<VehicleNavigator>();
			EngineLoop.SetField(navigator, "totalPath", Child(scout, "Total Path", typeof(LineRenderer)).GetComponent<LineRenderer>());
			// The travel path also carries a TextureScroller, which the total path does not.
			EngineLoop.SetField(navigator, "travelPath", Child(scout, "Travel Path", typeof(LineRenderer), typeof(TextureScroller)).GetComponent<LineRenderer>());
			EngineLoop.SetField(navigator, "vehicle", Child(scout, "Vehicle", typeof(MeshRenderer)).transform);
			GameObject vehicleHud = Child(scout, "Vehicle HUD", typeof(RectTransform), typeof(MapNodeHudElement));
			EngineLoop.SetField(navigator, "vehicleHUD", vehicleHud.transform);
			EngineLoop.SetField(navigator, "timeRemainingLabel", Child(vehicleHud, "Time Remaining", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
			EngineLoop.SetField(controller, "vehicleNav", navigator);
		}

		/// <summary>A toggle on the HUD for each kind of map point that shows or hides their icons (all shown at first).</summary>
		static void FilterButtons(MapController controller, params MapManager.MapPointType[] types) {
			// POIFilterData is a non-public nested type, so reflection is used. MakeGenericType
			// builds a List of that exact type to match the controller's field, and
			// CreateInstance(data, true) allows a non-public constructor. For Mission and Arena,
			// the loop adds two active filters, each with a ToggleButton child named "Mission
			// Filter" or "Arena Filter", and POIType stored as the enum's int value.
			Type data = typeof(MapController).GetNestedType("POIFilterData", BindingFlags.NonPublic);
			IList filters = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(data));
			foreach (MapManager.MapPointType type in types) {
				object filter = Activator.CreateInstance(data, true);
				data.GetField("POIType").SetValue(filter, (int)type);
				data.GetField("isActive").SetValue(filter, true);
				data.GetField("button").SetValue(filter, Child(controller.gameObject, type + " Filter", typeof(Image), typeof(ToggleButton)).GetComponent<ToggleButton>());
				filters.Add(filter);
			}
			EngineLoop.SetField(controller, "filterButtons", filters);
		}

		/// <summary>The world picker: home, Rifthaven, the arena and a world still to come.</summary>
		static void BuildWorldPicker() {
			GameObject root = Root("World Selection", typeof(WorldMapSelectionController));
			// One node is created per id in this order, named "World 0", "World 1", "World 1000"
			// and "World 2".
			foreach (int id in new[] { 0, 1, 1000, 2 }) {
				GameObject node = Child(root, "World " + id, typeof(WorldNode));
				EngineLoop.SetField(node.GetComponent<WorldNode>(), "worldID", id);
			}
		}

		/// <summary>The older picker: a button over each of the three worlds, whose tap selects it.</summary>
		static void BuildOldWorldPicker() {
			GameObject root = Root("Map Selection", typeof(Canvas), typeof(MapSelectionController));
			MapSelectionController picker = root.GetComponent<MapSelectionController>();
			EngineLoop.SetField(picker, "hudCanvas", root.GetComponent<Canvas>());
			EngineLoop.SetField(picker, "worldCamera", Child(root, "World Camera", typeof(Camera)).GetComponent<Camera>());
			string[] names = { "rifthaven", "gloomweave", "arcos" };
			for (int i = 0; i < names.Length; i++) {
				GameObject button = Child(root, names[i], typeof(RectTransform), typeof(Image), typeof(Button));
				// mapID is i + 1, so rifthaven is 1, gloomweave is 2 and arcos is 3.
				MapSelectionController.MapSelectionButton data = new MapSelectionController.MapSelectionButton {
					mapID = i + 1,
					Root = button.GetComponent<RectTransform>(),
					TitleLabel = Child(button, "Title", typeof(SynTextMeshPro)).GetComponent<SynTextMeshPro>(),
					ProgressFillBar = Child(button, "Progress", typeof(Image)).GetComponent<Image>(),
					WorldObject = Child(root, names[i] + " Island", typeof(MeshRenderer)).transform,
				};
				// The title is the name with its first letter capitalized: "rifthaven" becomes
				// "Rifthaven". The click handler name is built from it, giving
				// "OnRifthavenSelected", so these strings must match the picker's method and field
				// names.
				data.TitleLabel.text = char.ToUpper(names[i][0]) + names[i].Substring(1);
				button.GetComponent<Button>().onClick.AddPersistentListener(picker, "On" + data.TitleLabel.text + "Selected");
				EngineLoop.SetField(picker, names[i], data);
			}
		}

		/// <summary>A world: the node handler at the root, a mission node at each placement.</summary>
		static void BuildWorldScene(IEnumerable<string> placements) {
			GameObject handler = Root("World", typeof(MapNodeHandler));
			// x grows by 20 per node and z is twice x. Rifthaven's nodes therefore sit at (0,0,0),
			// (20,0,40), (40,0,80), (60,0,120) and (80,0,160), in the order of RifthavenNodes.
			int x = 0;
			foreach (string placement in placements) {
				GameObject node = Child(handler, "Node " + placement, typeof(MapNode));
				node.transform.localPosition = new Vector3(x, 0f, 2 * x);
				EngineLoop.SetField(node.GetComponent<MapNode>(), "id", placement);
				x += 20;
			}
		}
	}
}
