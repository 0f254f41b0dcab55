/*
 * Holds the outcome of one vehicle battle: its ID, the player and enemy vehicle records, whether
 * it was won, the list of battle log entries, and the attacker and defender results. The JSON
 * constructor reads the vehicles, flag and entries from top-level keys, and takes the two results
 * from a nested battle_summary object.
 */
using System.Collections.Generic;
using DorvaDex.Data;
using DorvaDex.Utility;

public class ServiceVehicleCombatData : ServiceData
{
    public readonly string BattleID;

    public readonly ServiceUserVehicleData PlayerData;
    public readonly ServiceUserVehicleData EnemyData;

    public readonly bool IsWin;

    public readonly List<ServiceVehicleBattleData> BattleData;

    public readonly ServiceUserVehicleData AttackerResults;
    public readonly ServiceUserVehicleData DefenderResults;

    public readonly ServiceRewardSetData RewardData;

    public ServiceVehicleCombatData() : base() { }

    public ServiceVehicleCombatData(string battleID, ServiceUserVehicleData player, ServiceUserVehicleData enemy, bool winner, List<ServiceVehicleBattleData> battledata, ServiceUserVehicleData attacker, ServiceUserVehicleData defender, List<ServiceUserItemData> cargo) : base()
    {
        BattleID = battleID;
        PlayerData = player;
        EnemyData = enemy;
        IsWin = winner;
        BattleData = battledata;

        AttackerResults = attacker;
        DefenderResults = defender;
    }

    public ServiceVehicleCombatData(JSONObject json) : base()
    {
        json.FieldValue("battle_uuid", out BattleID, string.Empty);
        json.FieldValue("player_vehicle", out PlayerData);
        json.FieldValue("enemy_vehicle", out EnemyData);
        json.FieldValue("is_win", ref IsWin);
        json.FieldValue("battle_data", ref BattleData);

        // When no battle_summary object is found that converts to true, AttackerResults and
        // DefenderResults are never assigned and stay null, so readers must check them before use.
        JSONObject rewards = null;
        json.TryGetField("battle_summary", out rewards);
        if (rewards)
        {
            rewards.FieldValue("attacker", out AttackerResults);
            rewards.FieldValue("defender", out DefenderResults);
        }
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceVehicleCombatData(json);
    }
}
