/*
 * Describes a prefab asset by name and bundle id. It can be filled from a JSONObject, where a
 * missing field defaults to an empty string or 0, or directly through a constructor. Newtonsoft
 * maps the same fields through their attributes.
 */
using DorvaDex.Data;
using Newtonsoft.Json;

public class ServiceAssetPrefabData : ServiceData
{
	[JsonProperty("asset")]
	public readonly string assetName;
	[JsonProperty("bundle_id")]
	public readonly int assetBundleID;

	public ServiceAssetPrefabData(JSONObject json)
	{
		this.assetName = JSONUtils.ToJSONString(json, "asset", string.Empty);
		this.assetBundleID = JSONUtils.ToJSONInt(json, "bundle_id", 0);
	}

	/// <summary>
	/// Leaves assetName null and assetBundleID 0.
	/// </summary>
	public ServiceAssetPrefabData()
	{
	}

	public ServiceAssetPrefabData(string assetName, int assetBundleID = 0)
	{
		this.assetName = assetName;
		this.assetBundleID = assetBundleID;
	}

	/// <summary>
	/// A factory used through IServiceData, so a caller holding any instance can build a new one
	/// from JSON.
	/// </summary>
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceAssetPrefabData(json);
	}
}
