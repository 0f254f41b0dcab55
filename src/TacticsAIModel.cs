/// <summary>
/// Two plain structs: an AI move-and-attack slot pair, and a column-row field location.
/// </summary>
public struct TacticsCombatAIAction
{
	public TacticsCombatFieldSlot moveSlot;
	public TacticsCombatFieldSlot attackSlot;
};

public struct TacticsFieldLocation
{
	public int column;
	public int row;
}
