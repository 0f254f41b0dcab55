/*
 * Renders one yard-list row from a VehicleYardSlotData passed to Populate. Populate stores the
 * slot and looks up the user vehicle for Idle and Tasked slots. When a vehicle is found it fills
 * the charge, cargo, status and timer labels, then sets the name, lock icon, empty marker and
 * stats panel by slot state. Update rewrites the timer label every frame from the stored slot and
 * vehicle, so Populate must run first for the row to show anything. VehicleYardPopup reads the
 * YardSlotData and UserVehicleData properties and the toggleButton field when a row is selected.
 */
using DorvaDex;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using SynRTL;
using TMPro;
using UnityEngine;

/// <summary>
/// One row in the yard list, filled from a VehicleYardSlotData; Locked, Buildable and construction
/// slots have no user vehicle behind them, so userVehicleData is null for those.
/// </summary>
public class UserVehicleElement : MonoBehaviour, IDataElement
{
   [SerializeField] private SynapsePopup parentPopup;
   [SerializeField] private SynTextMeshPro NameLabel;
   [SerializeField] private SynTextMeshPro StatusLabel;
   [SerializeField] private SynTextMeshPro TimerLabel;
   [SerializeField] private GameObject LockIcon;
   [SerializeField] private GameObject Empty;
   [SerializeField] private GameObject Stats;
   [SerializeField] private SynTextMeshPro ChargeLabel;
   [SerializeField] private SynTextMeshPro CargoLabel;

   /// <summary>
   /// Set only by Populate and null until it runs, which the null checks in Update allow for.
   /// </summary>
   VehicleYardSlotData yardSlotData;
   /// <summary>
   /// Null for Buildable and Locked slots and whenever the lookup finds nothing; Update and OnBuild
   /// read it between calls to Populate.
   /// </summary>
   ServiceUserVehicleData userVehicleData;

   /// <summary>
   /// Public so VehicleYardPopup can clear every row's toggle and then set one, which keeps a
   /// single row selected.
   /// </summary>
   public ToggleButton toggleButton;

   public VehicleYardSlotData YardSlotData
   {
      get
      { return yardSlotData; }
   }

   public ServiceUserVehicleData UserVehicleData
   {
      get { return userVehicleData; }
   }

   //---------------------------------------------------------
   public void Populate(DataObject data)
   {
      // Callers must pass a VehicleYardSlotData, because the as cast yields null for any other
      // type and State is read from the result straight away.
      yardSlotData = data as VehicleYardSlotData;

      // Only slots that hold a real vehicle look one up by ID; Buildable and Locked slots carry ID
      // 0, and so does a ship still under construction (Tasked), which has no vehicle yet.
      userVehicleData = yardSlotData.State != VehicleYardSlotData.VehicleYardSlotState.Buildable
          && yardSlotData.State != VehicleYardSlotData.VehicleYardSlotState.Locked ? Managers.Vehicle.GetUserVehicle(yardSlotData.ID) : null;
      // With no vehicle, the charge, cargo and timer labels keep whatever text they had before.
      if (userVehicleData != null)
      {
         ServiceVehicleLevelDefinition vehicleLevel = Managers.Vehicle.GetVehicleLevel(userVehicleData.Level);

         // Shown as current over cap, so 3 charge on a level whose ChargeCap is 10 reads "3/10".
         ChargeLabel.text = Managers.Vehicle.GetCurrentCharge(userVehicleData) + "/" + vehicleLevel.ChargeCap;
         CargoLabel.text = Managers.Vehicle.GetCurrentCargo(userVehicleData) + "/" + vehicleLevel.CargoCapacity;
         StatusLabel?.SetText(yardSlotData?.AssociatedTask?.Title); // show user vehicle status

         // A countdown shows only in launch mode while a return time is set and still ahead; for
         // example, ReturnTime 1000 at GameTime 940 formats 60 seconds.
         if (yardSlotData.InLaunchMode && userVehicleData.ReturnTime != 0 &&
             userVehicleData.ReturnTime > GameTime.seconds)
         {
            TimerLabel?.SetText(FormatUtils.TimeDigital(userVehicleData.ReturnTime - GameTime.seconds));
         }
         else
         {
            TimerLabel?.SetText(string.Empty);
         }
      }

      // Runs after the vehicle block, so the slot state has the last word on the lock icon, empty
      // marker and stats panel, and for Locked it also replaces the status and timer text.
      switch (yardSlotData.State)
      {
         case VehicleYardSlotData.VehicleYardSlotState.Locked:
            NameLabel?.SetText(Managers.Localization.Lookup(LocalizationKeys.LOCKED));
            StatusLabel?.SetText(yardSlotData?.lockedMessage);
            Empty?.SetActive(false);
            LockIcon.SetActive(true);
            TimerLabel?.SetText(string.Empty);
            Stats.SetActive(false);
            break;

         case VehicleYardSlotData.VehicleYardSlotState.Buildable:
            NameLabel?.SetText(Managers.Localization.Lookup(LocalizationKeys.EMPTY));
            Empty?.SetActive(true);
            LockIcon?.SetActive(false);
            Stats.SetActive(false);
            break;

         case VehicleYardSlotData.VehicleYardSlotState.Idle:
            NameLabel?.SetText(userVehicleData?.Name);
            Empty?.SetActive(false);
            LockIcon?.SetActive(false);
            Stats.SetActive(true);
            break;

         case VehicleYardSlotData.VehicleYardSlotState.Tasked:
            // The name is passed through localization; a Tasked slot with no vehicle shows the
            // construction title key instead.
            NameLabel?.SetText(Managers.Localization.Lookup(userVehicleData?.Name ?? LocalizationKeys.TASK_CONSTRUCTION_TITLE));
            LockIcon?.SetActive(false);
            Empty?.SetActive(false);
            Stats.SetActive(true);
            break;
      }
   }

   //---------------------------------------------------------
   private void Update()
   {
      // Each frame a slot with a task shows the time left until EndTime. The launch-mode block
      // below runs afterwards, so in launch mode its return countdown or blank text overwrites the
      // task countdown.
      if (yardSlotData?.AssociatedTask)
      {
         TimerLabel?.SetText(FormatUtils.TimeDigital(yardSlotData.AssociatedTask.EndTime - GameTime.seconds));
      }

      if (yardSlotData != null && yardSlotData.InLaunchMode)
      {
         if (userVehicleData != null && userVehicleData.ReturnTime != 0 && userVehicleData.ReturnTime > GameTime.seconds)
         {
            TimerLabel?.SetText(FormatUtils.TimeDigital(userVehicleData.ReturnTime - GameTime.seconds));
         }
         else
         {
            TimerLabel?.SetText(string.Empty);
         }
      }
   }

   //---------------------------------------------------------
   public void OnBuild()
   {
      var popup = ResourcePopup.StaticLoadAndOpenPopup<ShipDetailPopup>();
      // The full vehicle list is passed only when a vehicle exists, and the last argument is true
      // outside launch mode.
      popup?.Populate(userVehicleData, userVehicleData ? Managers.Vehicle.UserVehicles : null,
         !yardSlotData.InLaunchMode);
   }

   /// <summary>
   /// Explicit IDataElement member that exposes this component's GameObject to the list.
   /// </summary>
   GameObject IDataElement.gameObject
   {
      get { return gameObject; }
   }
}
