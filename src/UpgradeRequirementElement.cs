/*
 * Row in an upgrade requirement list showing either an item cost or a building level prerequisite.
 * Populate picks the path by the data's runtime type. Items compare the needed quantity with the
 * quantity owned; rooms compare the given level with the lowest existing level of that building.
 * An unmet requirement turns the text red and shows the X mark and a go-to button.
 */
using DorvaDex.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeRequirementElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    protected Image Icon;

    [SerializeField]
    protected TextMeshProUGUI Label;

    [SerializeField]
    protected TextMeshProUGUI Desc;

    [SerializeField]
    protected GameObject X;

    [SerializeField]
    protected Button GoToButton;

    public void Populate(DataObject data)
    {
        ServiceUserItemData itemData = data as ServiceUserItemData;
        ServiceHideoutCellData cellData = data as ServiceHideoutCellData;

        // Data of any other type leaves the row as it was.
        if (itemData != null)
        {
            PopulateItem(itemData);
        } else if (cellData != null)
        {
            PopulateSpace(cellData);
        } else
        {
            // move on
        }
    }

    private void PopulateItem(ServiceUserItemData reqItem)
    {
        var userItem = Managers.Inventory.GetUserItem(reqItem.ItemID);
        var item = Managers.Inventory.GetItem(reqItem.ItemID);
        bool hasEnough = reqItem.Quantity <= userItem.Quantity;

        // The icon is set inside the load callback, with the lookup under the "ItemIcons/" folder.
        AssetUtils.Load<Sprite>(item.icon, (Sprite sprite) =>
        {
            Icon.sprite = sprite;
        }, "ItemIcons/" );

        // Needing 10 and holding 4 gives "<color=red>4<color=white>/10"; with enough items the
        // first slot is empty and no red tag is added.
        Label.text = string.Format("{2}{1}<color=white>/{0}", reqItem.Quantity, userItem.Quantity, hasEnough ? string.Empty : "<color=red>");
        Desc.text = string.Empty;

        X.SetActive(!hasEnough);
        GoToButton.gameObject.SetActive(!hasEnough);
    }

    private void PopulateSpace(ServiceHideoutCellData cell)
    {
        var building = Managers.Hideout.GetBuilding(cell.BuildingID);
        List<ServiceHideoutCellData> list = Managers.Hideout.GetAllCells(c => { return c.BuildingID == cell.BuildingID; });
        // After sorting, the lowest existing level of this building comes first.
        list.Sort((x, y) => x.Level.CompareTo(y.Level));

        // With existing levels 2, 3 and 5, a level of 2 counts as met while 3 shows in red with
        // the X and button; with no cells at all it counts as unmet.
        bool lessThanMin = list.Count > 0 && cell.Level <= list[0].Level;

        AssetUtils.Load<HideoutSpaceArtDefinition>(building.PrefabData, (HideoutSpaceArtDefinition def) =>
        {
            Icon.sprite = def.buildingPortrait;
        }, "Hideout/RoomData/");

        Label.text = string.Format("{0}: lv {2}{1}", building.Name, cell.Level, lessThanMin ? string.Empty : "<color=red>");
        Desc.text = string.Empty;

        X.SetActive(!lessThanMin);
        GoToButton.gameObject.SetActive(!lessThanMin);
    }

    GameObject IDataElement.gameObject { get { return this.gameObject; } }
}
