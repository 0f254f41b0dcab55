/*
 * Displays a quantity and an icon for a store reward that is either a user item or a hero shard.
 * Populate tests both casts independently. It fills the label from the quantity and loads the icon
 * either from the inventory item's icon under the ItemIcons/ path or from the card manager's
 * shard-style portrait. Data of any other type changes nothing.
 */
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreBoxElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    private TextMeshProUGUI TextLabel;
    [SerializeField]
    private Image Icon;

    private Transform _visual;
    private ServiceStoreItemData _storeItem;

    public void Populate(DataObject data)
    {
		ServiceUserItemData userItemData = data as ServiceUserItemData;
        ServiceUnitShardData heroData = data as ServiceUnitShardData;

        if (userItemData != null)
        {
            if (TextLabel != null)
            {
                TextLabel.text = userItemData.Quantity.ToString();
            }

            // An item ID of zero or below, or an item the inventory cannot find, leaves the
            // current icon unchanged.
            if (Icon != null && userItemData.ItemID > 0)
            {
                var item = Managers.Inventory.GetItem(userItemData.ItemID);

                if (item != null)
                {
                    AssetUtils.Load<Sprite>(item.icon, sprite =>
                    {
                        Icon.sprite = sprite;
                    }, "ItemIcons/");
                }
            }
        }

        if (heroData != null)
        {
            if (TextLabel != null)
            {
                TextLabel.text = heroData.Quantity.ToString();
            }

            Managers.Card.LoadCardPortrait(heroData.UnitID, x => Icon.sprite = x, CardsManager.CardPortraitStyle.Shard);
        }
    }

    GameObject IDataElement.gameObject
    {
        get { return this.gameObject; }
    }
}
