/*
 * Registers the rift map and airship battle scenes with EngineLoop, three asset folders that build
 * blank art on request by asset name, and build steps for the yard, ship detail, launch and
 * battle-results popups. Each scene builder creates its objects under a root, hands them to the
 * scene's controller through EngineLoop.SetField by field name, and leaves the templates (node
 * label, rift node, ship path) inactive. The map's camera rig is built first because the HUD
 * controller and the node-label template both take it as a field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
	/// <summary>
	/// The rift map and the airships: the map screen with its node, label and ship-path templates, the airship
	/// battle scene, the yard, ship, launch and battle-results popups as their prefabs hold them, and the art
	/// (blank ship models with their cannons, node images, equipment effects).
	/// </summary>
	public static partial class GameHost {
		static partial void DeclareRift() {
			EngineLoop.DeclareScene("RiftMapScene", BuildRiftMapScene);
			EngineLoop.DeclareScene("VehicleCombat", BuildVehicleCombatScene);
			EngineLoop.DeclareAssetFolder("Ships", ShipModel);
			// The asset name is appended to the template path, so a node named "Storm" yields the
			// template "Rift/Node Image Storm".
			EngineLoop.DeclareAssetFolder("RiftNodes", name => Template("Rift/Node Image " + name, typeof(MeshRenderer)));
			EngineLoop.DeclareAssetFolder("Equipment", EquipmentArt);

			Popup<VehicleYardPopup>(popup => {
				GameObject row = List(popup, "ShipList", typeof(Image), typeof(ToggleButton), typeof(Button), typeof(UserVehicleElement));
				// The toggle and the element sit on the same row object, so the reference stays
				// inside the row and follows any copy Unity makes of it.
				row.GetComponent<UserVehicleElement>().toggleButton = row.GetComponent<ToggleButton>();
				TapCalls(row, popup, "OnShipSelected", typeof(UserVehicleElement));
			});
			Popup<ShipDetailPopup>(popup => {
				EngineLoop.SetField(popup, "NameField", InputField(popup.gameObject, "NameField", popup, "SetVehicleName"));
				// The current and next level columns are built the same way from the popup's
				// CurrElement and NextElement fields.
				ShipLevel(popup, "CurrElement");
				ShipLevel(popup, "NextElement");
			});
			Popup<LaunchPrepPopup>(popup => {
				GameObject row = List(popup, "EquipmentList", typeof(VehicleInventoryElement));
				// Each equipment row keeps a field pointing back at this popup.
				EngineLoop.SetField(row.GetComponent<VehicleInventoryElement>(), "LaunchPopup", popup);
			});
			Popup<BattleResultsPopup>(popup => {
				// Exactly two panels are made, named "Panel 0" and "Panel 1", each with its own
				// equipment list whose elements are AirshipBattleReportEquipItem.
				popup.panels = new BattleResultsPopup.ResultPanel[2];
				for (int i = 0; i < popup.panels.Length; i++) {
					GameObject panel = Child(popup.gameObject, "Panel " + i, typeof(RectTransform));
					DataList equipment = Child(panel, "Equipment", typeof(RectTransform), typeof(DataList)).GetComponent<DataList>();
					ElementTemplate(equipment, typeof(AirshipBattleReportEquipItem));
					popup.panels[i] = new BattleResultsPopup.ResultPanel {
						ArtSlot = Child(panel, "ArtSlot").transform,
						NameLabel = RiftLabel(panel, "NameLabel"),
						ShipLabel = RiftLabel(panel, "ShipLabel"),
						TotalChargeLabel = RiftLabel(panel, "TotalChargeLabel"),
						LostChargeLabel = RiftLabel(panel, "LostChargeLabel"),
						RemainingChargeLabel = RiftLabel(panel, "RemainingChargeLabel"),
						EquipmentItem = equipment
					};
				}
			});
		}

		/// <summary>
		/// The rift map: the camera rig (it asks for more of the map at its bounds), the HUD with the node-label
		/// template and the returned-ship toast, and the world with the node and ship-path templates.
		/// </summary>
		static void BuildRiftMapScene() {
			MapCameraController camera = Root("Camera_Pivot", typeof(MapCameraController)).GetComponent<MapCameraController>();
			EngineLoop.SetField(camera, "sendBoundaryMessage", true);

			GameObject hud = DrawnByCamera(Root("Rift Map HUD", typeof(RectTransform), typeof(Canvas), typeof(RiftMapController)));
			RiftMapController controller = hud.GetComponent<RiftMapController>();
			// The controller and the node-label template share this one camera rig.
			EngineLoop.SetField(controller, "camController", camera);
			QuestToast(controller, "Quest");

			GameObject label = Child(hud, "Node Label", typeof(RectTransform), typeof(RiftMapNodeLabel));
			EngineLoop.SetField(label.GetComponent<RiftMapNodeLabel>(), "cameraController", camera);
			// The label is left inactive so that the template itself never shows.
			label.SetActive(false);
			EngineLoop.SetField(controller, "RiftNodeLabelElement", label);

			Child(hud, "Ship Toast", typeof(RectTransform), typeof(Animator), typeof(VehicleCombatToast));
			// Both lookups take the first match under the HUD; within this method only the toast
			// object is given an Animator or a VehicleCombatToast.
			EngineLoop.SetField(hud.GetComponentInChildren<VehicleCombatToast>(), "animator", hud.GetComponentInChildren<Animator>());

			GameObject world = Root("Rift World");
			EngineLoop.SetField(controller, "ColliderPlane", Child(world, "Collider Plane", typeof(BoxCollider)).transform);

			GameObject node = Child(world, "Rift Node", typeof(WorldToCanvasFollower), typeof(RiftMapNode));
			List<Transform> clouds = new List<Transform>();
			// Builds two clouds, "Cloud 1" and "Cloud 2", each inactive, and collects them in that
			// order for the node's Clouds list.
			for (int i = 1; i <= 2; i++) {
				GameObject cloud = Child(node, "Cloud " + i, typeof(MeshRenderer));
				cloud.SetActive(false);
				clouds.Add(cloud.transform);
			}
			EngineLoop.SetField(node.GetComponent<RiftMapNode>(), "Clouds", clouds);
			EngineLoop.SetField(node.GetComponent<RiftMapNode>(), "WtCF", node.GetComponent<WorldToCanvasFollower>());
			// The node is inactive like the label, so it serves only as a template.
			node.SetActive(false);
			EngineLoop.SetField(controller, "RiftNodeElement", node);

			GameObject path = Child(world, "Ship Path", typeof(LineRenderer), typeof(WorldToCanvasFollower), typeof(RiftMapPath));
			EngineLoop.SetField(path.GetComponent<RiftMapPath>(), "line", path.GetComponent<LineRenderer>());
			EngineLoop.SetField(path.GetComponent<RiftMapPath>(), "WtCF", path.GetComponent<WorldToCanvasFollower>());
			// The path's "Ship" child is handed to RiftMapPath as its shipObject.
			EngineLoop.SetField(path.GetComponent<RiftMapPath>(), "shipObject", Child(path, "Ship").transform);
			path.SetActive(false);
			EngineLoop.SetField(controller, "LinePath", path);
		}

		/// <summary>
		/// The airship battle: the replay controller with the ship template and both spawn points, two cameras
		/// to cut between, a scrolling sky, the pause button, the battle log and the floating damage numbers.
		/// </summary>
		static void BuildVehicleCombatScene() {
			GameObject root = Root("Vehicle Combat", typeof(VehicleCombatController));
			VehicleCombatController controller = root.GetComponent<VehicleCombatController>();
			EngineLoop.SetField(controller, "AirshipTemplate", Template("Rift/Airship", typeof(AirshipUnit)).GetComponent<AirshipUnit>());

			List<Camera> cameras = new List<Camera>();
			for (int i = 1; i <= 2; i++) {
				GameObject cam = Child(root, "Camera " + i, typeof(Camera));
				// Only "Camera 1" starts active; "Camera 2" is built inactive, and both go into
				// the controller's cameras list in that order.
				cam.SetActive(i == 1);
				cameras.Add(cam.GetComponent<Camera>());
			}
			EngineLoop.SetField(controller, "cameras", cameras);

			GameObject sky = Child(root, "Sky", typeof(BoxCollider), typeof(Rigidbody), typeof(ScrollingBackground3D));
			// The sky's collider is a flat slab, 100 wide, 1 high and 100 deep.
			sky.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
			sky.GetComponent<ScrollingBackground3D>().speed = 50f;
			EngineLoop.SetField(controller, "background3Ds", new List<ScrollingBackground3D> { sky.GetComponent<ScrollingBackground3D>() });

			GameObject canvas = Child(root, "Canvas", typeof(RectTransform), typeof(Canvas));
			((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
			EngineLoop.SetField(controller, "canvas", canvas.GetComponent<Canvas>());
			GameObject pause = Child(canvas, "Pause", typeof(RectTransform), typeof(Image), typeof(ToggleButton), typeof(Button));
			// A tap on the pause button calls the controller's OnTapPause, found by name.
			pause.GetComponent<Button>().onClick.AddPersistentListener(controller, "OnTapPause");
			EngineLoop.SetField(controller, "pauseButtons", pause.GetComponent<ToggleButton>());
			EngineLoop.SetField(controller, "LogRoot", Child(canvas, "Battle Log", typeof(RectTransform)).transform);
			EngineLoop.SetField(controller, "LogTemplate", Template("Rift/Battle Log Line", typeof(RectTransform), typeof(CombatLogItem)).GetComponent<CombatLogItem>());
			FloatingCombatText damage = Template("Rift/Ship Damage Text", typeof(RectTransform), typeof(FloatingCombatText)).GetComponent<FloatingCombatText>();
			// The player and the enemy share one damage-text template.
			EngineLoop.SetField(controller, "CombatTextTemplatePlayer", damage);
			EngineLoop.SetField(controller, "CombatTextTemplateEnemy", damage);
		}

		/// <summary>A ship's model (missing art): a blank animated model with two cannons a side.</summary>
		static Object ShipModel(string name) {
			// For the name "Frigate" this builds "Ship Frigate"; the player list holds "Cannon P1"
			// then "Cannon P2", and the enemy list "Cannon E1" then "Cannon E2".
			GameObject ship = new GameObject("Ship " + name);
			ship.AddComponent<MeshRenderer>();
			ship.AddComponent<Animator>();
			ShipVisual visual = ship.AddComponent<ShipVisual>();
			visual.PlayerCannons = new List<Transform> { Child(ship, "Cannon P1").transform, Child(ship, "Cannon P2").transform };
			visual.EnemyCannons = new List<Transform> { Child(ship, "Cannon E1").transform, Child(ship, "Cannon E2").transform };
			return ship;
		}

		/// <summary>A piece of equipment's effects (missing art): blank muzzle, shot and impact models.</summary>
		static Object EquipmentArt(string name) {
			// Each call creates a new asset named after the equipment, so "Laser" gets the
			// templates "Rift/Muzzle Laser", "Rift/Shot Laser" and "Rift/Impact Laser".
			EquipmentArtAsset art = ScriptableObject.CreateInstance<EquipmentArtAsset>();
			art.name = name;
			art.ActorVFX = Template("Rift/Muzzle " + name, typeof(MeshRenderer));
			art.ProjectileVFX = Template("Rift/Shot " + name, typeof(MeshRenderer));
			art.TargetVFX = Template("Rift/Impact " + name, typeof(MeshRenderer));
			return art;
		}

		/// <summary>One level column of the ship popup: its stats and a cost panel.</summary>
		static void ShipLevel(Component popup, string field) {
			// Goes from the popup's level field to that element's "Cost" detail, then fills the
			// detail as a cost panel.
			CostPanel(Part<CostDetail>(Part<ShipLevelElement>(popup, field), "Cost"));
		}

		/// <summary>
		/// Adds a child that carries a SynTextMeshPro and returns that text; each result panel uses
		/// it for its five labels.
		/// </summary>
		static SynTextMeshPro RiftLabel(GameObject parent, string name) {
			return Child(parent, name, typeof(RectTransform), typeof(SynTextMeshPro)).GetComponent<SynTextMeshPro>();
		}
	}
}
