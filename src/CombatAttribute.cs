/// <summary>
/// Combat attributes; Health is 2, MaxHealth jumps to 5, so Enfeeble is 6 and Protect 7.
/// </summary>
public enum CombatAttribute
{
	None,
	Attack,
	Health,
	MaxHealth = 5,
	Enfeeble,
	Protect
}
