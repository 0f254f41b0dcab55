using DorvaDex.Data;

/// <summary>
/// Holds one server warning as a code and a message, each defaulting to an empty string when
/// missing.
/// </summary>
public class ServiceWarningData : ServiceData
{
	public string Code {get; set;}
	public string Message {get; set;}

	public ServiceWarningData() 
	{
	}

	public ServiceWarningData(JSONObject json) 
	{
		Map(json);
	}

	public void Map(JSONObject json) {
		Code = JSONUtils.ToJSONString(json, "code", string.Empty);
		Message = JSONUtils.ToJSONString(json, "message", string.Empty);
	}

	public override IServiceData Create (JSONObject json)
	{
		return new ServiceWarningData(json);
	}
}
