/// <summary>
/// A status placed on a target at a given turn. It stays active until it is removed or until
/// Duration turns have passed; -1 never expires. For example, applied on turn 3 with Duration 2, it
/// lasts through turn 5.
/// </summary>
public class CombatActionEffect
{
    public IFieldEntity Actor;

    public IFieldEntity Target;

    public int Turn;

    public int X;

    public int StatusIndex;

    public bool HasBeenRemoved;

    public CombatStatusDefinition StatusDefinition;

    public bool IsStillActive(int currentTurn)
    {
        return !HasBeenRemoved && (StatusDefinition.Duration == -1 || StatusDefinition.Duration >= currentTurn - Turn);
    }
}
