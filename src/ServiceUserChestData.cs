/*
 * Holds the state of one chest slot, parsed from a service JSON object: its kind (mission or
 * arena), slot, mission or tier ID, difficulty, rarity and start and end times. Create lets the
 * generic service layer build instances from JSON. Status and time left compare EndTime with
 * GameTime.seconds, and Title and the reward list look up mission or arena data through Managers.
 */
using System.Collections.Generic;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;
using UnityEngine.UI;

//
// Description: Chest Class.
//

public class ServiceUserChestData : ServiceData, ITooltipItemListSource
{
	public readonly bool IsEmpty = false;
	public readonly int ChestType = 0;
	public readonly int Slot = 0;
	public int MissionID = 0;
	public readonly int Difficulty = 0;
	public readonly int Rarity = 0;
	public readonly long EndTime = -1;
	public long StartTime = -1;
	

	public const int CHEST_TYPE_MISSION = 1;  // Mission
    public const int CHEST_TYPE_ARENA = 2;  // Arena

    public string Title
    {
        get
        {
            switch (ChestType)
            {
                case CHEST_TYPE_ARENA:
                    // For arena chests, MissionID is passed to GetArenaTierData as the tier to
                    // look up.
                    return Localization.Lookup(Managers.Arena.GetArenaTierData(MissionID).Name);
                case CHEST_TYPE_MISSION:
                    return Localization.Lookup(Managers.Missions.GetMission(MissionID).Name);
                default:
                    return "<unknown>";
            }
        }
    }
	
	public ServiceUserChestData() {}
	
	// PARSE THE JSON STRING INTO DATA
	public ServiceUserChestData(JSONObject json)
	{
		// A nonzero "empty" field skips the data block, so EndTime stays -1 and GetStatus reports
		// Dud. chest_type and slot are still read.
		if (json.HasField("empty"))
		{
			int e = 0;
			json.FieldValue("empty", out e);
			IsEmpty = e != 0;
		}
		if (!IsEmpty)
		{
			json.Path("data").FieldValue("id", out MissionID);
			json.Path("data").FieldValue("difficulty", out Difficulty);
			json.Path("data").FieldValue("rarity", out Rarity);
			json.FieldValue("end_time", ref EndTime);
			json.FieldValue("start_time", ref StartTime);
		}
        json.FieldValue("chest_type", out ChestType);
        json.FieldValue("slot", out Slot);
	}

	public long TimeToCompletion()
	{
		return EndTime - GameTime.seconds;
	}
	
	public ChestStatus GetStatus()
	{
        // A non-positive EndTime (-1 by default) means Dud before any time check. Example: EndTime
        // 1000 and GameTime.seconds 1200 give -200, so the chest is Complete.
        if (EndTime <= 0)
            return ChestStatus.Dud;

		if (TimeToCompletion() <= 0)
            return ChestStatus.Complete;

        return ChestStatus.Countdown;
	}
	
	public enum ChestStatus
	{
		Countdown,
		Complete,
		Dud
	}

	public List<ServiceUserItemData> GetItemList()
	{
		// Arena chests, and any chest without a positive mission ID, list the rewards of the
		// player's current arena tier, not a tier taken from the chest.
		if (ChestType != CHEST_TYPE_ARENA && MissionID > 0)
			return Managers.Missions.GetMission(MissionID).Difficulty[Difficulty].ChestItemRewards;
		else
			return Managers.Arena.ArenaTiers[Managers.Arena.Tier].ChestRewards.Items;
	}
	
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceUserChestData(json);
	}

    public void SetSprite(Image icon)
    {
        // The sprite loads asynchronously, and the callback sets it on the icon later. Every chest
        // uses the same asset.
        AssetUtils.Load<UnityEngine.Sprite>(new ServiceAssetPrefabData("nav_rewards", 100), (sprite) => { icon.sprite = sprite; });
    }
}
