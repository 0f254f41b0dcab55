using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Holds the missions of the world map ("mission_data", with the player's completion state), the
/// player's mission energy ("user_mission_data") and the difficulty cap from config_data, and
/// sends the explore and end-of-battle calls for them.
/// </summary>
public class MissionManager : AbstractManager {
	private List<ServiceMissionDefinition> missions = new List<ServiceMissionDefinition>();
	private int maxMissionDifficulty = 1;

	public ServiceUserMissionData userMissionData = new ServiceUserMissionData();

	public int MaxMissionDifficulty { get { return maxMissionDifficulty; } }

	/// <summary>
	/// The battle to show on the map after a battle: the latest mission still to be won.
	/// </summary>
	public string SuggestedBattleID {
		get {
			ServiceMissionDefinition mission = GetLatestIncompleteMission();
			return mission != null ? mission.BattleID : null;
		}
	}

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json) {
		if (json.HasField("mission_data")) {
			json.FieldValue("mission_data", ref missions);
			missions.Sort((a, b) => a.MissionID.CompareTo(b.MissionID));
		}
		if (json.HasField("user_mission_data")) {
			json.FieldValue("user_mission_data", out userMissionData);
		}
		JSONObject config;
		if (json.TryGetField("config_data", out config)) {
			config.FieldValue("max_mission_difficulty", ref maxMissionDifficulty, maxMissionDifficulty);
		}
	}

	public ServiceMissionDefinition GetMission(int id) {
		return missions.Find(mission => mission.MissionID == id);
	}

	/// <summary>
	/// The mission played as this battle; null for a null or unknown id.
	/// </summary>
	public ServiceMissionDefinition GetBattle(string battleID) {
		if (string.IsNullOrEmpty(battleID))
			return null;
		return missions.Find(mission => mission.BattleID == battleID);
	}

	/// <summary>
	/// The matching missions in mission id order.
	/// </summary>
	public List<ServiceMissionDefinition> GetMissions(Predicate<ServiceMissionDefinition> match) {
		return missions.FindAll(match);
	}

	/// <summary>
	/// The battle id of the arena, or null when no arena mission is known.
	/// </summary>
	public string GetArenaId() {
		ServiceMissionDefinition arena = missions.Find(mission => mission.BattleType == MapManager.MapPointType.Arena);
		return arena != null ? arena.BattleID : null;
	}

	/// <summary>
	/// The last completed adventure mission (highest id); the first mission when none is
	/// completed yet; null with no missions.
	/// </summary>
	public ServiceMissionDefinition GetLatestCompletedMission() {
		ServiceMissionDefinition mission = missions.FindLast(m => m.IsCompleted && m.BattleType == MapManager.MapPointType.Mission);
		return mission ?? (missions.Count > 0 ? missions[0] : null);
	}

	/// <summary>
	/// The adventure mission to play next: the first one not completed whose requirements are met
	/// (else the first one not completed); the last mission once all are completed; null with no
	/// missions.
	/// </summary>
	public ServiceMissionDefinition GetLatestIncompleteMission() {
		List<ServiceMissionDefinition> open = missions.FindAll(m => !m.IsCompleted && m.BattleType == MapManager.MapPointType.Mission);
		ServiceMissionDefinition mission = open.Find(m => m.IsUnlocked());
		if (mission == null && open.Count > 0)
			mission = open[0];
		return mission ?? (missions.Count > 0 ? missions[missions.Count - 1] : null);
	}

	/// <summary>
	/// The battle id of the mission to play next in this world (as GetLatestIncompleteMission,
	/// within the world); null when the world has no missions.
	/// </summary>
	public string GetNextMissionByWorld(int worldID) {
		List<ServiceMissionDefinition> world = missions.FindAll(m => m.WorldID == worldID && m.BattleType == MapManager.MapPointType.Mission);
		ServiceMissionDefinition mission = world.Find(m => !m.IsCompleted && m.IsUnlocked());
		if (mission == null)
			mission = world.Find(m => !m.IsCompleted);
		if (mission == null && world.Count > 0)
			mission = world[world.Count - 1];
		return mission != null ? mission.BattleID : null;
	}

	/// <summary>
	/// The map placement of the mission after this one in its world; its own placement at the end
	/// of the world, null for a null mission.
	/// </summary>
	public string GetNextMissionLocation(ServiceMissionDefinition mission) {
		return GetNeighbourLocation(mission, 1);
	}

	public string GetPrevMissionLocation(ServiceMissionDefinition mission) {
		return GetNeighbourLocation(mission, -1);
	}

	private string GetNeighbourLocation(ServiceMissionDefinition mission, int step) {
		if (mission == null)
			return null;
		List<ServiceMissionDefinition> world = missions.FindAll(m => m.WorldID == mission.WorldID);
		int index = world.FindIndex(m => m.MissionID == mission.MissionID);
		for (int i = index + step; index >= 0 && i >= 0 && i < world.Count; i += step) {
			if (world[i].MissionPlacement != mission.MissionPlacement)
				return world[i].MissionPlacement;
		}
		return mission.MissionPlacement;
	}

	/// <summary>
	/// Spends energy to explore a completed mission. The reply's scouting trip ("scouting_data")
	/// is sent out on the world map (to the mission's node unless it names another location), then
	/// callback runs. Its "reward_data" is shown by the store manager, as every reply's is.
	/// </summary>
	public void ExploreMission(int missionID, int amount, APICallback callback) {
		StartCoroutine(ServerAPI.ExploreMission(missionID, amount, delegate (JSONObject json) {
			ServiceMissionDefinition mission = GetMission(missionID);
			if (json.HasField("scouting_data")) {
				ServiceScoutingData scouting;
				json.FieldValue("scouting_data", out scouting);
				if (string.IsNullOrEmpty(scouting.LocationID) && mission != null)
					scouting.LocationID = mission.MissionPlacement;
				Messenger<ServiceScoutingData>.Broadcast(GameEvent.MAP_ATTEMPT_MISSION_SELECTION, scouting);
			}
			if (callback != null)
				callback(json);
		}));
	}

	/// <summary>
	/// Reports the end of a battle ("endBattle"); the reply updates the missions before callback
	/// runs. The player's first won battle sets "FirstWin", so the hideout plays the invasion
	/// cutscene; the key stays (at 0) once it has played, so later wins leave it.
	/// </summary>
	public void CompletedBattle(ServiceCombatData combatData, CombatTrackingData trackingData, APICallback callback) {
		if (trackingData.IsWinner && !UnityEngine.PlayerPrefs.HasKey("FirstWin"))
			UnityEngine.PlayerPrefs.SetInt("FirstWin", 1);
		StartCoroutine(ServerAPI.EndBattle(trackingData, callback));
	}
}
