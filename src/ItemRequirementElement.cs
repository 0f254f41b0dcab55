/*
 * Shows one required item as its definition's name and icon, plus a quantity label that turns red
 * when the player holds fewer than required or none at all.
 */
using DorvaDex;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class ItemRequirementElement : MonoBehaviour, IDataElement
{
	[FormerlySerializedAs("name")]
	public TextMeshProUGUI Name;

	[FormerlySerializedAs("quantity")]
	public TextMeshProUGUI Quantity;

	[FormerlySerializedAs("icon")]
	public ItemImageLoader Icon;

	public bool showOwned;

	public virtual void Populate(DataObject data)
	{
		ServiceUserItemData itemData = data as ServiceUserItemData;
		// Null when the player holds none of this item, which counts as 0 owned.
		ServiceUserItemData user = Managers.Inventory.GetUserItem(itemData.ItemID);
		ServiceItemDefinition def = Managers.Inventory.GetItem(itemData.ItemID);

		if (Name != null)
		{
			Name.text = def.Name;
		}

		if (Quantity != null)
		{
			if (showOwned) {
				// Shows owned over required: needing 5 and owning 3 shows 3 in red then /5 in
				// white, while owning 7 shows 7 then /5 in white.
				Quantity.text = string.Format("{0}{1}<color=white>/{2}", (user == null || user.Quantity < itemData.Quantity) ? "<color=red>" : string.Empty, (user != null ? user.Quantity : 0).ToString(), itemData.Quantity);
			} else {
				Quantity.text = string.Format("{0}{1}", (user == null || user.Quantity < itemData.Quantity) ? "<color=red>" : string.Empty, itemData.Quantity.ToString());
			}
		}
		
		if (Icon != null)
		{
			Icon.Populate(def);
		}
	}

	#region IDataElement impl

	GameObject IDataElement.gameObject { get { return gameObject; } }

	#endregion
}
