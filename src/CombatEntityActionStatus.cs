/// <summary>
/// The different possible action states. Tells the player if this unit can move, move + attack, or nothing.
/// </summary>
public enum CombatEntityActionStatus
{
	/// <summary>
	/// No Flags attribute is applied, so a combined value of 3 has no named member.
	/// </summary>
	NoAction = 0,
	HasMove = 1,
	HasAttack = 2
}
