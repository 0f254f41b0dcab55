/*
 * Guide category record whose id and name map to the JSON keys "id" and "name".
 */
using DorvaDex;
using DorvaDex.Data;
using Newtonsoft.Json;

public class ServiceGuideCategoryData : ServiceData
{
	[ JsonProperty( "id" ) ] public readonly string id ;
	[ JsonProperty( "name" ) ] public readonly string name ;

	public override IServiceData Create(JSONObject json)
	{
		// Create does not read json; it returns an empty instance.
		return new ServiceGuideCategoryData();
	}
}
