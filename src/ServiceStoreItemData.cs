/*
 * Parses one store offer: its text, the categories it appears under, sort priority, images,
 * contents, price, availability and HUD highlight flag. It also serves as an IAPPurchaseItem, so
 * StoreManager can hand in-app offers straight to the purchase manager, exposing the item ID, the
 * product ID and a settable price string.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Data;

public class ServiceStoreItemData : ServiceData, IAPPurchaseItem
{
    public readonly int ID;
    public readonly string Name;
    public readonly string Description;
    public readonly List<int> CategoryIDs;
    public readonly int Priority;
    public readonly ServiceAssetPrefabData Image;
    public readonly List<ServiceBannerComponent> BannerComponents;
    public readonly ServiceStoreDynamicImageAsset DynamicImage;
    public readonly ServiceRewardSetData RewardData;
    public readonly ServiceStoreItemCostData Cost;
    public readonly long EndTime;
    public readonly int NumAvailable;
    public readonly bool HudHighlight;
    public readonly int DisplayContents;

    /// <summary>
    /// Read from the offer's own product_id, not from Cost.ProductID; StoreManager.Purchase passes
    /// this one.
    /// </summary>
    public readonly string ProductID;

    public ServiceStoreItemData() { }
    public ServiceStoreItemData(JSONObject json)
    {
        json.FieldValue("id", out ID);
        json.FieldValue("name", out Name);
        json.FieldValue("desc", out Description);
        json.FieldValue("category", ref CategoryIDs);
        json.FieldValue("priority", out Priority);
        json.FieldValue("image_asset", out Image);

        // DynamicImage stays null when the field is missing.
        if (json.HasField("dynamic_image_asset")) {
        	json.FieldValue("dynamic_image_asset", out DynamicImage);
		}
		
		json.FieldValue("cost", out Cost);
        json.FieldValue("contents", out RewardData);
        // end_time defaults to 0 and hud_highlight to false when absent.
        json.FieldValue("end_time", ref EndTime, 0L);
        json.FieldValue("num_remaining", out NumAvailable);
        json.FieldValue("hud_highlight", ref HudHighlight, false);
        json.FieldValue("display_contents", out DisplayContents);

        json.FieldValue("product_id", out ProductID);
    }

    // IAPPurchaseItem

    int IAPPurchaseItem.StoreItemID {
        get { return ID; }
    }
    string IAPPurchaseItem.IAPProductID {
        get { return ProductID; }
    }
    /// <summary>
    /// Auto-property reachable only through the interface; nothing in this class sets it.
    /// </summary>
    string IAPPurchaseItem.IAPPurchasePrice { get; set; }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceStoreItemData(json);
    }
}
