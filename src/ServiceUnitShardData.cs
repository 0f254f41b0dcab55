/*
 * Holds a shard count for one unit, filled from a JSON object or by Json.NET, plus a title and
 * description for tooltips.
 */
using Newtonsoft.Json;
using DorvaDex.Data;

public class ServiceUnitShardData : ServiceData, ITooltipInfoSource
{
	[JsonProperty("id")]
	public int UnitID;
	[JsonProperty("quantity")]
	public long Quantity;

	public ServiceUnitShardData()
		: base()
	{

	}

	public ServiceUnitShardData(int id, int num)
	{
		UnitID = id;
		Quantity = num;
	}
	public ServiceUnitShardData(JSONObject json) : base()
	{
		// Prefers unit_id (or item_id) and number, falling back to id and quantity.
		if (json.HasField("unit_id"))
			json.FieldValue("unit_id", out UnitID);
		else if (json.HasField("item_id"))
			json.FieldValue("item_id", out UnitID);
		else
			json.FieldValue("id", out UnitID);
		// number takes priority over quantity, and a missing value defaults to zero.
		if (json.HasField("number"))
			json.FieldValue("number", ref Quantity, 0L);
		else
			json.FieldValue("quantity", ref Quantity, 0L);
	}
	/// <summary>
	/// These write-only properties let Json.NET fill UnitID and Quantity from item_id and number,
	/// as well as from id and quantity.
	/// </summary>
	[JsonProperty("item_id")]
	private int Id { set { UnitID = value; } }
	[JsonProperty("number")]
	private long Number { set { Quantity = value; } }
	public string Title;
	public string Desc;

	public string GetTitle()
	{
		return Title;
	}

	public string GetDesc()
	{
		return Desc;
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceUnitShardData(json);
	}
}
