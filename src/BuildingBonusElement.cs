/*
 * Shows one bonus row, made of an icon, a title and a value that may be changing. The row is
 * filled either from ready-made icon/value data or from a building count, which is first turned
 * into icon/value data once the building's art has loaded. Populate chooses the path by the
 * runtime type of the data, and every path ends in RefreshIconLabel, which writes to whichever
 * serialized UI fields are assigned. Any other data type clears the row.
 */
using DorvaDex.Data;
using DorvaDex.AbstractManagers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingBonusElement : MonoBehaviour, IDataElement
{
    [SerializeField] protected Image Icon;
    [SerializeField] protected SynTextMeshPro Label;
    [SerializeField] protected SynTextMeshPro TitleLabel;
    [SerializeField] protected GameObject ArrowImage;

    /// <summary>
	/// Populates the building bonus element with data.
	/// </summary>
	/// <param name="data"></param>
	public void Populate(DataObject data)
    {
        if (data is ServiceIconUpgradeValueLabelData) {
            RefreshIconLabel(data);
        }
        else if (data is ServiceBuildingCountData) {
            // The building definition is read now but used inside the callback, which runs once
            // the art asset has loaded.
            ServiceBuildingCountData buildable = data as ServiceBuildingCountData;
            ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(buildable.BuildingID);
            Managers.Hideout.LoadBuildingArtDefinition(buildable.BuildingID, art => {
                // Builds icon/value data from the building's art icon, a localized line formatted
                // with its name, and the last and current quantities as strings, so both paths
                // share one renderer.
                RefreshIconLabel(new ServiceIconUpgradeValueLabelData(
                    art.buildingIcon,
                    Localization.FormatLookup(LocalizationKeys.FMT_BUILDING_RESULTS_BUILDABLES, building.Name, string.Empty),
                    buildable.LastQuantity.ToString(),
                    buildable.Quantity.ToString(),
                    string.Empty));
            });
        }

        else {
            // Unknown data types are passed as null, which clears the row.
            RefreshIconLabel(null);
        }
    }

    /// <summary>
    /// Refreshs the icon label with the current data.
    /// </summary>
    /// <param name="data"></param>
    private void RefreshIconLabel(DataObject data)
    {
        // A failed cast gives null, so a null or wrongly typed argument both take the clearing
        // branch.
        ServiceIconUpgradeValueLabelData iconUpgradeValueLabelData = data as ServiceIconUpgradeValueLabelData;

        // Without icon/value data the row is cleared.
        if (iconUpgradeValueLabelData == null) {
            if (Icon) Icon.enabled = false;
            if (Label) Label.text = string.Empty;
            if (TitleLabel) TitleLabel.text = string.Empty;
            if (ArrowImage) ArrowImage.SetActive(false);
            return;
        }

        // If the icon data uses a sprite, populate it to the icon.
        if (Icon) {
            // A sprite supplied directly wins; otherwise the asset is loaded asynchronously with
            // its prefix, and the icon stays as it was until the sprite arrives.
            if (iconUpgradeValueLabelData.Icon != null) {
                Icon.sprite = iconUpgradeValueLabelData.Icon;
                Icon.enabled = true;
            }
            else if (iconUpgradeValueLabelData.Asset != null) {
                AssetUtils.Load<Sprite>(iconUpgradeValueLabelData.Asset, (Sprite sprite) => {
                    Icon.sprite = sprite;
                    Icon.enabled = true;
                }, iconUpgradeValueLabelData.AssetPrefix);
            }
            else {
                Icon.enabled = false;
            }
        }
        
        if (Label) {
            // Equal values show one plain number; otherwise both are shown with a sprite between
            // them, e.g. 2 and 3 become "2 <sprite=1> <color=green>3</color>".
            if (iconUpgradeValueLabelData.Value.Equals(iconUpgradeValueLabelData.NextValue)) {
                Label.text = iconUpgradeValueLabelData.Value;
            }
            else {
                Label.text = string.Format("{0} <sprite=1> <color=green>{1}</color>", iconUpgradeValueLabelData.Value, iconUpgradeValueLabelData.NextValue);
            }
        }

        if (TitleLabel) {
            TitleLabel.text = iconUpgradeValueLabelData.Title;
        }

        if (ArrowImage) {
            // The arrow is switched on here and is hidden only when the row is cleared.
            ArrowImage.SetActive(true);
        }
    }

	#region IDataElement
	/// <summary>
	/// Returns the properties' game object.
	/// </summary>
	GameObject IDataElement.gameObject {
        // Explicit implementation that gives IDataElement callers this component's own GameObject.
        get { return gameObject; }
    }
    #endregion
}
