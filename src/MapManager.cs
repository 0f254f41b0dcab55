using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex.Data;

/// <summary>
/// Holds the worlds of the adventure map (from "world_map_data"), the world the player picked, the
/// adventure-mode flags from config_data, and the art that stands for each kind of map point.
/// </summary>
public class MapManager : AbstractManager {
	/// <summary>
	/// Kinds of map point. The numbers match ServiceMapPOIData's POI_TYPE codes (the map filter
	/// buttons cast them) and the missions' "battle_type".
	/// </summary>
	public enum MapPointType {
		NONE = 0,
		Mission = 1,
		Hideout = 2,
		Outpost = 3,
		PublicEvent = 4,
		RaidBoss = 5,
		Arena = 6,
	}

	private List<ServiceWorldMapData> maps = new List<ServiceWorldMapData>();
	private bool adventureModeV2;
	private bool adventureModeV3;

	public ReadOnlyCollection<ServiceWorldMapData> Maps { get { return maps.AsReadOnly(); } }
	public int SelectedMapID { get; set; }
	public bool AdventureModeV2 { get { return adventureModeV2; } }
	public bool AdventureModeV3 { get { return adventureModeV3; } }

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json) {
		if (json.HasField("world_map_data")) {
			json.FieldValue("world_map_data", ref maps);
		}
		JSONObject config;
		if (json.TryGetField("config_data", out config)) {
			config.FieldValue("adventure_mode_v2", ref adventureModeV2, adventureModeV2);
			config.FieldValue("adventure_mode_v3", ref adventureModeV3, adventureModeV3);
		}
	}

	/// <summary>
	/// The world with this id, or null when there is none.
	/// </summary>
	public ServiceWorldMapData GetMap(int id) {
		return maps.Find(map => map.ID == id);
	}

	/// <summary>
	/// The model shown on a world map node of this kind; null for NONE (the node keeps the art it
	/// has in the scene).
	/// </summary>
	public ServiceAssetPrefabData GetMapPointPrefab(MapPointType type) {
		switch (type) {
			case MapPointType.NONE:
				return null;
			case MapPointType.Arena:
				return new ServiceAssetPrefabData("MapNodes/Arena");
			case MapPointType.Hideout:
				return new ServiceAssetPrefabData("MapNodes/Hideout");
			default:
				return new ServiceAssetPrefabData("MapNodes/Outpost");
		}
	}

	/// <summary>
	/// The HUD icon of a mission node: the arena icon, the outpost icon once the mission is
	/// completed, else the mission icon.
	/// </summary>
	public ServiceAssetImageData GetMapPointIcon(ServiceMissionDefinition mission) {
		if (mission != null && mission.BattleType == MapPointType.Arena)
			return new ServiceAssetImageData("MapNodes/UI/map_icon_arena", 0);
		if (mission != null && mission.IsCompleted)
			return new ServiceAssetImageData("MapNodes/UI/map_icon_outpost", 0);
		return new ServiceAssetImageData("MapNodes/UI/map_icon_mission", 0);
	}
}
