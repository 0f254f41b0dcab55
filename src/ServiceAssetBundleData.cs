using DorvaDex.Data;

/// <summary>
/// An asset bundle's id and its path under the bundle folder.
/// </summary>
public class ServiceAssetBundleData : ServiceData
{
	public readonly int bundleID;
	public readonly string path;

	public ServiceAssetBundleData(int bundleID, string path)
	{
		this.bundleID = bundleID;
		this.path = path;
	}
}
