/*
 * Popup for upgrading a hideout room that shows the current and next level, the next level's cost
 * and the bonuses gained, and starts a timed or an immediate upgrade. Populate stores the cell,
 * and Refresh reads it again from the hideout manager, so data events received while the popup is
 * open keep the display current. Listeners are added in OnEnable and removed in OnDisable, and the
 * cost panel's buttons reach this popup only through the messenger. OnPopupClosed clears the cell,
 * so a reopened popup waits for Populate before it refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex;
using DorvaDex.Data;

public class BuildingUpgradePopup : MonoBehaviour, IPopulateFromCell
{
    [SerializeField] private CostDetail CostPanel;
    [SerializeField] private BuildingElement BuildingElement;
    [SerializeField] private SynTextMeshPro CurrentLevelLabel;
    [SerializeField] private SynTextMeshPro NextLevelLabel;
    [SerializeField] private DataList NextLevelBonus;

    private ServiceHideoutCellData cell;

    /// <summary>
    /// Gets the resource path for the prefab.
    /// </summary>
    public static string ResourcePath {
        get { return "Building Upgrade Popup"; }
    }

    /// <summary>
    /// Triggered when the popup loads.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("UPDATED_DATA_INVENTORY", Refresh);
        Messenger.AddListener("UPDATED_DATA_BUILDINGS", Refresh);
        Messenger.AddListener("UPDATED_DATA_TASKS", Refresh);
        Messenger.AddListener("UPDATED_DATA_USER", Refresh);
        Messenger.AddListener("COST_DETAIL_ACTION_BUTTON_PRESSED", OnUpgradeTapped);
        Messenger.AddListener("COST_DETAIL_FINISH_BUTTON_PRESSED", OnFinishTapped);

        // OnEnable can run before Populate while cell is still null, and Refresh needs a cell to
        // look up.
        if (cell != null) {
            Refresh();
        }
    }

    /// <summary>
    /// Triggered when the popup unloads.
    /// </summary>
    private void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_INVENTORY", Refresh);
        Messenger.RemoveListener("UPDATED_DATA_BUILDINGS", Refresh);
        Messenger.RemoveListener("UPDATED_DATA_TASKS", Refresh);
        Messenger.RemoveListener("UPDATED_DATA_USER", Refresh);
        Messenger.RemoveListener("COST_DETAIL_ACTION_BUTTON_PRESSED", OnUpgradeTapped);
        Messenger.RemoveListener("COST_DETAIL_FINISH_BUTTON_PRESSED", OnFinishTapped);
    }

    /// <summary>
    /// Populates the popup with a cell.
    /// </summary>
    /// <param name="cellData">Cell data</param>
    public void Populate(ServiceHideoutCellData cellData)
    {
        cell = cellData;
        Refresh();
    }

    /// <summary>
    /// Refreshes the popup with data.
    /// </summary>
    private void Refresh()
    {
        // The cell is fetched again by ID so that the level reflects any upgrade completed since
        // the popup was populated.
        cell = Managers.Hideout.GetCell(cell.CellID);
        ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(cell.BuildingID);
        ServiceBuildingUpgradeDefinition upgrade = building.GetLevel(cell.Level);
        // At the highest level this is null, so the cost panel and next-level label are not
        // updated and the bonus list receives null.
        ServiceBuildingUpgradeDefinition nextUpgrade = building.GetLevel(cell.Level + 1);

        if (CostPanel && nextUpgrade != null) {
            CostPanel.Populate(nextUpgrade.CostSet);
        }

        if (CurrentLevelLabel) {
            CurrentLevelLabel.text = cell.Level.ToString();
        }

        if(NextLevelLabel && nextUpgrade != null) {
            // The next-level number comes from the cost set's LevelID, not from Level + 1.
            NextLevelLabel.text = nextUpgrade.CostSet.LevelID.ToString();
        }

        if (BuildingElement) {
            BuildingElement.Populate(building);
        }

        if (NextLevelBonus) {
            // Lists what the next level yields compared with the current one.
            NextLevelBonus.Populate<ServiceData>(nextUpgrade == null ? null : nextUpgrade.GetResults(upgrade));
        }
    }
    
    /// <summary>
    /// Triggered when the upgrade button is tapped.
    /// </summary>
    private void OnUpgradeTapped()
    {
        if (Managers.Hideout.CanBuild(Managers.Hideout.GetBuilding(cell.BuildingID), cell.Level + 1, false)) {
            // The ID is captured before closing because OnPopupClosed sets cell to null, and the
            // upgrade call still needs to know which room.
            int cellID = cell.CellID;
            SynapsePopup popup = GetComponent<SynapsePopup>();
            if (popup) {
                popup.TriggerClosePopup();
            }
            // The upgrade starts only if the building can be built at the next level; otherwise
            // the tap does nothing.
            Managers.Hideout.UpgradeRoom(cellID);
        }
    }

    /// <summary>
    /// Triggered when the finish button is tapped.
    /// </summary>
    private void OnFinishTapped()
    {
        int cellID = cell.CellID;
        SynapsePopup popup = GetComponent<SynapsePopup>();
        if (popup) {
            popup.TriggerClosePopup();
        }
        // Unlike OnUpgradeTapped, this path runs no CanBuild check before the immediate upgrade.
        Managers.Hideout.UpgradeRoomImmediately(cellID);
    }

    /// <summary>
    /// Triggered when the popup is closed.
    /// </summary>
    public void OnPopupClosed()
    {
        cell = null;
        // The bonus list is cleared so that a later opening does not show rows left from this
        // cell.
        NextLevelBonus.Clear();
    }
}
