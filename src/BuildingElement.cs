/*
 * Shows one hideout building as a list entry: its name, description, build time, portrait, item
 * cost, bonuses and power cost, plus locks and a dimmer for ownership limits. Populate accepts
 * either a building definition, shown as a level-1 preview, or an existing cell, shown at that
 * cell's level. Both paths resolve building and levelData and then call Refresh. Selection works
 * through a Messenger broadcast: OnSelected announces a building, and every enabled element
 * compares IDs in BuildingElementSelected and redraws its background.
 */
using DorvaDex.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingElement : MonoBehaviour, IDataElement
{
    #region Properties
    [SerializeField] Image Icon;
    [SerializeField] Image ProductionIcon;
    [SerializeField] Image Background;
    [SerializeField] Sprite SelectedBG;
    [SerializeField] Sprite UnselectedBG;
    [SerializeField] Button BuildButton;
    [SerializeField] TextMeshProUGUI Name;
    [SerializeField] TextMeshProUGUI Desc;
    [SerializeField] TextMeshProUGUI ShortDesc;
    [SerializeField] TextMeshProUGUI Time;
    [SerializeField] TextMeshProUGUI EnergyCostLabel;
    [SerializeField] GameObject EnergyCostGroup;
    [SerializeField] DataList ItemCost;
    [SerializeField] DataList Bonus;
    [SerializeField] GameObject[] Locks;
    [SerializeField] CanvasGroup Dimmer;
    #endregion

    #region PrivateVariables
    /// <summary>
    /// Cleared in OnDisable, so an element that is shown again starts unselected until the next
    /// broadcast.
    /// </summary>
    private bool isSelected = false;

    private ServiceHideoutBuildingDefinition building;
    private ServiceBuildingUpgradeDefinition levelData;

    /// <summary>
    /// Declared but not assigned or called anywhere in this class.
    /// </summary>
    private System.Action<ServiceHideoutBuildingDefinition> selectionCallback;
    #endregion

    #region PublicProperties
    public int BuildingID { get { return building.ID; } }
    #endregion

    private void OnEnable()
    {
        // Only enabled elements are registered, so elements that are disabled during a broadcast
        // miss the selection change.
        Messenger<ServiceHideoutBuildingDefinition>.AddListener(GameEvents.SELECTED_BUILDING_ELEMENT, BuildingElementSelected);
    }

    private void OnDisable()
    {
        isSelected = false;
        Messenger<ServiceHideoutBuildingDefinition>.RemoveListener(GameEvents.SELECTED_BUILDING_ELEMENT, BuildingElementSelected);
    }

    #region IDataElement
    GameObject IDataElement.gameObject
    {
        get { return gameObject; }
    }

    public void Populate(DataObject data)
    {
        building = data as ServiceHideoutBuildingDefinition;
        if(building == null)
        {
            // Any data that is not a definition is treated as an existing cell; its building and
            // current level are looked up through the hideout manager.
            ServiceHideoutCellData existingCell = data as ServiceHideoutCellData;
            building = Managers.Hideout.GetBuilding(existingCell.BuildingID);
            levelData = building.GetLevel(existingCell.Level);

            name = "NoBuilding";
        }
        else
        {
            // A bare definition is previewed at level 1, the level a new build would start at.
            levelData = building.GetLevel(1);

            name = building.Name;
        }
        
        Refresh();
    }
    #endregion

    /// <summary>
    /// Redraws every bound widget from building, levelData, isSelected and the current hideout and
    /// user state; optional widgets left empty are skipped.
    /// </summary>
    private void Refresh()
    {
        if (Name != null)
        {
            Name.text = building.Name;
        }

        // A full description takes priority, and the short description is used only when no Desc
        // label is bound.
        if (Desc != null)
        {
            Desc.text = building.Desc;
        }
        else if (ShortDesc != null)
        {
            ShortDesc.text = building.ShortDesc;
        }

        if (Time != null)
        {
            // A missing level shows a build time of 0.
            Time.text = FormatUtils.TimeDigital(levelData ? levelData.CostSet.BuildTimeData.BuildTime : 0);
        }

        if(building.PrefabData != null)
        {
            // The portrait is loaded asynchronously from the Hideout/RoomData/ folder and applied
            // when the callback fires.
            AssetUtils.Load<HideoutSpaceArtDefinition>(building.PrefabData, (def) =>
            {
                Icon.sprite = def.buildingPortrait;
            }, "Hideout/RoomData/");
        }

        if (ItemCost != null)
        {
            ItemCost.Populate(levelData ? levelData.CostSet.ItemCostList : null);
        }

        if (Bonus)
        {
            // The level's results become the bonus rows, and the bonus list is hidden when there
            // are none.
            List<ServiceData> dataList = levelData ? levelData.GetResults(levelData) : null;
            if (!AssetUtils.IsNullOrEmpty(dataList))
            {
                Bonus.gameObject.SetActive(true);
                Bonus.Populate(dataList);
            }
            else
            {
                Bonus.gameObject.SetActive(false);
            }
        }

        if (ProductionIcon)
        {
            ProductionIcon.gameObject.SetActive(building.ProductionIcon != null);
            if(building.ProductionIcon != null)
            {
                AssetUtils.Load<Sprite>(building.ProductionIcon, (sprite) =>
                {
                    ProductionIcon.sprite = sprite;
                }, "ItemIcons/");
            }
        }

        if (EnergyCostLabel != null)
        {
            long powerCost = levelData ? levelData.CostSet.PowerCost : 0;
            // Power is short when spare capacity is below the level's cost. Example: capacity 10,
            // usage 8, cost 3 gives 2 < 3, so the label reads the cost in red.
            bool insufficientPower = levelData ? Managers.User.GetPowerCapacity() - Managers.User.GetPowerUsage() < levelData.CostSet.PowerCost : false;
            // Argument {1} is the colour tag and comes first, so it wraps the cost number; when
            // power suffices it is an empty string.
            EnergyCostLabel.text = string.Format("{1}{0}", powerCost, insufficientPower ? "<color=red>" : string.Empty);
        }

        if(EnergyCostGroup != null)
        {
            // The energy group is shown only when a level exists and its power cost is not zero.
            EnergyCostGroup.SetActive(levelData ? (levelData.CostSet.PowerCost == 0 ? false : true) : false);
        }

        // A unique building that is already owned shows its lock objects and cannot be built
        // again.
        bool unique = building.IsUnique && Managers.Hideout.IsBuildingOwned(building.ID);

        foreach (GameObject go in Locks)
        {
            if (go != null)
            {
                go.SetActive(unique);
            }
        }

        if (BuildButton != null)
        {
            BuildButton.interactable = !unique && Managers.Hideout.CanBuild(building);
        }

        if (Background)
        {
            Background.sprite = isSelected ? SelectedBG : UnselectedBG;
        }

        if(Dimmer)
        {
            Dimmer.interactable = !Managers.Hideout.IsMaxOfBuildingOwned(building.ID);
            // Once the owned limit for this building is reached, the entry is drawn at half
            // opacity and stops taking input.
            Dimmer.alpha = Managers.Hideout.IsMaxOfBuildingOwned(building.ID) ? 0.5f : 1;
        }
    }

    public void OnSelected()
    {
        // Reaches every enabled BuildingElement, including this one, through
        // BuildingElementSelected.
        Messenger<ServiceHideoutBuildingDefinition>.Broadcast(GameEvents.SELECTED_BUILDING_ELEMENT, building);
    }

    private void BuildingElementSelected(ServiceHideoutBuildingDefinition selected)
    {
        // Only the element whose building ID matches the broadcast one counts as selected; every
        // other element clears its highlight.
        isSelected = selected.ID == building.ID;
        Refresh();
    }
}
