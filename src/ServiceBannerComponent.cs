/*
 * Holds one banner piece: a slot index plus either an image asset or an item ID, which
 * Banner.CreateBanner turns into an instance in that slot. The JSON constructor defaults slot and
 * item_id to 0, and Create builds an instance from JSON.
 */
using DorvaDex.Data;

public class ServiceBannerComponent : ServiceData
{
    public int Slot;
    public ServiceAssetPrefabData ImageAsset;
    public int Item_ID;

    public ServiceBannerComponent() { }
    public ServiceBannerComponent(JSONObject json)
    {
        json.FieldValue("slot", out Slot, 0);
        json.FieldValue<ServiceAssetPrefabData>("image_asset", out ImageAsset);
        json.FieldValue("item_id", out Item_ID, 0);
    }

    public ServiceBannerComponent(int slot, ServiceAssetPrefabData assetPrefab, int itemID)
    {
        this.Slot = slot;
        this.ImageAsset = assetPrefab;
        this.Item_ID = itemID;
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceBannerComponent(json);
    }
}
