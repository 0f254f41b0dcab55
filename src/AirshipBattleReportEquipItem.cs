/*
 * Shows one equipment entry of a battle report: the row hides itself when the item started with no
 * charge, otherwise it shows the item's name, icon, end/start charge and a fill bar of what
 * remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class AirshipBattleReportEquipItem : MonoBehaviour, IDataElement
{
	[SerializeField]
	private SynTextMeshPro nameLabel;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private SynTextMeshPro chargeLabel;
	[SerializeField]
	private Image fill;

	private ServiceUserVehicleEquipmentData EquipmentData;

	GameObject IDataElement.gameObject { get { return base.gameObject; } }

	public void Populate (DorvaDex.Data.DataObject data)
	{
		EquipmentData = data as ServiceUserVehicleEquipmentData;

		if (EquipmentData.StartCharge == 0)
		{
			gameObject.SetActive (false);
			return;
		}

		var definition = Managers.Vehicle.GetEquipment (EquipmentData.EquipmentID);

		nameLabel.text = definition.Name;

		AssetUtils.Load<Sprite> (definition.Icon, (Sprite sprite) => 
			{
				icon.sprite = sprite;
			}, "ItemIcons/");

		chargeLabel.text = EquipmentData.EndCharge + " / " + EquipmentData.StartCharge;
		// With EndCharge 3 and StartCharge 4 the fill is 0.75; the zero check above keeps this
		// from dividing by zero.
		fill.fillAmount = (float)EquipmentData.EndCharge / (float)EquipmentData.StartCharge;
	}
}
