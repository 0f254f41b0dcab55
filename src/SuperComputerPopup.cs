/*
 * Shows the name and description of hideout building 3 when the popup starts. OnClose closes it
 * through the SynapsePopup on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;

[BuildingPopup]
public class SuperComputerPopup : MonoBehaviour
{
    public TMPro.TextMeshProUGUI title;
    public TMPro.TextMeshProUGUI desc;

    public static string ResourcePath
    {
        get
        {
            return "Super Computer Popup";
        }
    }

    void Start()
    {
        ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(3);
        title.text = building.Name;
        desc.text = building.Desc;
    }

    public void OnClose()
    {
        GetComponent<SynapsePopup>().TriggerClosePopup();
    }
}
