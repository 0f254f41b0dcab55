/// <summary>
/// Ids of the bundles that the framework sets up itself (AssetSingleton holds the others' ids).
/// </summary>
public enum Bundles
{
	Data = 4,
	Dialogue = 5
}
