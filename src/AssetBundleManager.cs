/// <summary>
/// Where the bundles of this platform are kept: every bundle path starts with this folder.
/// </summary>
public static class AssetBundleManager
{
	public static string PlatformNameForAssetBundles { get { return "Standalone"; } }
}
