/*
 * One leaderboard as read from service JSON: its name and description, which also feed its
 * tooltip, the current player's rank and value, and the ranked entries.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class ServiceLeaderboardData : ServiceData, ITooltipInfoSource
{
    public readonly string Name;
    public readonly string Description;
    /// <summary>
    /// Kept as a string; display code converts it to a number.
    /// </summary>
    public readonly string MyValue;
    public readonly int MyRank;

    /// <summary>
    /// The readonly modifier fixes only the reference; LeaderboardPopup still appends the player's
    /// row to this list.
    /// </summary>
    public readonly List<ServiceLeaderboardUserData> Leaderboard;

    public ServiceLeaderboardData()
    {
    }

    public ServiceLeaderboardData(JSONObject json)
    {
        json.FieldValue("name", out Name);
        json.FieldValue("desc", out Description);
        json.FieldValue("rank", out MyRank);
        json.FieldValue("value", out MyValue);
        json.FieldValue("leaderboard", ref Leaderboard);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceLeaderboardData(json);
    }

    public string GetDesc()
    {
        return Description;
    }

    public string GetTitle()
    {
        return Name;
    }
}
