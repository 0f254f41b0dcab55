/*
 * Holds one player-owned vehicle read from a service JSON object: its identity, hull type, level,
 * travel times, map coordinates, battle-result flags, name, equipment and cargo. Every field is
 * readonly, so only the JSON constructor sets them, and Create returns a freshly parsed instance
 * rather than filling the one it is called on. HasCargo and HasNewBattleResults combine several
 * fields into yes-or-no checks.
 */
using DorvaDex.Data;
using DorvaDex.Utility;
using System;
using System.Collections.Generic;

public class ServiceUserVehicleData : ServiceData
{
    public readonly int UserID;
    public readonly int ID;

    /// <summary>
    /// Read from the hull_id key; ShipDetailPopup passes it to the vehicle manager to find the
    /// ServiceVehicleDefinition whose prefab it shows.
    /// </summary>
    public readonly int TypeID;

    public readonly int Level;

    public readonly long LaunchTime;
    public readonly long ArrivalTime;
    public readonly long ReturnTime;
    public readonly float CurrentSpeed;

    public readonly string LastBattleID;
    public readonly int NewResults;

    public readonly int CurrentX;
    public readonly int CurrentY;

    public readonly int DestinationX;
    public readonly int DestinationY;

    public readonly string Name;

    public readonly List<ServiceUserVehicleEquipmentData> Loadout;
    public readonly List<ServiceUserItemData> Cargo;

    public ServiceUserVehicleData() : base() { }
    public ServiceUserVehicleData(JSONObject json) : base()
    {
        // The vehicle_index key fills ID, which the popup uses to re-fetch, upgrade and rename
        // this vehicle.
        json.FieldValue("vehicle_index", out ID);
        json.FieldValue("user_id", out UserID);
        json.FieldValue("hull_id", out TypeID);

        json.FieldValue("level", out Level);

        json.FieldValue("launch_time", ref LaunchTime);
        json.FieldValue("arrival_time", ref ArrivalTime);
        json.FieldValue("current_speed", out CurrentSpeed);
        json.FieldValue("return_time", ref ReturnTime);

        json.FieldValue("last_battle_uuid", out LastBattleID, string.Empty);
        json.FieldValue("new_results", out NewResults);

        json.FieldValue("current_x", out CurrentX);
        json.FieldValue("current_y", out CurrentY);
        json.FieldValue("destination_x", out DestinationX);
        json.FieldValue("destination_y", out DestinationY);

        json.FieldValue("name", out Name, "<DEFAULT>");

        json.FieldValue("equipment", ref Loadout);
        json.FieldValue("cargo", ref Cargo);
    }

    public bool HasCargo
    {
        get
        {
            // True only when the list exists, has at least one entry and holds no null entry, so a
            // cargo of [item, null] reports false.
            return !Cargo.IsNullOrEmpty<ServiceUserItemData>() && Cargo.TrueForAll(c => (c != null));
        }
    }

    public bool HasNewBattleResults
    {
        get
        {
            // NewResults must be exactly 1, so 0 or 2 give false, and the battle ID must be
            // non-empty; a null ID is folded to empty first so Equals is never called on null.
            return (NewResults == 1 && !(LastBattleID ?? string.Empty).Equals(string.Empty));
        }
    }

    public string GetStatusString()
    {
        return "<Status>";
    }

    public string GetStatusAction()
    {
        return "<Action>";
    }

    public long GetStatusEndTime()
    {
        return 0L;
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceUserVehicleData(json);
    }
}
