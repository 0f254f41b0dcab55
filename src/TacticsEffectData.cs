/// <summary>
/// Holds the actor, the target and the effect for a single effect resolution.
/// </summary>
public class TacticsEffectData
{
	// Any effect dependent on an associated slot can use this too
	public TacticsCombatEntity actor;
	// Abilities and boosted abilities can have different targets. Requires
	// expanding when abilities have more than one effect that needs to track
	// different targets
	public TacticsCombatEntity target;
	public EffectDescription effect;
}
