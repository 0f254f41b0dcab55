using DorvaDex.Data;

/// <summary>
/// An asset reference that names an image (a Sprite); read and loaded like any
/// ServiceAssetPrefabData.
/// </summary>
public class ServiceAssetImageData : ServiceAssetPrefabData
{
	public ServiceAssetImageData(JSONObject json) : base(json)
	{
	}

	public ServiceAssetImageData()
	{
	}

	public ServiceAssetImageData(string assetName, int assetBundleID) : base(assetName, assetBundleID)
	{
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceAssetImageData(json);
	}
}
