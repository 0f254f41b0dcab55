/*
 * Builds the vehicle yard list and drives its action buttons. Populate makes one slot per user
 * vehicle: Tasked when a construction task's TaskID1 equals its ID, Idle otherwise. Outside launch
 * mode it also adds construction, buildable and locked slots, then fills the list and selects the
 * first row. OnShipSelected stores the chosen row and vehicle, which OnClaim, OnVeiwResults and
 * OnAction later act on, and picks a button state. Enabling the popup repopulates it and
 * subscribes to vehicle and task updates, so either message rebuilds the list.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaDex;
using DorvaDex.Data;
using SynRTL;
using TMPro;
using UnityEngine;
using ALF.GameDataSchema2;

[BuildingPopup]
public class VehicleYardPopup : MonoBehaviour
{
   [SerializeField] private SynTextMeshPro BannerText;
   [SerializeField] private DataList ShipList;
   [SerializeField] private Transform artslot;

   [SerializeField] GameObject ClaimGroup;
   [SerializeField] GameObject ViewResultsGroup;
   [SerializeField] SynTextMeshPro ViewResultsLabel;
   [SerializeField] SynTextMeshPro ClaimLabel;
   [SerializeField] GameObject LaunchGroup;
   [SerializeField] SynTextMeshPro LaunchLabel;

   /// <summary>
   /// Set by OnShipSelected; OnAction dereferences it, so a row must be selected before the action
   /// button is used.
   /// </summary>
   UserVehicleElement SelectedVehicle = null;
   /// <summary>
   /// Kept across rebuilds and handed to slots only in launch mode.
   /// </summary>
   ServiceRiftMapNode riftMapNode;
   /// <summary>
   /// Remembered so the parameterless Populate called by update messages rebuilds in the same mode,
   /// and so SetButtonState can hide the info group while launching.
   /// </summary>
   private bool isLaunchMode;
   ServiceUserVehicleData userVehicleData;

   /// <summary>
   /// Chooses which of the claim, results and launch groups SetButtonState shows for the selected
   /// row.
   /// </summary>
   enum ButtonState
   {
      None,
      Info,
      Launch,
      View,
      Claim
   }

   //---------------------------------------------------------
   public static string ResourcePath
   {
      get { return "Vehicle Yard Popup"; }
   }

   void OnEnable()
   {
      // Populate runs before the listeners are added, so the list is built once on enable and
      // again on every vehicle or task update.
      Populate();
      Messenger.AddListener("UPDATED_DATA_USER_VEHICLES", Populate);
      Messenger.AddListener("UPDATED_DATA_TASKS", Populate);
   }

   void OnDisable()
   {
      Messenger.RemoveListener("UPDATED_DATA_USER_VEHICLES", Populate);
      Messenger.RemoveListener("UPDATED_DATA_TASKS", Populate);
   }

   //---------------------------------------------------------
   public void Populate()
   {
      Populate(isLaunchMode);
   }

   //---------------------------------------------------------
   public void Populate(bool isLaunchMode)
   {
      // Stored first so that the parameterless overload and SetButtonState see the mode of this
      // build.
      this.isLaunchMode = isLaunchMode;
      BannerText.text = (isLaunchMode) ? Managers.Localization.Lookup(LocalizationKeys.LAUNCH) : Managers.Localization.Lookup(LocalizationKeys.INFO);
      List<VehicleYardSlotData> slotData = new List<VehicleYardSlotData>();

      foreach (ServiceUserVehicleData vehicle in Managers.Vehicle.UserVehicles)
      {
         ServiceTaskData associatedTask = VehicleYardSlotData.GetAssociatedTask(vehicle.ID);
         
         slotData.Add(new VehicleYardSlotData
         {
            InLaunchMode = isLaunchMode,
            AssociatedNode = (isLaunchMode && riftMapNode) ? riftMapNode : null,
            ID = vehicle.ID,
            AssociatedTask = associatedTask,
            State = associatedTask == null ? VehicleYardSlotData.VehicleYardSlotState.Idle : VehicleYardSlotData.VehicleYardSlotState.Tasked
         });
      }

      // Only the info view lists construction, buildable and locked slots; launch mode lists
      // existing vehicles only.
      if (!isLaunchMode)
      {
         // Starts as the number of owned vehicles.
         int x = slotData.Count;
         
         foreach (ServiceTaskData task in Managers.Task.GetAllTasks(ServiceTaskData.TaskType.VehicleConstruction))
         {
            // A construction task adds a slot only when its TaskID1 is above the owned count; with
            // 2 vehicles, tasks whose TaskID1 is 3 or more each add a slot, and tasks with 1 or 2
            // add none.
            if (task.TaskID1 > x)
            {
               slotData.Add(new VehicleYardSlotData
               {
                  InLaunchMode = false,
                  AssociatedNode = null,
                  ID = 0,
                  AssociatedTask = task,
                  State = VehicleYardSlotData.VehicleYardSlotState.Tasked
               });
            }
         }

         // Recounted so that buildable slots fill the gap up to VehiclesBuildable; for example, 3
         // slots with 5 buildable adds 2.
         x = slotData.Count;

         for (; x < Managers.Vehicle.VehiclesBuildable; x++)
         {
            slotData.Add(new VehicleYardSlotData
            {
               InLaunchMode = false,
               AssociatedNode = null,
               ID = 0,
               State = VehicleYardSlotData.VehicleYardSlotState.Buildable
            });
         }
          
         // Building 301 is read both as a definition and as placed cells, and only the first
         // matching cell's level is used.
         ServiceHideoutBuildingDefinition vehicleYardFullDef = Managers.Hideout.GetBuilding(301) ;
         List<ServiceHideoutCellData> cellData = Managers.Hideout.GetAllCells(cell => cell.BuildingID == 301);
         ServiceHideoutCellData vehicleYardCellData = cellData.IsNullOrEmpty()? null : cellData[0];

         if (vehicleYardFullDef && vehicleYardCellData)
         {
            ServiceBuildingUpgradeDefinition vehicleUpgradeDef = null;
               
            // Walks from the current level to MaxLevel and adds at most one locked slot per level,
            // labelled with that level, whenever its buildable count exceeds x. For example, x 5
            // with levels allowing 6, 6 and 8 adds slots at the first and third levels and ends
            // with x at 7.
            for (int i = vehicleYardCellData.Level; i <= vehicleYardFullDef.MaxLevel; i++)
            {
               vehicleUpgradeDef = vehicleYardFullDef.GetLevel(i);

               if (vehicleUpgradeDef && vehicleUpgradeDef.VehicleNumBuildable > x)
               {
                  slotData.Add(new VehicleYardSlotData
                  {
                     InLaunchMode = false,
                     AssociatedNode = null,
                     ID = 0,
                     State = VehicleYardSlotData.VehicleYardSlotState.Locked,
                     lockedMessage = Managers.Localization.FormatLookup(LocalizationKeys.FMT_UNLOCKS_AT_LEVEL_val, i)
                  });

                  x++;
               }
            }
         }
      }

      ShipList.Populate(slotData);

      // The first row, if there is one, is always selected after a rebuild.
      if (ShipList.Elements.Count > 0)
      {
         OnShipSelected(ShipList.Elements[0] as UserVehicleElement);
      }
   }


   //---------------------------------------------------------
   public void OnShipSelected(UserVehicleElement selectedShip)
   {
      SelectedVehicle = selectedShip;
      userVehicleData = SelectedVehicle.UserVehicleData;

      // Only Idle rows get action buttons, and Locked, Buildable and Tasked rows get none.
      if (SelectedVehicle.YardSlotData.State == VehicleYardSlotData.VehicleYardSlotState.Idle)
      {
            // No buttons show while a ship with new results is still out. Once it is back, ships
            // with cargo get Claim and the others get View, and ships without new results get
            // Launch in launch mode or Info otherwise.
            if (userVehicleData == null ||
               (userVehicleData.HasNewBattleResults && userVehicleData.ReturnTime > GameTime.seconds))
            {
               SetButtonState(ButtonState.None);
            }
            else
               if (userVehicleData.HasNewBattleResults)
               {
                  SetButtonState(userVehicleData.HasCargo ? ButtonState.Claim : ButtonState.View);
               }
               else
               {
                  SetButtonState(SelectedVehicle.YardSlotData.InLaunchMode ? ButtonState.Launch : ButtonState.Info);
               }
      }
      else
      {
         SetButtonState(ButtonState.None);
      }

      // Clearing every toggle before setting this one leaves exactly one row selected. The model
      // reloads only when the row was not already selected.
      if (!selectedShip.toggleButton.IsSelected)
      {
         ShipList.ForEachElement((IDataElement ele) =>
         {
            UserVehicleElement vehicle = ele as UserVehicleElement;
            vehicle.toggleButton.SetSelected(false);
         }, false);
         SelectedVehicle.toggleButton.SetSelected(true);

         // Emptied before loading, so a slot with no vehicle leaves the art slot blank.
         AssetUtils.DestroyChildren(artslot, true);
         
         if (userVehicleData)
         {
            Managers.Vehicle.LoadModel(Managers.Vehicle.GetVehicle(userVehicleData.TypeID).Prefab, artslot, true);
         }
      }
   }

   //---------------------------------------------------------
   public void OnClaim()
   {
      // Does nothing unless the selected vehicle has new battle results.
      if (userVehicleData.HasNewBattleResults)
      {
         // The reply refreshes the ships, which rebuilds the list and selects its first row, so
         // the claimed ship is kept here.
         ServiceUserVehicleData claimed = userVehicleData;
         StartCoroutine(ServerAPI.ClaimVehicleCargo(claimed.ID.ToString(), response =>
         {
            Managers.Vehicle.CollectCargo(claimed);
            Managers.Vehicle.LoadBattle(response);
         }));
      }
   }

   //---------------------------------------------------------
   public void OnVeiwResults()
   {
      // Sends the same claim request as OnClaim without its results check, but the reply goes to
      // OnBattleLoaded and then into a results popup.
      ServiceUserVehicleData claimed = userVehicleData;
      StartCoroutine(ServerAPI.ClaimVehicleCargo(claimed.ID.ToString(), response =>
      {
         Managers.Vehicle.CollectCargo(claimed);
         Managers.Vehicle.OnBattleLoaded(response);
         BattleResultsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<BattleResultsPopup>();

         if (popup)
         {
            // CombatData is read only after OnBattleLoaded has processed the reply.
            popup.Populate(Managers.Vehicle.CombatData);
         }
      }));
   }

   //---------------------------------------------------------
   public void OnAction()
   {
      // if body selected and launch mode, then launch
      if (SelectedVehicle.YardSlotData && SelectedVehicle.YardSlotData.InLaunchMode && SelectedVehicle.YardSlotData.AssociatedNode)
      {
         // Launch needs a slot in launch mode with a map node, which PopulateForLaunch supplies;
         // the yard popup closes once preparation opens.
         LaunchPrepPopup launchPrepPopup = ResourcePopup.StaticLoadAndOpenPopup<LaunchPrepPopup>();
         launchPrepPopup?.Populate(SelectedVehicle.YardSlotData);
         GetComponent<SynapsePopup>().TriggerClosePopup();
      }
      else
      {
         // Every other case opens ship details, with the same arguments that
         // UserVehicleElement.OnBuild passes.
         var popup = ResourcePopup.StaticLoadAndOpenPopup<ShipDetailPopup>();
         popup?.Populate(userVehicleData, userVehicleData ? Managers.Vehicle.UserVehicles : null, !SelectedVehicle.YardSlotData.InLaunchMode);
      }
   }

   //---------------------------------------------------------
   public void PopulateForLaunch(ServiceRiftMapNode outpost)
   {
      // The node must be stored before Populate(true) so that the launch slots pick it up.
      riftMapNode = outpost;
      Populate(true);
   }

   /// <summary>
   /// Each state sets every group it uses. View and Claim differ only in the claim label, and both
   /// hide the info group while in launch mode.
   /// </summary>
   void SetButtonState(ButtonState state)
   {
      switch (state)
      {
         case ButtonState.Info:
            ClaimGroup.SetActive(false);
            ViewResultsGroup.SetActive(false);
            LaunchLabel.text = Managers.Localization.Lookup(LocalizationKeys.INFO);
            LaunchGroup.SetActive(true);
            break;
         case ButtonState.Launch:
            ClaimGroup.SetActive(false);
            ViewResultsGroup.SetActive(false);
            LaunchLabel.text = Managers.Localization.Lookup(LocalizationKeys.LAUNCH);
            LaunchGroup.SetActive(true);
            break;
         case ButtonState.View:
            ClaimLabel.text = Managers.Localization.Lookup(LocalizationKeys.VIEW_BATTLE);
            ClaimGroup.SetActive(true);
            ViewResultsGroup.SetActive(true);
            LaunchLabel.text = Managers.Localization.Lookup(LocalizationKeys.INFO);
            LaunchGroup.SetActive(!isLaunchMode);
            break;
         case ButtonState.Claim:
            ClaimLabel.text = Managers.Localization.Lookup(LocalizationKeys.CLAIM);
            ClaimGroup.SetActive(true);
            ViewResultsGroup.SetActive(true);
            LaunchLabel.text = Managers.Localization.Lookup(LocalizationKeys.INFO);
            LaunchGroup.SetActive(!isLaunchMode);
            break;
         // None hides all three groups and leaves the labels as they were.
         case ButtonState.None:
            ViewResultsGroup.SetActive(false);
            ClaimGroup.SetActive(false);
            LaunchGroup.SetActive(false);
            break;
      }
   }
}
