/*
 * Reads a build time as a long from the whole JSON value, and builds new instances through Create.
 */
using DorvaDex.Data;

public class ServiceCostTimeData : ServiceData
{
	public long BuildTime;

    public ServiceCostTimeData()
    {
    }
    private ServiceCostTimeData(JSONObject json)
	{
		BuildTime = json.OwnToJSONLong();
    }
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceCostTimeData(json);
	}
}
