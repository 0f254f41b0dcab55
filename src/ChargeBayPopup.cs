/*
 * Lets the player pick an equipment type and a quantity and start charging it, either normally or
 * immediately. While enabled it listens for the cost panel's two buttons and for equipment data
 * updates, and rebuilds the list and slider range on each update. Selecting an item shows its cost
 * and marks it in the list. The slider scales the cost, and either button sends the selection and
 * the slider value to the vehicle manager and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

using DorvaDex;

[BuildingPopup]
public class ChargeBayPopup : MonoBehaviour
{
	[SerializeField]
	private DataList Equipment;
	[SerializeField]
	private SynSlider QuantitySlider;
	[SerializeField]
	private CostDetail Cost;
	[SerializeField]
	private GameObject ChargeGroup;

	private ServiceUserVehicleData userVehicleData;
	private EquipmentElement selectedElement;

	public static string ResourcePath { get { return "Charging Station Popup"; } }

	private void OnEnable ()
	{
		Messenger.AddListener ("COST_DETAIL_ACTION_BUTTON_PRESSED", OnBuild);
		Messenger.AddListener ("COST_DETAIL_FINISH_BUTTON_PRESSED", OnBuildImmediate);
		Messenger.AddListener ("UPDATED_DATA_EQUIPMENT", Refresh);

		Refresh ();

		// Reapplies the stored selection after the list is rebuilt; with none stored, it clears
		// the cost, slider and highlights.
		OnEquipmentSelected (selectedElement);
	}

	private void OnDisable ()
	{
		Messenger.RemoveListener ("COST_DETAIL_ACTION_BUTTON_PRESSED", OnBuild);
		Messenger.RemoveListener ("COST_DETAIL_FINISH_BUTTON_PRESSED", OnBuildImmediate);
		Messenger.RemoveListener ("UPDATED_DATA_EQUIPMENT", Refresh);
	}

	private void Refresh ()
	{
		QuantitySlider.MinValue = 1;
		QuantitySlider.MaxValue = Managers.User.GetChargeCapacity ();

		if (Equipment == null)
			return;

		Equipment.Populate (Managers.Vehicle.VehicleEquipmentDefinitions);
	}

	public void OnEquipmentSelected (EquipmentElement selected)
	{
		if (selected == null)
		{
			selectedElement = null;
			if (QuantitySlider)
			{
				QuantitySlider.normalizedValue = 0;
			}

			if ((object)Cost != null)
				Cost.Populate (null);

			if ((object)ChargeGroup != null)
				ChargeGroup.SetActive (false);

			foreach (var item in Equipment.Elements)
			{
				var element = item as EquipmentElement;
				if (!(item is EquipmentElement))
					continue;
				element.OnSelected (false);
			}

			return;
		}

		// Choosing the same item again keeps the slider value and only refreshes the cost and
		// highlights; a new item resets the quantity to the slider minimum of 1.
		if (selectedElement == selected)
		{
			if ((object)Cost != null)
				Cost.Populate (selected.EquipmentDefinition.Cost);

			foreach (var item in Equipment.Elements)
			{
				var element = item as EquipmentElement;
				if (element == null)
					continue;
				element.OnSelected (selected == element);
			}
		}
		else
		{
			selectedElement = selected;

			QuantitySlider.Value = QuantitySlider.MinValue;

			if ((object)Cost != null)
				Cost.Populate (selectedElement.EquipmentDefinition.Cost);

			if ((object)ChargeGroup != null)
				ChargeGroup.SetActive (true);

			foreach (var item in Equipment.Elements)
			{
				var element = item as EquipmentElement;
				if (element == null)
					continue;
				element.OnSelected (selected == element);
			}
		}
	}

	public void OnSliderChanged (float value)
	{
		if (Cost == null)
			return;
		// The float slider value is truncated to a whole multiplier, so 2.9 becomes 2.
		Cost.SetMultiplier ((long)value);
	}

	private void OnBuild ()
	{
		Managers.Vehicle.CreateEquipmentCharge (selectedElement.EquipmentDefinition.ID, QuantitySlider.Value);
		Close ();
	}

	private void OnBuildImmediate ()
	{
		Managers.Vehicle.CreateEquipmentChargeImmediate (selectedElement.EquipmentDefinition.ID, QuantitySlider.Value);
		Close ();
	}

	private void Close ()
	{
		// Cleared so the next enable starts with nothing selected.
		selectedElement = null;
		var popup = GetComponent<SynapsePopup> ();
		if (popup == null)
			return;

		popup.TriggerClosePopup ();
	}
}
