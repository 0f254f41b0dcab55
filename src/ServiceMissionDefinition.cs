/*
 * Holds one mission's definition parsed from JSON and answers lock and reward questions about it.
 * The JSON constructor uses defaults for missing keys, and substitutes a fixed combat background
 * when "location" is absent. IsUnlocked and HighestMissionRequirement both read the MissionReqs ID
 * list; IsUnlocked also asks the mission manager whether each required mission is completed.
 * GetUnitReward reads the reward set of the first difficulty entry.
 */
using DorvaDex.Data;
using System.Collections.Generic;
using UnityEngine;

public class ServiceMissionDefinition : ServiceData {
    public readonly string Name;
    public readonly string Desc;
    public readonly string Dialogue;
    public readonly string BattleID;
    public readonly int MissionID;
    public readonly int WorldID;
    public readonly int TutorialID;
    public readonly List<int> MissionReqs;
    public readonly int PortalHealth;
    public readonly List<ServiceMissionCardData> Deck;
    public readonly int PortraitID;
    public readonly ServiceAssetPrefabData Location;
    public readonly string MissionPlacement;
    public readonly List<ServiceDifficultyData> Difficulty;
    public readonly bool IsCompleted;
    public readonly bool IsTeamUpLocked;
    public readonly int NumCompletions;
    public readonly MapManager.MapPointType BattleType;

    /// <summary>
    /// Builds an empty instance: lists are created empty and strings are empty, while WorldID,
    /// TutorialID, PortalHealth and BattleType keep their type defaults.
    /// </summary>
    public ServiceMissionDefinition() {
        Name = string.Empty;
        Desc = string.Empty;
        Dialogue = string.Empty;
        BattleID = string.Empty;
        MissionID = 0;
        MissionReqs = new List<int>();
        PortraitID = 0;
        Location = null;
        MissionPlacement = string.Empty;
        Deck = new List<ServiceMissionCardData>();
        Difficulty = new List<ServiceDifficultyData>();
        IsCompleted = false;
        IsTeamUpLocked = false;
        NumCompletions = 0;
    }

    public ServiceMissionDefinition(JSONObject json) {
        json.FieldValue("name", out Name, string.Empty);
        json.FieldValue("desc", out Desc, string.Empty);
        json.FieldValue("dialogue", out Dialogue, string.Empty);
        json.FieldValue("battle_id", out BattleID, string.Empty);
        json.FieldValue("id", out MissionID, 0);
        json.FieldValue("mission_req", ref MissionReqs);
        json.FieldValue("world_location", out WorldID, 0);
        json.FieldValue("tutorial_id", out TutorialID, 0);
        json.FieldValue("mission_placement", out MissionPlacement, string.Empty);
        json.FieldValue("difficulty", ref Difficulty);
        json.FieldValue("is_completed", ref IsCompleted, false);
        json.FieldValue("no_combo", ref IsTeamUpLocked, false); // Backend field name is not user-friendly
        json.FieldValue("num_completions", out NumCompletions, 0);

        json.FieldValue("portrait_id", out PortraitID, 0);
        json.FieldValueEnum("battle_type", ref BattleType, MapManager.MapPointType.Mission);

        // Cards sit under "deck" then "card"; without a "deck" object, Deck keeps its default of
        // null.
        JSONObject deckJson = json.GetField("deck");
        if (deckJson != null) {
            deckJson.FieldValue("card", ref Deck);
        }

        if (json.HasField("location")) {
            json.FieldValue("location", out Location);
        }
        else {
            Location = new ServiceAssetPrefabData("CombatBG/sewer_level", 0);
        }
    }

    /// <summary>
    /// Returns the largest required mission ID, or -1 when the list is null or empty; requirements
    /// [3, 7, 5] give 7.
    /// </summary>
    public int HighestMissionRequirement() {
        if (MissionReqs.IsNullOrEmpty()) {
            return -1;
        }

        int missionId = -1;
        for (int i = 0; i < MissionReqs.Count; i++) {
            if (MissionReqs[i] > missionId) {
                missionId = MissionReqs[i];
            }
        }

        return missionId;
    }

    public bool IsUnlocked() {
        if (MissionReqs == null) {
            // yes, if the requirements aren't necessary, we're open
            return true;
        }

        // let's check all the provided requirements, and see if we can be open yet
        for (int i = 0; i < MissionReqs.Count; ++i) {
            ServiceMissionDefinition mis = Managers.Missions.GetMission(MissionReqs[i]);
            // A requirement the mission manager cannot find counts as not completed and keeps this
            // mission locked. An empty list never enters the loop, so the mission is unlocked.
            if (mis == null || !mis.IsCompleted) {
                return false;
            }
        }

        return true;
    }

    public override IServiceData Create(JSONObject json) {
        return new ServiceMissionDefinition(json);
    }

    /// <summary>
    /// Needs at least one difficulty entry with reward data. Returns the unit ID of that entry's
    /// first unit reward, or 0 when it has no units.
    /// </summary>
    public int GetUnitReward() {
        var level = Difficulty[0];
        if (level.RewardData.Units != null && level.RewardData.Units.Count > 0) {
            return level.RewardData.Units[0].UnitID;
        }

        return 0;
    }
}
