/*
 * An arena tier definition parsed from service JSON: id, name, minimum rating and chest reward
 * set, with numbers defaulting to 0 and the name to empty.
 */
using DorvaDex.Data;

public class ServiceArenaTierData : ServiceData
{
	public readonly int ID;
	public readonly string Name;
	public readonly int MinRating;
	public readonly ServiceRewardSetData ChestRewards;

	public ServiceArenaTierData()
	{
	}

	public ServiceArenaTierData(JSONObject json)
	{
		json.FieldValue("id", out ID, 0);
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValue("min_rating", out MinRating, 0);
		json.FieldValue("chest", out ChestRewards);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceArenaTierData(json);
	}
}
