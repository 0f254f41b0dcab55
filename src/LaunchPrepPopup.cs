/*
 * Prepares a vehicle for launch. Populate looks up the user vehicle for the yard slot and its type
 * and level definitions, then fills the header and capacity labels. RefreshEquipment lists each
 * equipment definition the player holds in inventory or already has charged on the vehicle.
 * RefreshCharge then sums slider value, DPS and cargo capacity across the list elements to update
 * the totals. OnLaunchTapped does one of three things: it points to a charging-station
 * requirement, sends the loadout and the vehicle, or shows a message. Populate must run first,
 * because the other methods read vehicleData, vehicleLevelDef and the list it fills.
 */
using System;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class LaunchPrepPopup : MonoBehaviour
{
	[SerializeField]
	private SynTextMeshPro ShipName;
	[SerializeField]
	private Image ShipPortrait;
	[SerializeField]
	private DataList EquipmentList;
	[SerializeField]
	private SynTextMeshPro DamgeLabel;
	[SerializeField]
	private SynTextMeshPro ChargeCapacity;
	[SerializeField]
	private SynTextMeshPro ChargeCurrent;
	[SerializeField]
	private SynTextMeshPro ResourceCapacity;
	[SerializeField]
	private SynTextMeshPro TimeToDestination;
	[SerializeField]
	private SynTextMeshPro ButtonText;
	[SerializeField]
	private GameObject NoChargeMessage;
	
	public static string ResourcePath { get { return "Launch Prep Popup"; } }
	
	private VehicleYardSlotData 	yardSlotData;
	private ServiceUserVehicleData 	vehicleData;
	private ServiceVehicleLevelDefinition vehicleLevelDef;
	
	/// <summary>
	/// Sum of element slider values from the last RefreshCharge; OnLaunchTapped launches only when
	/// it is above zero.
	/// </summary>
	private long currentTotal;
	/// <summary>
	/// Level cargo capacity without equipment; RefreshCharge adds the elements' cargo bonus to this
	/// base each time instead of accumulating onto the label.
	/// </summary>
	private long baseCargoCap;
	
	/// <summary>
	/// True when no equipment type qualifies for the list; it starts true, so a tap before Populate
	/// takes the charging-station path.
	/// </summary>
	private bool noCharge = true;

	public void Populate(VehicleYardSlotData yardSlot)
	{
		yardSlotData = yardSlot;
		// The yard slot ID is used as the user vehicle ID, and the type and level definitions are
		// then read from that vehicle.
		vehicleData = Managers.Vehicle.GetUserVehicle(yardSlotData.ID);
		ServiceVehicleDefinition baseVehicleDef = Managers.Vehicle.GetVehicle(vehicleData.TypeID);
		vehicleLevelDef = Managers.Vehicle.GetVehicleLevel(vehicleData.Level);
		
		// Populate header
		AssetUtils.Load<Sprite>(baseVehicleDef.Icon, sprite => {
			// The portrait is replaced only when the load yields a sprite; otherwise the previous
			// sprite stays.
			if (sprite)
			{
				ShipPortrait.sprite = sprite;	
			}
		});
		
		ShipName.text = vehicleData.Name;		
		
		// Populate details
		ChargeCurrent.text 			= GetTotalExistingCharge().ToString();
		TimeToDestination.text 		= FormatUtils.TimeDigital(Managers.RiftMap.GetTimeToNode(yardSlotData.AssociatedNode));
		ChargeCapacity.text			= string.Format("/ {0}", vehicleLevelDef.ChargeCap);
		
		baseCargoCap 					= vehicleLevelDef.CargoCapacity;
		ResourceCapacity.text 			= baseCargoCap.ToString();
		
		RefreshEquipment();
	}
	
	
	private void RefreshEquipment()
	{
		List<ServiceVehicleEquipmentDefinition> equipDefs = new List<ServiceVehicleEquipmentDefinition>();
		
		foreach(ServiceVehicleEquipmentDefinition eDef in Managers.Vehicle.VehicleEquipmentDefinitions)
		{
			// A type is listed when inventory count plus charge already loaded is positive, so
			// loaded equipment shows even with none in inventory: 0 held plus 5 loaded gives 5, so
			// it is listed.
			if (Managers.Vehicle.GetNumEquipmentInInventory(eDef.ID) + GetExistingCharge(eDef.ID) > 0)
			{
				equipDefs.Add(eDef);	
			}			
		}
		
		// noCharge is true only when no equipment definition passed the check above.
		noCharge = equipDefs.IsNullOrEmpty();
		
		EquipmentList.Populate(equipDefs);
		
		ButtonText.color = noCharge ? Color.white : Color.red;
		
		if (NoChargeMessage != null)
		{
			NoChargeMessage.SetActive(noCharge);
		}
		
		// Totals are recomputed after repopulating so the labels match the new elements.
		RefreshCharge();
	}

	public void RefreshCharge()
	{
		currentTotal = 0;
		
		float damage = 0;
		float addedCargoCap = 0f;
		// Every element is cast to VehicleInventoryElement, so the list is expected to hold only
		// that type.
		EquipmentList.ForEachElement((ele) => {
			VehicleInventoryElement vieEle  = ele as VehicleInventoryElement;
			currentTotal	+= vieEle.SliderValue;
			damage 			+= vieEle.DPS;
			addedCargoCap 	+= vieEle.CargoCap;
		});
		
		// The DPS sum is rounded to two decimals, for example 3.14159 shows as 3.14.
		DamgeLabel.text = Math.Round(damage, 2).ToString();
		// The cast drops the fractional cargo bonus: base 100 plus 2.7 shows 102.
		ResourceCapacity.text = (baseCargoCap + (long)addedCargoCap).ToString();
		// Replaces the loadout charge that Populate showed with the current slider sum.
		ChargeCurrent.text 	= currentTotal.ToString();
		
		// The button turns red when no slider holds any charge.
		ButtonText.color = currentTotal > 0 ? Color.white : Color.red;
	}
	
	public long GetTotalExistingCharge()
	{
		long total = 0;
		// Sums, over the loadout entries, the charge GetExistingCharge finds for each entry's
		// equipment ID.
		foreach(ServiceUserVehicleEquipmentData equipData in vehicleData.Loadout)
		{
			total += GetExistingCharge(equipData.EquipmentID);			
		}
		
		return total;
	}	
	
	public long GetExistingCharge(int equipmentID)
	{
		ServiceUserVehicleEquipmentData equipData = vehicleData.Loadout.Find(e => e.EquipmentID == equipmentID);
		// Returns 0 when the vehicle has no loadout entry for this equipment ID.
		return equipData ? equipData.CurrentCharge : 0;
	}
	
	public long ChargeAvaliable(int equipmentID)
	{
		long total = 0;
		EquipmentList.ForEachElement((ele) => 
		{
			VehicleInventoryElement vieEle = ele as VehicleInventoryElement;
			
			// The asking element's own slider is excluded so it does not lower its own limit: cap
			// 100 with other sliders at 30 and 20 returns 50.
			if (vieEle.EquipmentID != equipmentID)
			{
				total += vieEle.SliderValue;
			}
		});
		
		return vehicleLevelDef.ChargeCap - total;
	}

	
	public void OnLaunchTapped()
	{		
		// With no equipment at all, the confirm popup shows a requirement of one charging station
		// building instead of launching.
		if (noCharge)
		{
			ConfirmPopup confirmPopup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
			if (confirmPopup)
			{
				ServiceBuildRequirementDefinition requirement = new ServiceBuildRequirementDefinition(Managers.Hideout.GetChargingStationBuilding().ID, 1);				
				confirmPopup.PopulateRequirementAction(new ServiceCostRequirementSetData(requirement));
			}
		}
		else if (currentTotal > 0)
		{
			// Maps equipment ID to the element's Charge; if an ID repeats, the last element's
			// value wins.
			Dictionary<int,int> loadout = new Dictionary<int,int>();
			EquipmentList.ForEachElement((ele) => 
			{
				VehicleInventoryElement vieEle = ele as VehicleInventoryElement;
				loadout[vieEle.EquipmentID] =  vieEle.Charge;
			});
			
			// The vehicle is sent to the slot's node only in the server callback, after the
			// loadout request has answered.
			Managers.Vehicle.SetLoadout(vehicleData.ID, loadout, jsonResponse =>
			{
				Managers.RiftMap.SendVehicleToOutpost(yardSlotData.ID, yardSlotData.AssociatedNode);
			});

			// Closes at once, without waiting for the server response.
			this.Close();
		}
		else
		{
			// Reached when equipment is listed but every slider sum is zero.
			MessagePopup messagePopup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();
			if (messagePopup != null)
				messagePopup.ShowMessage("No Charge", "You must put equipment charge on a ship to launch it.", AbstractManagers.Localization.Lookup(LocalizationKeys.OK));
		}
	}

	public void GoToChargingStation()
	{
		ServiceBuildRequirementDefinition requirement = new ServiceBuildRequirementDefinition(Managers.Hideout.GetChargingStationBuilding().ID, 1);
		ServiceCostRequirementSetData costData = new ServiceCostRequirementSetData(requirement);
		// Builds the same one-building requirement as the launch path and navigates to whatever
		// part of it is unmet.
		costData.NavigateToFirstUnmetRequirement();
	}
	
	private void Close()
	{
		// Closing goes through the SynapsePopup on this GameObject; without one, nothing happens.
		SynapsePopup parentPopup = this.gameObject.GetComponent<SynapsePopup>();
		if (parentPopup)
		{
			parentPopup.TriggerClosePopup();
		}
	}
}
