/*
 * Panel describing the currently selected hideout space. Populate stores the selection and runs
 * Refresh once, which sets the labels, the icons and which buttons are shown. Update then
 * recomputes every frame which buttons are clickable, using the cell's construction task. Button
 * handlers open popups for the selected cell or navigate away. Deselection notifies the selection
 * and clears the panel. A null selection, cell or building blanks the dependent fields rather than
 * failing.
 */
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class HideoutSelectionUI : MonoBehaviour
{
	[SerializeField] private Image Icon;
	[SerializeField] private SynTextMeshPro NameLabel;
	[SerializeField] private SynTextMeshPro LevelLabel;
	[SerializeField] private GameObject LevelStar;
	[SerializeField] private Button InfoButton;
	[SerializeField] private Button UpgradeButton;
	[SerializeField] private Button SpecialtyButton;
	[SerializeField] private Image SpecialtyIcon;
	[SerializeField] private SynTextMeshPro SpecialtyLabel;
	[SerializeField] private Button ArenaButton;
	[SerializeField] private Button WorldsButton;
	[SerializeField] private Button ChampionButton;

	/// <summary>
	/// Null means nothing is selected, and every read checks for that first.
	/// </summary>
	private IHideoutSelectable selection;

	public void Populate(IHideoutSelectable highlightable)
	{
		selection = highlightable;
		Refresh();
	}

	private void Refresh()
	{
		if(NameLabel)
		{
			NameLabel.text = selection!=null && selection.Building != null ? selection.Building.Name : string.Empty;
		}
		if(LevelLabel)
		{
			LevelLabel.text = selection != null && selection.Cell != null && selection.Cell.IsContructed ? ((selection.Cell.Level).ToString()) : string.Empty;
		}
		if(LevelStar)
		{
			LevelStar.SetActive(selection != null && selection.Cell != null &&  selection.Cell.Level > 0);
		}
		if(UpgradeButton)
		{
			// Shown only for a constructed cell below its building's max level. At max level the
			// button is hidden rather than disabled.
			UpgradeButton.gameObject.SetActive(selection != null && selection.Cell != null && selection.Cell.IsContructed && selection.Cell.Level < selection.Building.MaxLevel);
		}
		// Loaded asynchronously from the ButtonIcons/ prefix. Without a sprite name, the previous
		// icon is left as it was.
		if(SpecialtyIcon && selection != null && selection.Building != null && selection.Building.PopupButtonSprite != null)
		{
			AssetUtils.Load<Sprite>(selection.Building.PopupButtonSprite,  (Sprite sprite) =>
			{
				SpecialtyIcon.sprite = sprite;
			}, "ButtonIcons/");
		}
		if (SpecialtyLabel)
		{
			SpecialtyLabel.text = selection != null && selection.Building != null ? (selection.Building.PopupButtonName) : string.Empty;
		}
		if (SpecialtyButton)
		{
			SpecialtyButton.gameObject.SetActive(selection != null && selection.Building != null && (selection.Building.PopupType != null));
		}
		if (ArenaButton)
		{
			ArenaButton.gameObject.SetActive(selection != null && selection.Building != null && selection.Building.IsArena);
		}
		if (ChampionButton)
		{
			ChampionButton.gameObject.SetActive(selection != null && selection.Building != null && selection.Building.IsChampionThrone);
		}
		if (WorldsButton)
		{
			WorldsButton.gameObject.SetActive(selection != null && selection.Building != null && selection.Building.IsRift);
		}
		if (Icon)
		{
			if (selection == null || selection.Building == null)
			{
				Icon.gameObject.SetActive(false);
			}
			else
			{
				// The icon stays in its previous state until this load calls back, then it is
				// shown.
				AssetUtils.Load<HideoutSpaceArtDefinition>(selection.Building.PrefabData, (HideoutSpaceArtDefinition def) =>
				{
					Icon.gameObject.SetActive(true);
					Icon.sprite = def.buildingIcon;
				}, "Hideout/RoomData/");
			}
		}
	}

	private void Update()
	{

		// Finds the first construction task whose TaskID1 is this cell's ID. The lookup runs again
		// every frame, so the buttons follow task progress.
		ServiceTaskData task = (selection != null && selection.Cell != null) ? Managers.Task.GetTask(t => { return t.Category == ServiceTaskData.TaskType.Construction && t.TaskID1 == selection.Cell.CellID; }) : null;

		if (InfoButton != null)
		{
			InfoButton.interactable = selection != null && selection.Cell != null;
		}
		if (UpgradeButton != null)
		{
			// Clickable when no construction task exists or when it has completed.
			UpgradeButton.interactable = (task == null || task.IsCompleted) && selection != null && selection.Cell != null && selection.Building != null && selection.Cell.Level <= selection.Building.MaxLevel;
		}
		if (SpecialtyButton != null)
		{
			// Enabled for a building whose popup is enabled. While a construction task exists, it
			// is enabled only once the cell reaches level 1, so a level 0 cell under construction
			// stays disabled.
			SpecialtyButton.interactable = selection != null && (task == null || ((selection.Cell != null && selection.Cell.Level >= 1))) && selection.Building != null && selection.Building.PopupEnabled;
		}
		if (ArenaButton != null)
		{
			ArenaButton.interactable = selection != null && selection.Cell != null && selection.Cell.IsContructed;
		}
	}

	/// <summary>
	/// Constructed cells open the info popup, and unconstructed ones fall through to the building's
	/// own popup.
	/// </summary>
	public void InfoSelected()
	{
		if(selection != null && selection.Cell != null)
		{
			if (selection.Cell.IsContructed)
			{
				BuildingInfoPopup popup = ResourcePopup.StaticLoadAndOpenPopup<BuildingInfoPopup>();
				if (popup)
				{
					popup.Populate(selection.Cell);
				}
			}
			else
			{
				OpenBuildingPopup();
			}
		}
	}
	public void UpgradeSelected()
	{
		if(selection != null && selection.Cell != null && selection.Cell.IsContructed)
		{
			BuildingUpgradePopup popup = ResourcePopup.StaticLoadAndOpenPopup<BuildingUpgradePopup>();
			if (popup)
			{
				popup.Populate(selection.Cell);
			}
		}
	}

	public void SpecialSelected()
	{
		OpenBuildingPopup();
	}

	public void ArenaSelected()
	{
		AppUtil.NavigateTo(NavigationType.Arena, null);
	}

	public void ChampionEditorSelected()
	{
		ChampionPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ChampionPopup>();
		if (popup)
		{
			popup.Populate(false, false, null);
		}
	}

	public void WorldsSelected()
	{
		Managers.Display.NavigateTo(TScreen.WorldMap, null);
	}

	/// <summary>
	/// The popup is opened first and populated afterwards, and only if it implements
	/// IPopulateFromCell. Nothing happens when the building has no popup type.
	/// </summary>
	private void OpenBuildingPopup()
	{
		if (selection != null && selection.Cell != null && selection.Building != null && selection.Building.PopupType != null)
		{
			SynapsePopup popup;
			IPopulateFromCell PopulatePopup = ResourcePopup.LoadPopup(selection.Building.PopupType, out popup) as IPopulateFromCell;
			Popup.OpenPopup(popup);
			if (PopulatePopup != null)
			{
				PopulatePopup.Populate(selection.Cell);
			}
		}
	}
	/// <summary>
	/// Notifies the old selection before clearing it, then Refresh blanks the panel.
	/// </summary>
	public void Deselection()
	{
		if(selection != null)
		{
			selection.OnDeselected();
		}
		selection = null;
		Refresh();
	}
}
