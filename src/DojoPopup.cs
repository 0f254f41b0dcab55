/*
 * Shows the name and description of the building that Managers.Hideout.GetBuilding returns for ID
 * 1, and closes through the attached SynapsePopup.
 */
using UnityEngine;
using DorvaDex;
using TMPro;

[BuildingPopup]
public class DojoPopup : MonoBehaviour
{
	public TextMeshProUGUI title;
	public TextMeshProUGUI desc;

	public static string ResourcePath
	{
		get { return "Dojo Popup"; }
	}
	
	void Start()
	{
		ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(1);
		title.text = building.Name;
		desc.text = building.Desc;
	}
	
	public void OnClose()
	{
		GetComponent<SynapsePopup>().TriggerClosePopup();
	}
}
