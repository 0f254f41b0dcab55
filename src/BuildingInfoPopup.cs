using UnityEngine;

/// <summary>
/// MonoBehaviour used with the 'Building Info Popup' prefab that shows information related to a room's building.
/// </summary>
public class BuildingInfoPopup : MonoBehaviour, IPopulateFromCell
{
    [SerializeField] private BuildingElement element;

    /// <summary>
    /// Gets the resource path for the prefab.
    /// </summary>
    public static string ResourcePath {
        // This name must match the prefab's name under the Resources path used to load it.
        get { return "Building Info Popup"; }
    }

    /// <summary>
    /// Populates the properties with building and level data from a cell.
    /// </summary>
    /// <param name="cellData">Cell data used for populating</param>
    public void Populate(ServiceHideoutCellData cellData)
    {
        // All of the content comes from the shared BuildingElement; this popup only forwards the
        // cell to it.
        element.Populate(cellData);
    }
}
