/// <summary>
/// This type determines when a card skill will activate.
/// </summary>
public enum CardSkillTrigger
{
	None = 0,
	OnPlay = 1,
	OnDeath = 2,
	TurnUpkeep = 3,
    TurnAction = 4,
    /// <summary>
    /// Values 5 to 8 are skipped. Numbers are explicit, so each one stays fixed when triggers are
    /// added.
    /// </summary>
    OnDamage = 9,
    OnDamaged = 10,
    TurnPreAction = 11,
    TurnPostAction = 12,
    TeamUp = 13,
    OnAllyPlayRow = 14,
    OnAllyPlayLane = 15,
    OnEnemyPlayLane = 16,
    OnAnyTeamUp = 17,
    OnAllyTeamUp = 18,
    OnEnemyTeamUp = 19, 
    EndTurn = 20,
    OnUnitDies = 21,
    OnUnitPoisoned = 22,
    Bond = 23,
    OnAttacked = 24,
    AttackTarget = 25
}
