/*
 * Popup listing a chest's possible item rewards beside a Safe view. The chest overload indexes
 * mission difficulty by chest.Difficulty as is, while the mission overload subtracts one from a
 * 1-based difficulty and hides the safe's progress.
 */
using UnityEngine;

public class SafePossibleRewardsPopup : MonoBehaviour 
{
    public static string ResourcePath
    {
        get 
        {
            return "Safe Possible Rewards Popup";
        }
    }

    [SerializeField] private DataList itemList;
    [SerializeField] private Safe safe;

    private ServiceUserChestData chestData;

    public void Populate(ServiceUserChestData chest)
    {
        this.safe.Populate(chest);

        var mission = Managers.Missions.GetMission(chest.MissionID);

        this.itemList.Populate(mission.Difficulty[chest.Difficulty].ChestItemRewards);
    }

    public void Populate(ServiceMissionDefinition mission, int difficulty)
    {
        this.itemList.Populate(mission.Difficulty[difficulty-1].ChestItemRewards);
        this.safe.SetProgressGroupActive(false);
    }
}
