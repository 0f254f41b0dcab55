/*
 * Shows a user's inventory item as a name, a formatted quantity and an icon, with the definition
 * looked up by the user item's ID. The FormerlySerializedAs attributes let Unity load values saved
 * under the lowercase field names.
 */
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ItemInvElement : MonoBehaviour, IDataElement
{
    [FormerlySerializedAs("name")] public TextMeshProUGUI Name;
    [FormerlySerializedAs("quantity")] public TextMeshProUGUI Quantity;
    [FormerlySerializedAs("icon")] public ItemImageLoader Icon;

    #region IDataElement
    GameObject IDataElement.gameObject
    {
        get { return gameObject; }
    }

    public void Populate(DataObject data)
    {
        // Data must be a ServiceUserItemData, since its ItemID is read on the next line.
        var userItemServiceData = data as ServiceUserItemData;
        var itemDef = Managers.Inventory.GetItem(userItemServiceData.ItemID);

        if (Name != null)
        {
            Name.text = itemDef.Name;
        }

        if (Quantity != null)
        {
            // A user item that converts to false is shown as "0".
            Quantity.text = userItemServiceData
                ? FormatUtils.FormatLargeNumberAsString(userItemServiceData.Quantity, false, 1)
                : "0";
        }

        if (Icon != null)
        {
            Icon.Populate(itemDef);
        }

        UtilitiesUI.MakeInfoToolTip(gameObject, itemDef, 0.3f);
    }
    #endregion
}
