/*
 * Base data for a map point of interest, read from JSON fields with default outpost model and icon
 * paths. Subclasses override POIType with one of the constants. Equality and hashing use only
 * POIID and LocationID.
 */
using System.Collections.Generic;

using DorvaDex.Data;

public class ServiceMapPOIData : ServiceData
{
	public const int POI_TYPE_HIDEOUT = 2;
	public const int POI_TYPE_OUTPOST = 3;
	public const int POI_TYPE_PUBLIC_EVENT = 4;
	public const int POI_TYPE_RAID_BOSS = 5;
	public const int POI_TYPE_MISSION = 1;
	public int POIID;
	public string LocationID;
	public string Name;
	public string Desc;
	public int Rarity;
	public long TravelDuration;
	public List<ServiceUserItemData> Resources;

	public ServiceAssetPrefabData ModelPrefab;
	public ServiceAssetPrefabData HUDIcon;

	public ServiceMapPOIData()
	{ }

	public ServiceMapPOIData(JSONObject json)
		: base()
	{
		json.FieldValue("id", out POIID);
		json.FieldValue("name", out Name);
		json.FieldValue("objective", out Desc);
		json.FieldValue("rarity", out Rarity);
		json.FieldValue("travel_duration", ref TravelDuration);

		ModelPrefab = new ServiceAssetPrefabData("MapNodes/Outpost");
		HUDIcon = new ServiceAssetPrefabData("MapNodes/UI/map_icon_outpost");
	}

	public virtual int POIType { get { return 0; } }

	public override IServiceData Create(JSONObject json)
	{
		// Builds a ServiceOutpostData for any JSON, unless a subclass overrides Create.
		return new ServiceOutpostData(json);
	}

	public override bool Equals(object obj) 
	{
		var otherData = obj as ServiceMapPOIData;
		if (otherData == null)
			return false;
		
		return 	POIID 			== otherData.POIID			&&
			LocationID		== otherData.LocationID		;
	}
	
	public override int GetHashCode() 
	{
		// Overflow wraps because of unchecked. For example, POIID 2 with a null LocationID hashes
		// to 62.
		return unchecked(POIID * 31 + (LocationID != null ? LocationID.GetHashCode() : 0));
	}
}
