/// <summary>
/// Two battle kinds; implicit values make Mission 0 and PVP 1.
/// </summary>
public enum BattleType
{
    Mission,
    PVP
}
