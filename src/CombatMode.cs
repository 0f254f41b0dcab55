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
	Realtime = 2,
	/// <summary>
	/// Guided battles: no team-ups and no status icons.
	/// </summary>
	Tutorial = 3,
	/// <summary>
	/// Lane battles where the AI does not stack onto occupied slots.
	/// </summary>
	ClassicPVP = 4
}
