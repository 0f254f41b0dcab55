/*
 * Table cell for an upgrade item. From an UpgradeHeroPopupItem it shows the item's icon, the hero
 * XP it grants and how many the player holds, and an overlay marks the cell unusable.
 */
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// table element for upgrade items
public class UpgradeItemElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    GameObject UnusableOverlay;
    public TextMeshProUGUI AmountLabel;

    public ItemImageLoader Icon;
    public TextMeshProUGUI QuantityLabel;
    public Button button;

    public UpgradeHeroPopupItem UpgradeItem;

    public void Populate(DataObject data)
    {
        UpgradeItem = data as UpgradeHeroPopupItem;

        ServiceUserItemData userItem = UpgradeItem.UserItem;

        // A missing user item or item definition returns early and leaves the labels from any
        // earlier populate in place.
        if (userItem == null)
        {
            return;
        }

        ServiceItemDefinition item = Managers.Inventory.GetItem(userItem.ItemID);

        if (item == null)
        {
            return;
        }

        long numItem = userItem != null ? userItem.Quantity : 0;

        if (AmountLabel != null)
        {
            AmountLabel.text = item.HeroXP.ToString();
        }

        if (QuantityLabel != null)
        {
            // A count of 3 shows "x3"; a count of zero hides the label.
            if (numItem > 0)
            {
                QuantityLabel.text = "x" + numItem.ToString();
                QuantityLabel.gameObject.SetActive(true);
            }
            else
            {
                QuantityLabel.gameObject.SetActive(false);
            }
        }

        if (Icon != null)
        {
            Icon.Populate(item);
        }
    }

    public void SetUsable(bool isUsable)
    {
        UnusableOverlay.SetActive(!isUsable);
    }

    /// <summary>
    /// The overlay's active state is the only usable flag, so this reports whatever SetUsable last
    /// set.
    /// </summary>
    public bool IsUsable()
    {
        return UnusableOverlay.activeSelf == false;
    }

    GameObject IDataElement.gameObject { get { return this.gameObject; } }
}
