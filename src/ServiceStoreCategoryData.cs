/*
 * Parses one store tab (id, name, icon asset) from JSON; the static IDs give the tab numbers used
 * elsewhere.
 */
using DorvaDex.Data;

public class ServiceStoreCategoryData : ServiceData
{
    /// <summary>
    /// StorePopup opens ID 1 first and scrolls only on ID 7.
    /// </summary>
    public static int FEATURED_TAB = 1;
    public static int HEROES_TAB = 3;
    public static int GEM_TAB = 5;
    public static int RESOURCES_TAB = 7;

    public int ID;
    public string Name;
    public ServiceAssetPrefabData ImageAsset;

    public ServiceStoreCategoryData() { }
    public ServiceStoreCategoryData(JSONObject json)
    {
        json.FieldValue("id", out ID);
        json.FieldValue("name", out Name);
        json.FieldValue("image_asset", out ImageAsset);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceStoreCategoryData(json);
    }
}
