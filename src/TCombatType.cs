/// <summary>
/// Combat types start at 1, so Mission is 1 and PVP 2, unlike BattleType's 0 and 1.
/// </summary>
public enum TCombatType 
{
    Mission = 1,
    PVP = 2
}
