/*
 * A map point of interest read from JSON, whose POIType is outpost.
 */
using DorvaDex.Data;

public class ServiceOutpostData : ServiceMapPOIData
{
	public ServiceOutpostData(JSONObject json)
		: base(json)
	{ }

	public override int POIType { get { return POI_TYPE_OUTPOST; } }
}
