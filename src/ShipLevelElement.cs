/*
 * Fills one column of level details from a ServiceVehicleLevelDefinition: the level number, cargo
 * capacity, charge cap and cost. Given null, it shows dashes instead.
 */
using DorvaDex.Data;
using DorvaDex.Utility;
using DorvaDex.AbstractManagers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShipLevelElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    MelronoTextMeshPro LevelLabel;

    [SerializeField]
    MelronoTextMeshPro CargoLabel;

    [SerializeField]
    MelronoTextMeshPro ChargeLabel;

    [SerializeField]
    CostDetail Cost;

    /// <summary>
    /// Explicit interface implementation that hands back this component's own GameObject.
    /// </summary>
    GameObject IDataElement.gameObject { get { return base.gameObject; } }

    public void Populate(DataObject data)
    {
        if (data == null)
        {
            RefreshEmpty();
            return;
        }

        // Data that is not a level definition becomes null here, so the labels show 0 and the cost
        // is cleared rather than showing dashes.
        ServiceVehicleLevelDefinition level = data as ServiceVehicleLevelDefinition;

        if (LevelLabel != null)
        {
            LevelLabel.SetText(((bool)level ? level.Level : 0).ToString());
        }

        if (CargoLabel != null)
        {
            CargoLabel.SetText(((bool)level ? level.CargoCapacity : 0).ToString());
        }

        if (ChargeLabel != null)
        {
            ChargeLabel.SetText(((bool)level ? level.ChargeCap : 0).ToString());
        }

        if (Cost != null)
        {
            Cost.Populate(level == null ? null : level.Cost);
        }
    }

    private void RefreshEmpty()
    {
        if (LevelLabel != null)
        {
            // Dashes mark a column with no level, such as the current-level side in build mode.
            LevelLabel.SetText("-");
        }

        if (CargoLabel != null)
        {
            CargoLabel.SetText("---");
        }

        if (ChargeLabel != null)
        {
            ChargeLabel.SetText("---");
        }

        if (Cost != null)
        {
            Cost.Populate(null);
        }
    }
}
