using System.Collections.Generic;

/// <summary>
/// Elements of this type provide a list of items to show in a tool tip.
/// </summary>
public interface ITooltipItemListSource
{
	/// <summary>
	/// Returns a List, so callers receive a modifiable collection of item data.
	/// </summary>
	List<ServiceUserItemData> GetItemList();
}
