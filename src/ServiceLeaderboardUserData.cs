/*
 * One leaderboard row holding a user ID, a display name, a score kept as a string and a rank,
 * built from JSON or from explicit values.
 */
using DorvaDex.Data;

public class ServiceLeaderboardUserData : ServiceData
{
    public readonly string UserID;
    public readonly string Name;
    public readonly string Value;
    public readonly int Rank;

    public ServiceLeaderboardUserData()
    {
    }

    public ServiceLeaderboardUserData(JSONObject json)
    {
        json.FieldValue("user_id", out UserID);
        json.FieldValue("name", out Name);
        json.FieldValue("rank", out Rank);
        json.FieldValue("value", out Value);
    }

    /// <summary>
    /// LeaderboardPopup uses this to insert the current player's row when it falls outside the
    /// returned entries.
    /// </summary>
    public ServiceLeaderboardUserData(string userID, string name, string value, int rank)
    {
        UserID = userID;
        Name = name;
        Value = value;
        Rank = rank;
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceLeaderboardUserData(json);
    }
}
