/*
 * Holds the static definition of an item as read from service JSON: name, description, recipe
 * link, duration, speed-up time, hero XP, icon, resource flag and reward category. It also serves
 * as a tooltip source through GetTitle and GetDesc. The IDs of the basic currencies and XP kinds
 * are fixed as constants.
 */
using DorvaDex.Data;

public class ServiceItemDefinition : ServiceData, ITooltipInfoSource
{
    public const int EnergyID = 1;
    public const int ScrapID = 2;
    public const int CashID = 3;
    public const int HardCurrencyID = 4;

    public const int HeroXPID = 5;
    public const int PlayerXPID = 6;

    public string Name;
    public string Desc;
    public int ItemID;
    public int RecipeID;

    public long Duration;
    public long SpeedUpTime;

    public readonly bool IsResource;
    public int HeroXP;
    public ServiceAssetPrefabData icon;

    public enum ItemRewardType
    {
        untagged,
        resource,
        adventure,
        rift,
        food,
        gems,
    }
    public readonly ItemRewardType RewardType;
    public ServiceComponentItemData componentData;

    public ServiceItemDefinition()
    {
    }

    public ServiceItemDefinition(JSONObject json)
    {
        // Accepts either "id" or "item_id" and prefers "id" when both are present.
        if (json.HasField("id"))
            json.FieldValue("id", out ItemID);
        else
            json.FieldValue("item_id", out ItemID);

        json.FieldValue("name", out Name);
        json.FieldValue("desc", out Desc);
        json.FieldValue("recipe", out RecipeID);
        json.FieldValue("duration", ref Duration);
        json.FieldValue("speed_up_amount", ref SpeedUpTime);
        json.FieldValue("hero_xp", out HeroXP);

        json.FieldValue("icon", out icon);

        // Readonly fields can only be assigned inside a constructor, which is why IsResource and
        // RewardType are filled here by ref.
        json.FieldValue("resource", ref IsResource);
        // The "reward_type" text is mapped onto ItemRewardType.
        json.FieldValueEnum("reward_type", ref RewardType);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceItemDefinition(json);
    }

    public string GetTitle()
    {
        return Name;
    }

    public string GetDesc()
    {
        return Desc;
    }

    /// <summary>
    /// Any positive HeroXP makes this an XP item; 0 or a negative value does not.
    /// </summary>
    public bool IsXPItem()
    {
        return HeroXP > 0;
    }
}
