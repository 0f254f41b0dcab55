/*
 * Fills an upgrade popup for one hideout cell. It looks up the cell's building and the definitions
 * for the current and next levels, then shows each level's boost, the names, the level, the
 * portrait and the fill. From the next level's build time it works out a rush cost. Sprites load
 * in callbacks, so icons can appear after Populate returns. Populate must run before
 * UpgradeTapped, which upgrades the stored cell and closes the popup only when the upgrade
 * succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;

public class UpgradePopup : MonoBehaviour
{
    [SerializeField]
    protected TMPro.TextMeshProUGUI Title;
    [SerializeField]
    protected TMPro.TextMeshProUGUI Name;
    [SerializeField]
    protected TMPro.TextMeshProUGUI Level;
	[SerializeField]
	protected DataList Requirements;
	[SerializeField]
	protected Image SpacePortrait;
	[SerializeField]
	protected Image LevelUpFill;
	[SerializeField]
	protected Button InfoButton;
	[SerializeField]
	protected GameObject BoostGroup;
	[SerializeField]
	protected IconLabelElement CurrentBoost;
	[SerializeField]
	protected IconLabelElement UpgradeBoost;
    [SerializeField]
    protected TMPro.TextMeshProUGUI UpgradeDuration;
	[SerializeField]
	protected Image FinishIcon;
    [SerializeField]
    protected TMPro.TextMeshProUGUI FinishCost;
	[SerializeField]
	protected Button FinishButton;
	[SerializeField]
	protected Button UpgradeButton;

	private ServiceHideoutCellData cell;
	private ServiceHideoutBuildingDefinition building;

    /// <summary>
    /// Boost label formats: a raised cap such as "Max +50" or a production rate such as "+12/hr".
    /// </summary>
    private static string MAX_VALUE = "Max +{0}";
    private static string VALUE_PER_HOUR = "+{0}/hr";

    public static string ResourcePath
    {
        get
        {
            return "Upgrade Popup";
        }
    }

    public void Populate(ServiceHideoutCellData cell)
	{
		this.cell = cell;
		building = Managers.Hideout.GetBuilding(cell.BuildingID);
        // Both level definitions are used below without a null check, so GetLevel must return one
        // for the current level and for the next.
        int newLevel = cell.Level + 1;
		ServiceBuildingUpgradeDefinition currentUpgrade = building.GetLevel(cell.Level);
		ServiceBuildingUpgradeDefinition nextUpgrade = building.GetLevel(newLevel);

        bool boostVisible = false;
        if (CurrentBoost != null)
        {
            // Only the first boosted item is shown. A level with no boosted items falls back to
            // its item generation rate, and a level with neither leaves this element as it was.
            if (currentUpgrade.BoostedItems != null && currentUpgrade.BoostedItems.Count > 0)
            {
                ServiceItemDefinition boostedItem = Managers.Inventory.GetItem(currentUpgrade.BoostedItems[0].ItemID);
                string label = string.Format(MAX_VALUE, currentUpgrade.BoostedItems[0].Quantity.ToString());

                // The label is built before the load starts, so the callback needs only the
                // sprite.
                AssetUtils.Load<Sprite>(boostedItem.icon, (sprite) => {
                    CurrentBoost.Populate(new ServiceIconLabelData(sprite, label));
                    }, "ItemIcons/");

                boostVisible = true;
            }
            else if (currentUpgrade.ItemGen != null)
            {
                ServiceItemDefinition boostedItem = Managers.Inventory.GetItem(currentUpgrade.ItemGen.itemID);
                string label = string.Format(VALUE_PER_HOUR, currentUpgrade.ItemGen.GetQuantityPerHour().ToString());

                AssetUtils.Load<Sprite>(boostedItem.icon, (sprite) => {
                    CurrentBoost.Populate(new ServiceIconLabelData(sprite, label));
                    }, "ItemIcons/");

                boostVisible = true;
            }
        }

        if (UpgradeBoost)
        {
            if (nextUpgrade.BoostedItems != null && nextUpgrade.BoostedItems.Count > 0)
            {
                ServiceItemDefinition boostedItem = Managers.Inventory.GetItem(nextUpgrade.BoostedItems[0].ItemID);
                string label = string.Format(MAX_VALUE, nextUpgrade.BoostedItems[0].Quantity.ToString());

                AssetUtils.Load<Sprite>(boostedItem.icon, (sprite) => {
                    UpgradeBoost.Populate(new ServiceIconLabelData(sprite, label));
                    }, "ItemIcons/");

                boostVisible = true;
            }
            else if (nextUpgrade.ItemGen != null)
            {
                ServiceItemDefinition boostedItem = Managers.Inventory.GetItem(nextUpgrade.ItemGen.itemID);
                string label = string.Format(VALUE_PER_HOUR, nextUpgrade.ItemGen.GetQuantityPerHour().ToString());

                AssetUtils.Load<Sprite>(boostedItem.icon, (sprite) => {
                    UpgradeBoost.Populate(new ServiceIconLabelData(sprite, label));
                    }, "ItemIcons/");

                boostVisible = true;
            }
        }

        // The group shows when either the current or the next level produced a boost label.
        if (BoostGroup)
        {
            BoostGroup.SetActive(boostVisible);
        }

        if (Title)
        {
            // Example: a cell at level 2 reads "Upgrade <building name> to lv. 3".
            Title.text = "Upgrade " + building.Name + " to lv. " + newLevel;
        }

        if (Name)
        {
            Name.text = building.Name;
        }

        if (Level)
        {
            Level.text = cell.Level.ToString();
        }

        if (SpacePortrait)
        {
			AssetUtils.Load<HideoutSpaceArtDefinition>(building.PrefabData, (def) => {
				SpacePortrait.sprite = def.buildingPortrait;
                }, "Hideout/RoomData/");
        }

        if (LevelUpFill)
        {
            // The cast keeps the fraction: level 3 of a maximum of 10 fills 0.3 of the bar.
            LevelUpFill.fillAmount = (float)cell.Level / building.MaxLevel;
        }

        if (InfoButton)
        {
            InfoButton.interactable = false;
        }

        // The upgrade time comes from the next level's cost set.
        long buildTimeRequired = nextUpgrade.CostSet.BuildTimeData.BuildTime;        

        if (UpgradeDuration)
        {
            UpgradeDuration.text = FormatUtils.TimeDigital(buildTimeRequired);
        }

        // The rush cost is one unit of item 4 for every 10 seconds, rounded up: 125 seconds costs
        // 13.
        int cost = Mathf.CeilToInt(buildTimeRequired / 10f);
        ServiceUserItemData coinUserItem = Managers.Inventory.GetUserItem(4);
		ServiceItemDefinition coinItem = Managers.Inventory.GetItem(4);

        if (FinishIcon)
        {
            AssetUtils.Load<Sprite>(coinItem.icon, (sprite) => {
                FinishIcon.sprite = sprite;
                }, "ItemIcons/");
        }

        if (FinishCost)
        {
            // When the held amount is below the cost, the number gets a TextMeshPro red colour
            // tag, and the same test disables the finish button below.
            FinishCost.text = (coinUserItem.Quantity < cost ? "<color=red>" : string.Empty) + cost.ToString();
        }

		if (FinishButton)
		{
			FinishButton.interactable = coinUserItem.Quantity >= cost;
		}

		if (UpgradeButton)
		{
			// Whether the upgrade can be built is checked against the next level.
			UpgradeButton.interactable = Managers.Hideout.CanBuild(building, newLevel, false);
		}
    }

    public void InfoTapped()
    {
    }

    public void UpgradeTapped()
	{
		// The popup closes only when UpgradeRoom reports success, and otherwise stays open.
		if (Managers.Hideout.UpgradeRoom(cell.CellID))
		{
			CloseTapped();
		}
    }

    public void FinishTapped()
    {
    }

    public void CloseTapped()
    {
        GetComponent<SynapsePopup>().TriggerClosePopup();
    }
}
