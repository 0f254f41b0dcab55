/*
 * Reward entry that holds only a quantity.
 */
using DorvaDex;
using Newtonsoft.Json;
using DorvaDex.Data;

public class ServiceRandomUnitData : ServiceData
{	
	[ JsonProperty( "quantity" ) ] public readonly int Quantity;
	public ServiceRandomUnitData() {}
	public ServiceRandomUnitData(JSONObject json)
	{
		// Reads the "quantity" field and passes 0 as the fallback value.
		json.FieldValue( "quantity", out Quantity, 0 );
	}
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceRandomUnitData(json);
	}
}
