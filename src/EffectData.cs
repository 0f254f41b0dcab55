/// <summary>
/// What a spawned affinity-combat effect needs to know: who acts, who is hit, the card whose skill
/// it shows and the effect itself.
/// </summary>
public class EffectData {
	public CombatFieldSlot actor;
	public CombatFieldSlot target;
	public ServiceCombatCardData cardCausingSkill;
	public EffectDescription effect;
}
