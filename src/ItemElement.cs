/*
 * Shows one inventory item: its name, an amount against a capacity, speed-up time, icon, fill bar
 * and an add-resource button. Populate takes either an item definition or a user item and resolves
 * the other from the inventory manager. SetUseCallback stores an action that Use later calls with
 * the item's ID.
 */
using DorvaDex.Data;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemElement : MonoBehaviour, IDataElement
{
    public SynTextMeshPro Name;
    public SynTextMeshPro Quantity;
    public SynTextMeshPro SpeedUpTime;
    public ItemImageLoader Icon;
    public Image Fill;
    public GameObject AddResourceButton;
    /// <summary>
    /// When set, the amount turns InsufficientColor and the add-resource button may show once the
    /// counted amount exceeds the held quantity.
    /// </summary>
    public bool BecomeRedWhenInsufficient;

    public bool ShowCapacity = true;

    public Color DefaultColor = Color.white;
    public Color InsufficientColor = Color.red;

    private ServiceUserItemData userItem;
    private ServiceItemDefinition item;
    private Action<int> useAction;

    #region IDataElement
    GameObject IDataElement.gameObject
    {
        get { return gameObject; }
    }

    public void Populate(DataObject data)
    {
        item = data as ServiceItemDefinition;
        if (item != null)
        {
            userItem = Managers.Inventory.GetUserItem(item.ItemID);
        }
        else
        {
            userItem = data as ServiceUserItemData;
            item = Managers.Inventory.GetItem(userItem.ItemID);
        }

        long capacity = 0;
        long quantity = 0;
        // Item 1 is measured as power: usage against power capacity instead of the held amount
        // against resource capacity.
        if (item.ItemID == 1)
        {
            capacity = Managers.User.GetPowerCapacity();
            quantity = Managers.User.GetPowerUsage();
        }
        else
        {
            capacity = Managers.User.GetResourceCapacity(item.ItemID);
            // An item the user does not hold counts as 0.
            quantity = userItem != null ? userItem.Quantity : 0;
        }

        // For power this compares usage with the stored quantity of item 1; for other items it
        // compares the held quantity with itself, which is never greater.
        bool insufficient = BecomeRedWhenInsufficient && quantity > Managers.Inventory.GetUserItem(item.ItemID).Quantity;
        
        if (Name != null)
        {
            Name.LocalizationKey = item.Name;
        }

        if (Quantity != null)
        {
            // A negative capacity drops the capacity part; for example, 1500 of 5000 uses the
            // localized format with both formatted numbers, while capacity -1 shows only 1500.
            bool doCapacity = ShowCapacity && capacity >= 0;
            Quantity.text = doCapacity ?
                DorvaDex.AbstractManagers.Localization.FormatLookup(LocalizationKeys.FMT_val_OF_cap, FormatUtils.FormatLargeNumberAsString(quantity, false, 1), FormatUtils.FormatLargeNumberAsString(capacity, false, 1)) :
                FormatUtils.FormatLargeNumberAsString(quantity, false, 1);
            Quantity.color = insufficient ? InsufficientColor : DefaultColor;
        }

        if (SpeedUpTime)
        {
            SpeedUpTime.text = FormatUtils.TimeDigital(item.SpeedUpTime);
        }

        if (Icon != null)
        {
            Icon.Populate(item);
        }

        if (Fill != null)
        {
            // Fraction of capacity in use; 1500 of 5000 gives 0.3.
            Fill.fillAmount = (float)quantity / (float)capacity;
        }

        if (AddResourceButton)
        {
            // The add-resource button shows only when the amount is insufficient and the item ID
            // is not 5.
            AddResourceButton.SetActive(insufficient && item.ItemID != 5);
        }

        UtilitiesUI.MakeInfoToolTip(gameObject, item, 0.3f);
    }

    public void SetUseCallback(Action<int> callback)
    {
        useAction = callback;
    }

    /// <summary>
    /// Does nothing until a callback is set and an item has been populated.
    /// </summary>
    public void Use()
    {
        if (useAction != null && item != null)
        {
            useAction(item.ItemID);
        }
    }
    #endregion
}
