/*
 * Parses one difficulty tier of a mission. Level, power and portal health default to 0, "rewards"
 * fills RewardData, and chest item rewards come from the "item" list nested under "chest". Create
 * returns a fresh instance parsed from the given JSON.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class ServiceDifficultyData : ServiceData {
    public readonly int DifficultyLevel;
    public readonly int Power;
    public readonly int PortalHealth;
    public readonly List<ServiceUserItemData> ChestItemRewards;
    public readonly ServiceRewardSetData RewardData;

    public ServiceDifficultyData() { }

    public ServiceDifficultyData(JSONObject json) {
        json.FieldValue("level", out DifficultyLevel, 0);
        json.FieldValue("power", out Power, 0);
        json.FieldValue("portal_health", out PortalHealth, 0);
        json.FieldValue("rewards", out RewardData);
        json.Path("chest").FieldValue("item", ref ChestItemRewards);
    }

    public override IServiceData Create(JSONObject json) {
        return new ServiceDifficultyData(json);
    }
}
