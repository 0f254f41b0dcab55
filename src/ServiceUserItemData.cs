/*
 * An item ID and quantity pair that can be read by the service JSON parser or by Newtonsoft, and
 * that counts as a met cost when the player owns at least the quantity.
 */
using DorvaDex.Data;
using Newtonsoft.Json;

public class ServiceUserItemData : ServiceData, ICostRequirement
{
    [JsonProperty("id")]
    public int ItemID;
    [JsonProperty("quantity")]
    public long Quantity;

    public ServiceUserItemData()
    {
    }

    public ServiceUserItemData( int id, long num )
    {
        this.ItemID = id;
        this.Quantity = num;
    }

    public ServiceUserItemData(JSONObject json)
    {
        // Prefers "item_id" over "id" and "number" over "quantity" when both names are present.
        if( json.HasField("item_id") )
            json.FieldValue("item_id", out ItemID );
        else
            json.FieldValue("id", out ItemID);

        if( json.HasField("number") )
            json.FieldValue("number", ref Quantity);
        else
            json.FieldValue("quantity", ref Quantity);
    }

    /// <summary>
    /// These write-only private properties let Newtonsoft also fill ItemID and Quantity from
    /// "item_id" and "number".
    /// </summary>
    [JsonProperty("item_id")]
    private int Id { set { ItemID = value; } }

    [JsonProperty("number")]
    private long Number { set { Quantity = value; } }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceUserItemData(json);
    }

    public bool IsRequirementMet()
    {
        // Needing 5 and owning 5 passes; owning 4 fails.
        return Managers.Inventory.GetNumUserItem(ItemID) >= Quantity;
    }
}
