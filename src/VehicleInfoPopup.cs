/*
 * Shows a popup for one rift-map vehicle trip, with the vehicle name, destination and a
 * remaining-time countdown. Populate must run before the labels are filled. Each frame, Update
 * refreshes the countdown and closes the popup through the attached popup component once the
 * trip's end time has passed. Recall sends the vehicle home and closes.
 */
using SynciLib;
using DorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class VehicleInfoPopup : MonoBehaviour
{
    #region Inspector Fields

    [SerializeField]
    private SynTextMeshPro shipNameLabel;

    [SerializeField]
    private SynTextMeshPro destinationLabel;

    [SerializeField]
    private SynTextMeshPro timeLabel;

    [SerializeField]
    private GameObject ButtonGroup;

    #endregion

    #region Private Fields

    /// <summary>
    /// Only set by the RiftMapPath overload of Populate, and it is what recall uses.
    /// </summary>
    private RiftMapPath path;

    private RiftMapPathData pathData;

    #endregion

    #region Properties

    public static string ResourcePath
    {
        get { return "Vehicle Info Popup"; }
    }

    #endregion

    #region MonoBehavior

    private void Update()
    {
        // Both checks are skipped until Populate sets pathData. Remaining time is EndTime minus
        // game time, so EndTime 1000 at time 940 gives 60 seconds.
        if(pathData?.Vehicle)
        {
            timeLabel.text = FormatUtils.TimeDigital(pathData.EndTime - AbstractManagers.GameTime.seconds);
        }

        if(pathData != null && pathData.EndTime <= AbstractManagers.GameTime.seconds)
        {
            OnPathEndReached();
        }
    }

    #endregion

    #region Methods

    public void Populate(RiftMapPath vehiclePath)
    {
        path = vehiclePath;
        // Stores the path first, so that OnRecallTapped has it. The data overload alone leaves
        // path unchanged.
        Populate(path.PathData);
    }

    public void Populate(RiftMapPathData vehiclePathData)
    {
        pathData = vehiclePathData;

        ServiceVehicleDefinition vehicleData = Managers.Vehicle.GetVehicle(pathData.Vehicle.TypeID);

        shipNameLabel.text = vehicleData.Name;
        destinationLabel.text = AbstractManagers.Localization.Lookup($"Destination: {pathData.Destination}");
        timeLabel.text = FormatUtils.TimeDigital(pathData.EndTime - AbstractManagers.GameTime.seconds);

        if (ButtonGroup == null)
        {
            return;
        }

        // The buttons are hidden for a vehicle that is already returning.
        ButtonGroup.SetActive(!pathData.IsReturning);
    }

    public void OnRecallTapped()
    {
        Managers.RiftMap.RecallVehicleToHome(path);
        Close();
    }

    public void OnPathEndReached()
    {
        Close();
    }

    void Close()
    {
        SynapsePopup popup = gameObject.GetComponent<SynapsePopup>();
        if (popup)
            popup.TriggerClosePopup();
    }

    #endregion

}
