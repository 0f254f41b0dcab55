/// <summary>
/// Contains the different types of combat.
/// </summary>
public enum CombatMode
{
	/// <summary>
	/// Numbers are explicit, so reordering members leaves each stored value unchanged.
	/// </summary>
	Affinity = 0,
	Tactics = 1,
	Realtime = 2
}
