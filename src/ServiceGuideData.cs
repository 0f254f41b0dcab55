/*
 * Guide record filled by JSON property names, including the ID of its category and an optional
 * reference to an icon asset.
 */
using DorvaDex;
using DorvaDex.Data;
using Newtonsoft.Json;

public class ServiceGuideData : ServiceData
{
	[ JsonProperty( "id" ) ] public readonly string id ;
	[ JsonProperty( "name" ) ] public readonly string name ;
	[ JsonProperty( "description" ) ] public readonly string description ;
	[ JsonProperty( "category" ) ] public readonly string category ;
	[ JsonProperty( "icon_asset" ) ] public readonly ServiceAssetPrefabData iconAsset ;

	public override IServiceData Create(JSONObject json)
	{
		// Create ignores json and returns a blank instance.
		return new ServiceGuideData();
	}
}
