/*
 * Parses a store offer's price, paid in an inventory item, through an in-app product or by waiting
 * (time); Type decides which other fields matter.
 */
using System;
using DorvaDex.Data;

public class ServiceStoreItemCostData : ServiceData
{
    public const string TYPE_ITEM = "item";
    public const string TYPE_IAP = "iap";
    public const string TYPE_TIME = "time";

    public string Type;
    public int ItemID;
    public long Quantity;
    public string ProductID;
    public long NextAvailableTime;

    public ServiceStoreItemCostData() { }
    public ServiceStoreItemCostData(JSONObject json)
    {
        json.FieldValue("type", out Type);
        json.FieldValue("item_id", out ItemID);
        // quantity and next_time default to 0 when absent.
        json.FieldValue("quantity", ref Quantity, 0L);
        json.FieldValue("product_id", out ProductID);
        json.FieldValue("next_time", ref NextAvailableTime, 0L);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceStoreItemCostData(json);
    }

    /// <summary>
    /// Builds a user item record from ItemID and Quantity.
    /// </summary>
    public ServiceUserItemData GetItem() {
        return new ServiceUserItemData(ItemID, Quantity);
    }

    /// <summary>
    /// A time cost, or any other type, prints as ???.
    /// </summary>
    public override string ToString() {
        switch(Type) {
            case TYPE_ITEM:
                return string.Format("Item {0} x{1}", ItemID, Quantity);
            case TYPE_IAP:
                return string.Format("IAP {0}", ProductID);
            default:
                return "???";
        }
    }
}
