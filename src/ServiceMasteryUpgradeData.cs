using DorvaDex.Data;

/// <summary>
/// What a hero's next mastery level costs: one item requirement.
/// </summary>
public class ServiceMasteryUpgradeData : ServiceData
{
	public ServiceUserItemData itemReq;

	public ServiceMasteryUpgradeData() { }

	public ServiceMasteryUpgradeData(JSONObject json)
	{
		json.FieldValue("item", out itemReq);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceMasteryUpgradeData(json);
	}
}
