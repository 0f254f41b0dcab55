/*
 * Drives the ship details popup, showing an owned vehicle's current and next level for upgrading
 * or, with no vehicle, a level-1 build offer. Populate stores the vehicle, an optional ship list
 * and a name-edit flag, then calls Refresh, which picks the build or upgrade layout. The previous
 * and next buttons step through the list. Build and upgrade requests arrive as Messenger events
 * while the popup is enabled, and the name kept in tempName is used for a build or sent as a
 * rename on disable.
 */
using System;
using System.Collections.ObjectModel;

using DorvaDex.AbstractManagers;
using DorvaDex.Data;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ShipDetailPopup : MonoBehaviour
{
    [SerializeField]
    Transform ArtSlot;

    [SerializeField]
    TMP_InputField NameField;

    [SerializeField]
    MelronoTextMeshPro ActionLabel;

    [SerializeField]
    ShipLevelElement CurrElement;
    [SerializeField]
    ShipLevelElement NextElement;

    [SerializeField]
    Button PrevShipButton;

    [SerializeField]
    Button NextShipButton;

    [SerializeField]
    Button RandomNameButton;

    [SerializeField]
    Button EditNameButton;

    ServiceUserVehicleData userShipData;
    ReadOnlyCollection<ServiceUserVehicleData> shipList;
    /// <summary>
    /// Pending name: written by SetVehicleName and RandomizeName, reset from the stored name on
    /// each Refresh, and compared with it in OnDisable.
    /// </summary>
    string tempName;
    bool canEditName;

    public static string ResourcePath
    {
        get
        {
            return "Ship Details Popup";
        }
    }

    /// <summary>
    /// Adding here and removing the same handlers in OnDisable keeps a hidden popup from reacting
    /// to cost-detail buttons or vehicle updates.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("COST_DETAIL_ACTION_BUTTON_PRESSED", OnUpgrade);
        Messenger.AddListener("COST_DETAIL_FINISH_BUTTON_PRESSED", OnUpgradeImmediate);
        Messenger.AddListener("UPDATED_DATA_USER_VEHICLES", OnVehiclesUpdated);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("COST_DETAIL_ACTION_BUTTON_PRESSED", OnUpgrade);
        Messenger.RemoveListener("COST_DETAIL_FINISH_BUTTON_PRESSED", OnUpgradeImmediate);
        Messenger.RemoveListener("UPDATED_DATA_USER_VEHICLES", OnVehiclesUpdated);

        // Only an owned vehicle whose pending name differs from its stored name is renamed; in
        // build mode there is no vehicle, and the name went to Build instead.
        if (userShipData && string.Compare(tempName, userShipData.Name) != 0)
        {
            Managers.Vehicle.RenameVehicle(userShipData.ID, tempName);
        }
    }

    private void OnVehiclesUpdated()
    {
        if (userShipData != null)
        {
            // Re-fetched by ID so the popup shows the updated record; Refresh then also replaces
            // any unsaved name edit with the stored name.
            userShipData = Managers.Vehicle.GetUserVehicle(userShipData.ID);
            Refresh();
        }
    }

    public void Populate(ServiceUserVehicleData userShipData, ReadOnlyCollection<ServiceUserVehicleData> shipList = null, bool allowNameEdit = true)
    {
        this.shipList = shipList;
        this.userShipData = userShipData;
        canEditName = allowNameEdit;


        Refresh();
    }

    private void Refresh()
    {
        if (userShipData == null)
        {
            RefreshForBuild();
            return;
        }

        ServiceVehicleDefinition shipDef = Managers.Vehicle.GetVehicle(userShipData.TypeID);

        ServiceVehicleLevelDefinition levelCurr = Managers.Vehicle.GetVehicleLevel(userShipData.Level);
        ServiceVehicleLevelDefinition levelNext = Managers.Vehicle.GetVehicleLevel(userShipData.Level + 1);

        CurrElement.Populate(levelCurr);
        NextElement.Populate(levelNext);

        if (ActionLabel != null)
        {
            ActionLabel.SetText(Localization.Lookup(LocalizationKeys.UPGRADE));
        }

        if (PrevShipButton != null && PrevShipButton.gameObject != null)
        {
            // Navigation needs at least two ships, so the buttons hide when the list is null,
            // empty or has a single entry.
            PrevShipButton.gameObject.SetActive((!shipList.IsNullOrEmpty() && shipList.Count > 1));
        }

        if (NextShipButton != null && NextShipButton.gameObject != null)
        {
            NextShipButton.gameObject.SetActive((!shipList.IsNullOrEmpty() && shipList.Count > 1));
        }

        if (EditNameButton != null && EditNameButton.gameObject != null)
        {
            EditNameButton.gameObject.SetActive(canEditName);
        }

        if (RandomNameButton != null && RandomNameButton.gameObject != null)
        {
            RandomNameButton.gameObject.SetActive(canEditName);
        }

        if (NameField != null)
        {
            NameField.interactable = canEditName;
        }

        ArtSlot.DestroyChildren();
        Managers.Vehicle.LoadModel(shipDef.Prefab, ArtSlot, true);
        // Resetting here means switching ships drops a name typed for the previous one, so
        // OnDisable renames only the ship shown last.
        tempName = userShipData.Name;
        RefreshName();
    }

    private void RefreshForBuild()
    {
        CurrElement.Populate(null);

        // Build mode always offers vehicle type 1 at level 1, with an empty current-level column.
        ServiceVehicleLevelDefinition levelNext = Managers.Vehicle.GetVehicleLevel(1);
        NextElement.Populate(levelNext);

        if (ActionLabel != null)
        {
            ActionLabel.SetText(Localization.Lookup(LocalizationKeys.BUILD));
        }

        if (PrevShipButton != null)
        {
            PrevShipButton.gameObject.SetActive(false);
        }

        if (NextShipButton != null)
        {
            NextShipButton.gameObject.SetActive(false);
        }

        ServiceVehicleDefinition shipDef = Managers.Vehicle.GetVehicle(1);
        ArtSlot.DestroyChildren();
        Managers.Vehicle.LoadModel(shipDef.Prefab, ArtSlot, true);
        RandomizeName();
    }

    public void NextShip()
    {
        if (!shipList.IsNullOrEmpty())
        {
            // Steps forward with wraparound: with 3 ships at index 2, (2 + 1) % 3 gives 0; a
            // vehicle not in the list has IndexOf -1 and lands on index 0.
            userShipData = shipList[(shipList.IndexOf(userShipData) + 1) % shipList.Count];
        }

        Refresh();
    }

    public void PrevShip()
    {
        if (!shipList.IsNullOrEmpty())
        {
            // Adding Count before subtracting 1 keeps the value non-negative for the modulo: at
            // index 0 of 3 ships, (0 + 3 - 1) % 3 gives 2.
            userShipData = shipList[(shipList.IndexOf(userShipData) + shipList.Count - 1) % shipList.Count];
        }

        Refresh();
    }

    public void OnUpgrade()
    {
        if (userShipData == null)
        {
            Managers.Vehicle.Build(tempName, 1);
        }
        else
        {
            Managers.Vehicle.Upgrade(userShipData.ID);
        }
        Popup.CloseAllPopups();
    }

    public void OnUpgradeImmediate()
    {
        if (userShipData == null)
        {
            Managers.Vehicle.BuildImmediate(tempName, 1);
        }
        else
        {
            Managers.Vehicle.UpgradeImmediate(userShipData.ID);
        }
        Popup.CloseAllPopups();
    }

    public void SetVehicleName(string name)
    {
        tempName = name;
    }

    void RefreshName()
    {
        NameField.text = tempName;
    }

    public void RandomizeName()
    {
        tempName = Managers.Vehicle.GetRandomName();
        RefreshName();
    }
}
