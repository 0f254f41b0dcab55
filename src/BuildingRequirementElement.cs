/*
 * Displays one prerequisite row for a building. The row can show a required level of another
 * building, an item amount compared with the player's stock, or a running task with a progress bar
 * and speed-up button. Populate keeps the data in one of three fields according to its runtime
 * type and runs the matching refresh. That refresh sets IsRequirementMet, the label colour and
 * which buttons are visible. The stored fields are read later by Update, which advances the task
 * bar every frame, and by the tap handlers, which go to the required building, speed up the task
 * or open a purchase popup for the shortfall.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class BuildingRequirementElement : MonoBehaviour, IDataElement
{
    [SerializeField] private ItemImageLoader Icon;
    [SerializeField] private SynTextMeshPro Label;
    [SerializeField] private GameObject ActionButton;
    [SerializeField] private GameObject AdditionalButton;
    [SerializeField] private SpeedUpButton SpeedUpButton;
    
    [SerializeField] private GameObject currentConstructionGroup;
    [SerializeField] private Image currentConstructionBarFill;
    [SerializeField] private SynTextMeshPro currentConstructionLabel;
    [SerializeField] private SynTextMeshPro currentConstructionTimerLabel;
    
    [SerializeField] private Color RequirementMetColor;
    [SerializeField] private Color RequirementNotMetColor;
    
    /// <summary>
    /// Set by each refresh; for a task it is computed only when Populate runs and is not updated by
    /// Update.
    /// </summary>
    public bool IsRequirementMet;

    private ServiceTaskData taskReq;
    private ServiceUserItemData itemReq;
    private ServiceBuildRequirementDefinition buildingReq;

    /// <summary>
    /// Seconds left on the task, recomputed every frame in Update and possibly negative once the
    /// end time has passed.
    /// </summary>
    private long remainingTime;

	#region IDataElement
	/// <summary>
	/// Populates the object with data, works best with TaskData, BuildRequirements and ItemRequirement.
	/// </summary>
	/// <param name="data"></param>
	public void Populate(DataObject data)
    {
        // All three fields are overwritten on each call, so data from an earlier Populate no
        // longer drives Update or the tap handlers.
        buildingReq = data as ServiceBuildRequirementDefinition;
        itemReq = data as ServiceUserItemData;
        taskReq = data as ServiceTaskData;

        if (buildingReq != null) {
            RefreshBuildingReq();
        }

        if (itemReq != null) {
            RefreshItemReq();
        }

        if (taskReq != null) {
            RefreshTaskReq();
        }
    }

    /// <summary>
    /// Refreshs the task requirement with data.
    /// </summary>
    private void RefreshTaskReq()
    {
        currentConstructionGroup.SetActive(true);
        Label.gameObject.SetActive(false);

        taskReq.SetSprite(Icon);
        currentConstructionLabel.text = taskReq.Title;

        // Met when the task's end time has already been reached on the game clock.
        IsRequirementMet = taskReq.EndTime <= GameTime.seconds;

        AdditionalButton.SetActive(false);
        ActionButton.SetActive(false);

        SpeedUpButton.gameObject.SetActive(true);
        SpeedUpButton.SetSpeedUpEndTime(taskReq.EndTime, taskReq.UsesFreeTime);
    }

    /// <summary>
    /// Refreshes the item requirement with data and shows the add button if the player doesn't have enough of that item.
    /// </summary>
    private void RefreshItemReq()
    {
        currentConstructionGroup.SetActive(false);
        Label.gameObject.SetActive(true);

        ServiceItemDefinition item = Managers.Inventory.GetItem(itemReq.ItemID);
        ServiceUserItemData userItem = Managers.Inventory.GetUserItem(itemReq.ItemID);
        
        long playerItemQuantity = 0;
        // For item ID 1 the amount available is power capacity minus power usage rather than an
        // inventory quantity.
        if(item.ItemID == 1) {
            playerItemQuantity = Managers.User.GetPowerCapacity() - Managers.User.GetPowerUsage();
        }
        else {
            playerItemQuantity = userItem != null ? userItem.Quantity : 0;
        }

        Icon.Populate(item);
        // For example, 20 held against 50 required reads "Name: 20/50" in the not-met colour.
        Label.text = string.Format("{0}: {1}/{2}", Localization.Lookup(item.Name), playerItemQuantity, itemReq.Quantity);
        
        IsRequirementMet = playerItemQuantity >= itemReq.Quantity;
        Label.color = IsRequirementMet ? RequirementMetColor : RequirementNotMetColor;

        // An unmet ordinary item offers the add button, while unmet item 1 offers the go-to action
        // button instead.
        AdditionalButton.SetActive(!IsRequirementMet && item.ItemID != 1);
        ActionButton.SetActive(!IsRequirementMet && item.ItemID == 1);
        SpeedUpButton.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Refreshes the building requirement with data.
    /// </summary>
    private void RefreshBuildingReq()
    {
        currentConstructionGroup.SetActive(false);
        Label.gameObject.SetActive(true);

        ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(buildingReq.BuildingID);
        // The icon arrives asynchronously from the art asset under the "Hideout/RoomData/" prefix,
        // so it fills in after the label is set.
        AssetUtils.Load<HideoutSpaceArtDefinition>(building.PrefabData, art => {
            Icon.Populate(art.buildingIcon);
        }, "Hideout/RoomData/");
        Label.text = string.Format("{0}: {1}", building.Name, buildingReq.RequiredLevel);
        
        // Only the highest-level cell of that building counts; with no such cell the requirement
        // is unmet.
        ServiceHideoutCellData cellData = Managers.Hideout.GetHighestLevelCellFromBuildingID(building.ID);
        if(cellData != null) {
            IsRequirementMet = cellData.Level >= buildingReq.RequiredLevel;
        }
        else {
            IsRequirementMet = false;
        }

        Label.color = IsRequirementMet ? RequirementMetColor : RequirementNotMetColor;
        ActionButton.SetActive(!IsRequirementMet);
        SpeedUpButton.gameObject.SetActive(false);
        AdditionalButton.SetActive(false);
    }
    
    /// <summary>
    /// Refreshes the object with empty data.
    /// </summary>
    private void RefreshEmpty()
    {
        Label.LocalizationKey = "<<unknown>>";
        IsRequirementMet = true;
        ActionButton.SetActive(false);
        SpeedUpButton.gameObject.SetActive(false);
        AdditionalButton.SetActive(false);
    }
        
    /// <summary>
    /// Triggered when the go to button is tapped.
    /// </summary>
    public void OnGoTapped()
    {
        // We need to turn the item requirement into a building requirement if it's a generator.
        if (itemReq != null && itemReq.ItemID == 1) {
            // Item 1 is turned into a fixed build requirement so that the go-to path below can
            // handle it.
            buildingReq = new ServiceBuildRequirementDefinition(102, 1);
        }

        // The enclosing popup is closed only when the go-to call reports success.
        if (buildingReq != null && Managers.GoTo.BuildingRequirement(buildingReq)) {
            SynapsePopup popup = gameObject.GetComponentInParent<SynapsePopup>();
            if (popup) {
                popup.TriggerClosePopup();
            }
        }
    }

    /// <summary>
    /// Triggered when the speed up button is tapped.
    /// </summary>
    public void OnSpeedUp()
    {
        Managers.Task.SpeedUp(taskReq);
    }

    /// <summary>
    /// Update function that refreshes the time for the task requirement.
    /// </summary>
    private void Update()
    {
        if (taskReq == null) {
            return;
        }

        remainingTime = taskReq.EndTime - GameTime.seconds;
        // Fill is the elapsed fraction of the task: start 100, end 200, now 150 gives remaining 50
        // and fill 1 - 50/100 = 0.5.
        currentConstructionBarFill.fillAmount = 1f - (remainingTime / (float)(taskReq.EndTime - taskReq.StartTime));
        currentConstructionTimerLabel.text = FormatUtils.TimeDigital(remainingTime);
    }

    /// <summary>
    /// Triggered when the add button is tapped.
    /// </summary>
    public void OnAddButton()
    {
        PurchaseResourcesPopup powerPopup = ResourcePopup.StaticLoadAndOpenPopup<PurchaseResourcesPopup>();
        
        if (powerPopup != null) {
            ServiceUserItemData userItem = Managers.Inventory.GetUserItem(itemReq.ItemID);
            var list = new System.Collections.Generic.List<ServiceUserItemData>();
            // Requests only the shortfall: 50 required minus 20 owned asks for 30, or the full
            // amount when the player holds none.
            list.Add(new ServiceUserItemData(itemReq.ItemID, itemReq.Quantity - (userItem != null ? userItem.Quantity : 0)));
            powerPopup.Populate(list);
        }
    }

    /// <summary>
    /// Returns the properties' game object.
    /// </summary>
    GameObject IDataElement.gameObject {
        get { return gameObject; }
    }
    #endregion
}
