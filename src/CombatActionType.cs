/// <summary>
/// Kinds of combat action, numbered implicitly from Skill at 0 to Alt at 5.
/// </summary>
public enum CombatActionType
{
    Skill,
    Attack,
    Trample,
    Death,
    Play,
    Alt
}
