/*
 * Holds one equipped item on a user vehicle, namely which equipment it is and its current, start
 * and end charge, parsed from JSON or built from an ID and charge.
 */
using DorvaDex.Data;
using DorvaDex.Utility;

public class ServiceUserVehicleEquipmentData : ServiceData
{
    public readonly int EquipmentID;

    public readonly long CurrentCharge;

    public readonly int StartCharge;
    public readonly int EndCharge;

    public ServiceUserVehicleEquipmentData() : base() { }
    public ServiceUserVehicleEquipmentData(JSONObject json) : base()
    {
        json.FieldValue("vehicle_equipment_id", out EquipmentID);
        json.FieldValue("charge", ref CurrentCharge);
        json.FieldValue("start", out StartCharge);
        json.FieldValue("end", out EndCharge);
    }

    /// <summary>
    /// Builds an entry without JSON; StartCharge and EndCharge are left at 0.
    /// </summary>
    public ServiceUserVehicleEquipmentData(int id, long charge)
    {
        EquipmentID = id;
        CurrentCharge = charge;
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceUserVehicleEquipmentData(json);
    }
}
