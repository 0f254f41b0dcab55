/*
 * Drives the leaderboard screen. On enable it listens for LEADERBOARDS_UPDATED and asks for a
 * load. When the lists arrive it fills the board list and selects the first board. Selecting a
 * board marks only that element and rebuilds the name list for it, adding the player's own row
 * when their rank lies below the listed entries and tinting that row blue.
 */
using DorvaDex;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardPopup : MonoBehaviour
{
    [SerializeField]
    DataList LeaderboardList;

    [SerializeField]
    DataList NameList;

    public static string ResourcePath => "Leaderboard Popup";

    void OnEnable()
    {
        // Listening before the request means the update is caught even if LoadLeaderboards raises
        // it before returning.
        Messenger<List<ServiceLeaderboardData>>.AddListener("LEADERBOARDS_UPDATED", Populate);

        Managers.Leaderboards.LoadLeaderboards();
    }

	void OnDisable()
    {
        Messenger<List<ServiceLeaderboardData>>.RemoveListener("LEADERBOARDS_UPDATED", Populate);
    }

    private void Populate(List<ServiceLeaderboardData> leaderboards)
    {
        LeaderboardList.Populate(leaderboards);
        // The first board becomes the default selection, so at least one leaderboard must arrive.
        OnLeaderboardSelected(LeaderboardList.Elements[0] as LeaderboardElement);
    }

    public void OnLeaderboardSelected(LeaderboardElement element)
    {
        // First deselect all others.
        foreach (LeaderboardElement otherElement in LeaderboardList.Elements)
        {
            otherElement.OnSelected(false);
        }
        
        element.OnSelected(true);

        // Populate the second list.
        PopulateNames(element.LeaderboardData);
    }

    public void PopulateNames(ServiceLeaderboardData boardData)
    {
        // Ranks grow downward, so a MyRank above the last listed rank means the player is below
        // the shown entries; with last rank 10 and MyRank 57, a row ranked 57 is appended. The
        // list must hold at least one entry for this read.
        if (boardData.Leaderboard[boardData.Leaderboard.Count - 1].Rank < boardData.MyRank)
        {
            // If the player's ranking is not in the list, add it. 
            boardData.Leaderboard.Add(new ServiceLeaderboardUserData(AbstractManagers.UserID,
                                                                        Managers.User.UserData.Name,
                                                                        boardData.MyValue,
                                                                        boardData.MyRank));
        } 

        NameList.Populate(boardData.Leaderboard);

        foreach (LeaderboardNameElement element in NameList.Elements)
        {
            if (element.UserData.UserID.Equals(AbstractManagers.UserID))
            {
                element.SetToBlue();
                // Only the first row matching the player's ID is tinted.
                return;
            }
        }
    }
}
