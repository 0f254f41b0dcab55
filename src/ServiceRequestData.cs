/*
 * Reads a request's message, user ID, password and product ID from JSON, taking the product from
 * "pack_id" when that field is present and from "item_id" otherwise.
 */
using DorvaDex.Data;

public class ServiceRequestData : ServiceData
{
	public string Message {get; private set;}
	public string UserID {get; private set;}
	public string Password {get; private set;}
	public int ProductID {get; private set;}

	public ServiceRequestData() 
	{
	}

	public ServiceRequestData(JSONObject json) 
	{
		Map(json);
	}

	/// <summary>
	/// A null JSON object leaves every property unchanged. Missing strings become empty and a
	/// missing product ID becomes 0.
	/// </summary>
	public void Map(JSONObject json) {
        if (json == null)
            return;

		Message = JSONUtils.ToJSONString(json, "message", string.Empty);
		UserID = JSONUtils.ToJSONString(json, "user_id", string.Empty);
		Password = JSONUtils.ToJSONString(json, "password", string.Empty);
		ProductID = JSONUtils.ToJSONInt(json, "item_id", 0);

        // Present "pack_id" overrides the "item_id" value read just above.
        if ( json.HasField("pack_id") )
            ProductID = JSONUtils.ToJSONInt(json, "pack_id", 0);
	}

	public override IServiceData Create (JSONObject json)
	{
		return new ServiceRequestData(json);
	}
}
