/*
 * Popup showing the player's PVP chests in a data list. On enable it fills the list from the
 * manager's current chests and subscribes to PVP_CHESTS_UPDATED so later updates repopulate it,
 * and disabling removes that subscription. A missing list reference skips population.
 */
using DorvaDex.Data;
using UnityEngine;

public class SafesPopup : MonoBehaviour 
{
    public static string ResourcePath
    {
        get 
        {
            return "Safes Popup";
        }
    }

    [Header("Inner References")]
    [SerializeField]
    private DataList pvpSafes;

    public void OnEnable()
    {
        this.PopulatePVPChests(Managers.Safes.ServerPVPChests);

        Messenger<System.Collections.Generic.List<ServiceUserChestData>>.AddListener("PVP_CHESTS_UPDATED", PopulatePVPChests);
    }

    public void OnDisable()
    {
        Messenger<System.Collections.Generic.List<ServiceUserChestData>>.RemoveListener("PVP_CHESTS_UPDATED", PopulatePVPChests);
    }

    public void PopulatePVPChests(System.Collections.Generic.List<ServiceUserChestData> pvpChests)
    {
        if(this.pvpSafes)
        {
            this.pvpSafes.Populate(pvpChests);
        }
    }
}
