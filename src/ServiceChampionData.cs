/*
 * Holds a champion's name and eight appearance indices, mapped to JSON keys for Newtonsoft.Json.
 * Its copy constructor is used to snapshot an appearance.
 */
using DorvaDex.Data;

public class ServiceChampionData : ServiceData
{
   
    [Newtonsoft.Json.JsonPropertyAttribute("name")]
    public string Name;

    /// <summary>
    /// Each index selects an entry of the matching ChampionManager table, starting at 0.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("head_asset")]
    public int HeadAsset;

    [Newtonsoft.Json.JsonPropertyAttribute("hair_asset")]
    public int HairAsset;

    [Newtonsoft.Json.JsonPropertyAttribute("body_asset")]
    public int BodyAsset;

    [Newtonsoft.Json.JsonPropertyAttribute("weapon_asset")]
    public int WeaponAsset;

    [Newtonsoft.Json.JsonPropertyAttribute("eye_color")]
    public int EyeColor;

    [Newtonsoft.Json.JsonPropertyAttribute("hair_color")]
    public int HairColor;

    /// <summary>
    /// SkinColor is read from and written to the body_color key.
    /// </summary>
    [Newtonsoft.Json.JsonPropertyAttribute("body_color")]
    public int SkinColor;

    [Newtonsoft.Json.JsonPropertyAttribute("weapon_color")]
    public int WeaponColor;

    public ServiceChampionData()
    {

    }

    public ServiceChampionData(JSONObject json) : base(json)
    {
    }

    public ServiceChampionData(ServiceChampionData original)
    {
        // A null source leaves Name null and every index at 0.
        if (original == null)
        {
            return;
        }

        Name = original.Name;
        HeadAsset = original.HeadAsset;
        HairAsset = original.HairAsset;
        BodyAsset = original.BodyAsset;
        WeaponAsset = original.WeaponAsset;
        EyeColor = original.EyeColor;
        HairColor = original.HairColor;
        SkinColor = original.SkinColor;
        WeaponColor = original.WeaponColor;
    }
    /// <summary>
    /// Factory override that builds an instance from JSON through the JSONObject constructor.
    /// </summary>
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceChampionData(json);
    }
}
