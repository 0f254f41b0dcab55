/*
 * Lets the player choose and build a building for an empty hideout cell. Populate stores the cell;
 * Refresh re-reads it and the current selection from Managers.Hideout, lists the allowed buildings
 * and shows the selected building's level-one cost in CostPanel. The selection arrives as a
 * SELECTED_BUILDING_ELEMENT message. The cost panel's buttons, also sent as messages, build
 * normally or immediately and close the popup on success. Populate must run before any Refresh,
 * since Refresh reads cellData.CellID.
 */
using DorvaDex;
using UnityEngine;
using UnityEngine.UI;

[BuildingPopup]
public class EmptyRoomPopup : MonoBehaviour, IPopulateFromCell
{
	[SerializeField] private DataList BuildingList;
	[SerializeField] private CostDetail CostPanel;
	[SerializeField] ScrollRect BuildingListScrollRect;

	private ServiceHideoutCellData cellData;
	private ServiceHideoutBuildingDefinition selection;

	public static string ResourcePath
	{
		get { return "Empty Room Popup"; }
	}

	public void Populate(ServiceHideoutCellData cellData)
	{
		this.cellData = cellData;

		Refresh();
		
		if (BuildingListScrollRect)
		{
			BuildingListScrollRect.verticalNormalizedPosition = 1f;
		}
	}
	/// <summary>
	/// index is the 1-based position of goToId, or count if it is absent. The scroll position is 1
	/// for the first element and otherwise (count - index) / (count - 1): with count 5, index 3
	/// gives 0.5 and index 5 gives 0, the bottom. The index == 1 branch keeps count 1 from dividing
	/// by zero.
	/// </summary>
	public void Populate(ServiceHideoutCellData cellData, int goToId)
	{
		Populate(cellData);
		
		if (BuildingListScrollRect)
		{
			int count = BuildingList.Count;
			int index = 0;
			foreach (BuildingElement element in BuildingList.Elements)
			{
				index++;
				if (element.BuildingID == goToId)
				{
					break;
				}
			}

			if (index > 0
				&& count > 0)
			{
				BuildingListScrollRect.verticalNormalizedPosition = index == 1 ? 1f : (float)(count - index) / (float)(count - 1);
			}
		}
	}

	void OnEnable()
	{
		Messenger<ServiceHideoutBuildingDefinition>.AddListener("SELECTED_BUILDING_ELEMENT", SelectBuilding);

		Messenger.AddListener("UPDATED_DATA_INVENTORY", Refresh);
		Messenger.AddListener("UPDATED_DATA_BUILDINGS", Refresh);
		Messenger.AddListener("UPDATED_DATA_TASKS", Refresh);
		Messenger.AddListener("UPDATED_DATA_USER", Refresh);

		Messenger.AddListener("COST_DETAIL_ACTION_BUTTON_PRESSED", OnBuild);
		Messenger.AddListener("COST_DETAIL_FINISH_BUTTON_PRESSED", OnBuildImmediate);

		// Refresh needs cellData, so it waits for the first Populate.
		if (cellData != null)
		{
			Refresh();
		}
	}

	void OnDisable()
	{
		// Clearing the selection here means each opening starts with nothing selected and an empty
		// cost panel.
		selection = null;

		Messenger<ServiceHideoutBuildingDefinition>.RemoveListener("SELECTED_BUILDING_ELEMENT", SelectBuilding);

		Messenger.RemoveListener("UPDATED_DATA_INVENTORY", Refresh);
		Messenger.RemoveListener("UPDATED_DATA_BUILDINGS", Refresh);
		Messenger.RemoveListener("UPDATED_DATA_TASKS", Refresh);
		Messenger.RemoveListener("UPDATED_DATA_USER", Refresh);

		Messenger.RemoveListener("COST_DETAIL_ACTION_BUTTON_PRESSED", OnBuild);
		Messenger.RemoveListener("COST_DETAIL_FINISH_BUTTON_PRESSED", OnBuildImmediate);
	}

	private void Refresh()
	{
		// Re-reading keeps the cell and selection current after the data-update messages.
		cellData = Managers.Hideout.GetCell(cellData.CellID);
		if (selection != null)
		{
			selection = Managers.Hideout.GetBuilding(selection.ID);
		}

		// Populate the list with allowed buildings
		var buildingDefs = Managers.Hideout.Buildings.FindAll(
				(s) => s.ID > 0 &&
				       s.Category == cellData.Category &&
				       !s.Hidden && 
				       (Managers.Hideout.CanMultipleBeOwned(s.ID) || !Managers.Hideout.IsMaxOfBuildingOwned(s.ID))
				);

		if (BuildingList)
		{
			// Buildings at max ownership sort after the rest, then by ascending ID. Given the
			// filter above, only buildings that allow multiples can be at max here.
			buildingDefs.Sort((x, y) =>
			{
				int retVal = 0;

				bool xOwned = Managers.Hideout.IsMaxOfBuildingOwned(x.ID);
				bool yOwned = Managers.Hideout.IsMaxOfBuildingOwned(y.ID);
				retVal = (xOwned && yOwned) ? 0 : (xOwned ? 1 : (yOwned ? -1 : 0));

				if (retVal == 0)
				{
					retVal = x.ID.CompareTo(y.ID);
				}

				return retVal;
			});
			
			BuildingList.Populate(buildingDefs);
		}

		// Update states of activity
		if (selection != null)
		{
			// The cost shown is always that of level 1.
			ServiceBuildingUpgradeDefinition level = selection.GetLevel(1);
			if (CostPanel)
			{
				CostPanel.Populate(level.CostSet);
			}
		}
		else if (CostPanel)
		{
			CostPanel.Populate(null);
		}
	}

	public void OnBuild()
	{
		// Needs a selection; the popup closes only when the build reports success and otherwise
		// stays open.
		if (Managers.Hideout.BuildRoom(cellData.CellID, selection.ID))
		{
			Close();
		}
	}

	public void OnBuildImmediate()
	{
		if (Managers.Hideout.BuildRoomImmediately(cellData.CellID, selection.ID))
		{
			Close();
		}
	}

	private void Close()
	{
		SynapsePopup panel = GetComponent<SynapsePopup>();
		if (panel)
		{
			panel.TriggerClosePopup();
		}
	}

	private void SelectBuilding(ServiceHideoutBuildingDefinition building)
	{
		selection = building;
		Refresh();
	}
}
