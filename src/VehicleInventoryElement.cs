/*
 * Drives one equipment row of the launch preparation popup. Populate takes an equipment
 * definition, loads its icon, and sets a slider that runs from zero up to the inventory count plus
 * the charge already on the ship, starting at that on-ship charge. Dragging re-reads the available
 * charge from LaunchPopup at drag start, clamps each change to it, and at drag end updates the
 * label and asks LaunchPopup to recalculate. The equipment update message refreshes the labels
 * only while the object is enabled.
 */
using DorvaDex.Data;
using SynRTL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VehicleInventoryElement : MonoBehaviour, IDataElement
{
   private ServiceVehicleEquipmentDefinition equipmentDef;

   [SerializeField] LaunchPrepPopup LaunchPopup;

   [SerializeField] private Image Icon;

   [SerializeField] private SynTextMeshPro TotalChargeLabel;
   [SerializeField] private SynTextMeshPro DescriptionLabel;
   [SerializeField] private SynTextMeshPro CurrentChargeLabel;
   [SerializeField] private SynSlider ChargeSlider;

   /// <summary>
   /// Charge already loaded on the ship for this equipment, taken from LaunchPopup in Populate.
   /// </summary>
   private long ChargeOnShip;
   /// <summary>
   /// The most the slider may reach; it is re-read at each drag start so that changes made on other
   /// rows count.
   /// </summary>
   private long chargeAvaliable;
   
   public long SliderValue
   {
      get
      {
         return (long)ChargeSlider.value;
      }
   }

   public int EquipmentID
   {
      get { return equipmentDef.ID; }
   }

   public int Charge
   {
      get
      {
         return (int) ChargeSlider.value;
      }
   }

   public float DPS
   {
      get
      {
         // Damage times slider charge divided by fire rate; for example, damage 5, charge 4 and
         // fire rate 2 give 10, while a fire rate of zero or below gives 0 and avoids the
         // division.
         return equipmentDef.GetFireRate() > 0 ? equipmentDef.GetDamage() * SliderValue / equipmentDef.GetFireRate() : 0;
      }
   }

   public float CargoCap
   {
      get
      {
         return equipmentDef.GetCargoCap();
      }
   }

   //---------------------------------------------------------
   public void OnEnable()
   {
      Messenger.AddListener("UPDATED_DATA_EQUIPMENT", Refresh);
   }

   //---------------------------------------------------------
   public void OnDisable()
   {
      Messenger.RemoveListener("UPDATED_DATA_EQUIPMENT", Refresh);
   }

   //---------------------------------------------------------
   public void Populate(DataObject data)
   {
      equipmentDef = data as ServiceVehicleEquipmentDefinition;
      AssetUtils.Load<Sprite>(equipmentDef.Icon, sprite => { Icon.sprite = sprite; }, "ItemIcons/");

      DescriptionLabel.text = equipmentDef.Name;
      ChargeOnShip = LaunchPopup.GetExistingCharge(equipmentDef.ID);
      chargeAvaliable = LaunchPopup.ChargeAvaliable(EquipmentID);
      ChargeSlider.MinValue = 0;
      // For example, 6 in inventory and 2 on the ship give a range of 0 to 8, starting at 2.
      ChargeSlider.MaxValue = Managers.Vehicle.GetNumEquipmentInInventory(equipmentDef.ID) + ChargeOnShip;
      ChargeSlider.Value = ChargeOnShip;
      Refresh();
   }

   //---------------------------------------------------------
   private void Refresh()
   {
      CurrentChargeLabel.text = ChargeSlider.Value.ToString();
      TotalChargeLabel.text = ChargeSlider.MaxValue.ToString();
   }

   //---------------------------------------------------------
   public void OnSliderBeginDrag()
   {
      chargeAvaliable = LaunchPopup.ChargeAvaliable(EquipmentID);
   }

   //---------------------------------------------------------
   public void OnSliderValueChanged()
   {
      // Clamps the value instead of rejecting the change, so the slider snaps back to the
      // available amount.
      if(ChargeSlider.Value > chargeAvaliable)
         ChargeSlider.Value = chargeAvaliable;
   }

   //---------------------------------------------------------
   public void OnSliderEndDrag()
   {
      CurrentChargeLabel.text = ChargeSlider.Value.ToString();
      LaunchPopup.RefreshCharge();
   }

   //---------------------------------------------------------
   GameObject IDataElement.gameObject
   {
      get { return gameObject; }
   }
}
