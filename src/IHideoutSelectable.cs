/// <summary>
/// Elements of this type can respond to selection events.
/// </summary>
public interface IHideoutSelectable
{
	void OnHighlighted();
	void OnDeselected();
	void OnTapped();

	/// <summary>
	/// Read-only highlight state, kept alongside the highlight, deselect and tap callbacks.
	/// </summary>
	bool IsHighlighted{get;}

	ServiceHideoutCellData Cell{get;}
	ServiceHideoutBuildingDefinition Building{get;}
}
