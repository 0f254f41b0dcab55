/*
 * A map point of interest for a player or enemy hideout. The bool constructor picks the HUD icon
 * from isPlayer and uses the hideout base model, and POIType reports the hideout type.
 */
using DorvaDex.Data;

public class ServiceHideoutPOIData : ServiceMapPOIData
{
	public bool isPlayer;

	public ServiceHideoutPOIData(JSONObject json) : base(json) {	}

	public ServiceHideoutPOIData(bool isPlayer)
	{
		this.isPlayer = isPlayer;
		if (isPlayer)
		{
			HUDIcon = new ServiceAssetPrefabData("MapNodes/UI/map_icon_playerBase");
		}
		else
			HUDIcon = new ServiceAssetPrefabData("MapNodes/UI/map_icon_enemyBase");

        this.ModelPrefab = new ServiceAssetPrefabData("MapNodes/HideoutBase");
	}

	public override int POIType { get { return POI_TYPE_HIDEOUT; } }
}
