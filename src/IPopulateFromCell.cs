/// <summary>
/// Objects of this type can be populated from a cell.
/// </summary>
public interface IPopulateFromCell
{
	/// <summary>
	/// Takes hideout cell data directly rather than the DataObject used by IDataElement.
	/// </summary>
	void Populate(ServiceHideoutCellData cellData);
}
