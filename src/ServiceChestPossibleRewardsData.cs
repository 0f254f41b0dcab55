/*
 * Parses a chest's possible rewards for one difficulty from JSON, and a missing "difficulty" gives
 * 0. Create returns a fresh parsed instance regardless of the receiver's own state.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class ServiceChestPossibleRewardsData : ServiceData {
    public readonly int Difficulty;
    public readonly List<ServiceUserItemData> Rewards;

    public ServiceChestPossibleRewardsData() { }

    public ServiceChestPossibleRewardsData(JSONObject json) {
        json.FieldValue("difficulty", out Difficulty, 0);
        json.FieldValue("item", ref Rewards);
    }

    public override IServiceData Create(JSONObject json) {
        return new ServiceChestPossibleRewardsData(json);
    }
}
