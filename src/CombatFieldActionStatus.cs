/// <summary>
/// Tells the currently selected field slot what it should do.
/// </summary>
public enum CombatFieldActionStatus
{
	/// <summary>
	/// None is 0, the default when no action applies; FinishTurn is 5.
	/// </summary>
	None,
	CanPlay,
	CanMove,
	CanAttack,
	CanSelect,
	FinishTurn
}
