/// <summary>
/// Which team a combat effect targets, numbered from ally at 0 to target at 7.
/// </summary>
public enum CombatTargetTeam
{
	ally,
	enemy,
	both,
    played_enemy,
    self,
    ally_champion,
    all_allies,
    target
}
