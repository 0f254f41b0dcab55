/*
 * Describes one vehicle level, with its number, charge cap, cargo capacity and the cost to reach
 * it, which ShipLevelElement shows for a ship's current and next level.
 */
using DorvaDex.Data;
using DorvaDex.Utility;

public class ServiceVehicleLevelDefinition : ServiceData
{
    public readonly int Level;

    public readonly long ChargeCap;

    public readonly long CargoCapacity;

    public readonly ServiceCostRequirementSetData Cost;

    public ServiceVehicleLevelDefinition() : base() { }
    public ServiceVehicleLevelDefinition(JSONObject json) : base()
    {
        // The level number comes from the id key, not from a level key.
        json.FieldValue("id", out Level);
        json.FieldValue("charge_cap", ref ChargeCap);
        json.FieldValue("cargo_cap", ref CargoCapacity);

        Cost = new ServiceCostRequirementSetData(json, ServiceTaskData.TaskType.VehicleConstruction);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceVehicleLevelDefinition(json);
    }
}
