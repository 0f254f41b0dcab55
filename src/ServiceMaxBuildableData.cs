using DorvaDex.Data;

/// <summary>
/// Class to wrap information defining max buildable buildings Key/Value pair.
/// </summary>
public class ServiceMaxBuildableData : ServiceData
{
	/// <summary>
	/// Building ID paired with the most of that building that may be built; both default to 0 when
	/// missing.
	/// </summary>
	public readonly int ID;
	public readonly int Amount;

	/// <summary>
	/// Initializes a new instance
	/// Parameter-less constructor is required for the factory
	/// </summary>
	public ServiceMaxBuildableData()
	{
	}

	/// <summary>
	/// Initializes a new instance
	/// </summary>
	/// <param name="json">JSON.</param>
	public ServiceMaxBuildableData(JSONObject json)
	{
		json.FieldValue("id", out ID, 0);
		json.FieldValue("amount", out Amount, 0);
	}

	#region IServiceData

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceMaxBuildableData(json);
	}

	#endregion
}
