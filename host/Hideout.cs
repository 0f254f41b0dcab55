using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host {
	/// <summary>The hideout's scenes and art.</summary>
	public static partial class GameHost {
		static partial void DeclareHideout() {
			EngineLoop.DeclareScene("BaseControlScene", BuildBaseControlScene);
			EngineLoop.DeclareScene("BaseScene2", BuildBaseScene);
			EngineLoop.DeclareAssetFolder("Hideout/RoomData", BuildingArt);
		}

		static void BuildBaseControlScene() {
			Root("HUD", typeof(Canvas), typeof(HideoutController), typeof(HideoutSelectionUI));
			Root("Headquarters", typeof(HeadquartersController));
			Root("Camera Rig", typeof(MapCameraController));
		}

		static void BuildBaseScene() {
			GameObject handler = Root("MapNodeHandler", typeof(MapNodeHandler));
			for (int i = 0; i < 28; i++) {
				GameObject node = Child(handler, "Node " + i, typeof(MapNode));
				EngineLoop.SetField(node.GetComponent<MapNode>(), "id", i.ToString());
				Child(node, "Building", typeof(HideoutBuilding));
			}
			Root("Scenery", typeof(CarSpawner), typeof(Taxi), typeof(HideoutHeroController), typeof(TrainningGroundVisual));
		}

		/// <summary>A building's art: a blank model for every level and size (missing art).</summary>
		static Object BuildingArt(string name) {
			HideoutSpaceArtDefinition art = ScriptableObject.CreateInstance<HideoutSpaceArtDefinition>();
			art.levels = new List<HideoutSpaceArtDefinition.BuildingLevelDefinition> {
				new HideoutSpaceArtDefinition.BuildingLevelDefinition { level = 0, buildingPrefab = Template("Building " + name, typeof(MeshRenderer)).transform, colliderSize = Vector3.one }
			};
			art.SelectionPrefab = Template("Selection " + name);
			return art;
		}
	}
}
