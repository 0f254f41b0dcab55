/*
 * A raid boss point of interest, built empty or from the base JSON fields, reporting the raid boss
 * POIType.
 */
using DorvaDex.Data;

public class ServiceRaidBossData : ServiceMapPOIData
{
	public int EventHealth;
	public int EventDuration;

	public ServiceRaidBossData()
	{ }

	public ServiceRaidBossData(JSONObject json)
		: base(json)
	{ }

	public override int POIType { get { return POI_TYPE_RAID_BOSS; } }
}
