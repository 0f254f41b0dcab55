/// <summary>
/// Elements of this type can respond to field selection events.
/// </summary>
public interface IFieldSlot
{
	/// <summary>
	/// Position is exposed as Column and Row, plus a separate SlotID number.
	/// </summary>
	int Column{get;}
	int Row{get;}
	int SlotID{get;}

	bool IsValidDragTarget {get;}
}
