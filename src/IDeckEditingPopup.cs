/// <summary>
/// Popups of this type can be opened to modify deck slots.
/// </summary>
public interface IDeckEditingPopup
{
	int InventoryCount { get; }
	/// <summary>
	/// Exposes an inventory count and a selection entry point for one EditDeckSlot at a time.
	/// </summary>
	void ShowSelection(EditDeckSlot deckSlot);
}
