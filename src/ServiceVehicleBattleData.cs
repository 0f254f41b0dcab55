/*
 * Holds one entry of a vehicle battle log: which user acted, at what time, with which equipment,
 * the damage dealt and the charge the target lost, taken from explicit values or from JSON.
 */
using DorvaDex.Data;
using DorvaDex.Utility;

public class ServiceVehicleBattleData : ServiceData
{
    public readonly int UserID;
    public readonly float Time;

    public readonly int EquipmentID;
    public readonly int Damage;

    public readonly float ChargeLost;

    public ServiceVehicleBattleData() : base() { }

    public ServiceVehicleBattleData(int id, float time, int equipID, int damage, float chargelost) : base()
    {
        UserID = id;
        Time = time;

        EquipmentID = equipID;
        Damage = damage;

        ChargeLost = chargelost;
    }

    public ServiceVehicleBattleData(JSONObject json) : base()
    {
        json.FieldValue("time", out Time);
        json.FieldValue("user_id", out UserID);
        json.FieldValue("equipment_id", out EquipmentID);
        json.FieldValue("damage", out Damage);
        // The target_charges_lost key fills ChargeLost, so the JSON name and the field name
        // differ.
        json.FieldValue("target_charges_lost", out ChargeLost);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceVehicleBattleData(json);
    }
}
