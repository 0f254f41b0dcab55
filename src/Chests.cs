/// <summary>
/// Kinds of reward chest; the numbers are ServiceUserChestData.ChestType values.
/// </summary>
public static class Chests {
	public enum Types {
		Mission = ServiceUserChestData.CHEST_TYPE_MISSION,
		Arena = ServiceUserChestData.CHEST_TYPE_ARENA,
	}
}
