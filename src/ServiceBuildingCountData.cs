/*
 * Holds a building ID and a quantity read from the JSON fields "id" and "amount", and builds new
 * instances from JSON through Create.
 */
using DorvaDex.Data;

public class ServiceBuildingCountData : ServiceData
{
	public int LastQuantity;
	public readonly int Quantity;
	public readonly int BuildingID;

	public ServiceBuildingCountData()
	{
	}
	public ServiceBuildingCountData(JSONObject json)
	{
		json.FieldValue("id", out BuildingID);
		json.FieldValue("amount", out Quantity);
	}
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceBuildingCountData(json);
	}
}
