/// <summary>
/// Wraps a mission definition as a map point of interest. It copies the mission's name and
/// description and sets fixed values: POIID -100, rarity 1, travel duration 1 and the mission icon.
/// </summary>
public class ServiceMissionPOIData : ServiceMapPOIData
{
    public ServiceMissionDefinition MissionData;

    public ServiceMissionPOIData()
    { }

    public ServiceMissionPOIData(ServiceMissionDefinition missionData)
    {
        POIID = -100;
        Name = missionData.Name;
        Desc = missionData.Desc;
        Rarity = 1;
        TravelDuration = 1;
        MissionData = missionData;
        HUDIcon = new ServiceAssetPrefabData("MapNodes/UI/map_icon_mission");
		ModelPrefab = new ServiceAssetPrefabData("MapNodes/Outpost");
    }

    public override int POIType { get { return POI_TYPE_MISSION; } }
}
