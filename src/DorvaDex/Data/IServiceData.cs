namespace DorvaDex.Data
{
	/// <summary>
	/// Data built from a server JSON node; the JSON readers call Create on a blank instance.
	/// </summary>
	public interface IServiceData
	{
		IServiceData Create(JSONObject json);
	}
}
