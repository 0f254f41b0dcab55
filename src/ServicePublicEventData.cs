/*
 * A public event point of interest built from the base JSON fields, reporting the public event
 * POIType.
 */
using DorvaDex.Data;

public class ServicePublicEventData : ServiceMapPOIData
{
	public int EventHealth;
	public int EventDuration;

	public ServicePublicEventData(JSONObject json)
		: base(json)
	{ }

	public override int POIType { get { return POI_TYPE_PUBLIC_EVENT; } }
}
