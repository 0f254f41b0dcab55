/*
 * Represents one cell of the hideout grid and the room built in it. Populate stores the cell
 * record, looks up its building and calls Refresh. Refresh creates the HideoutRoom child once,
 * picks a visual slot in the room grid and reloads the art when the building or level changed.
 * Update runs every frame to drive construction progress, the upgrade effect, cooking progress and
 * hero training. Message listeners, held only while enabled, rerun refresh or hero loading.
 */
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HideoutSpace : MonoBehaviour, IHideoutSelectable, IDataElement
{
	[SerializeField] protected HideoutRoom Prefab;
	[SerializeField] protected Image SelectionReticle;
	[SerializeField] protected Image LevelStar;
	[SerializeField] protected TextMeshProUGUI LevelLabel;
	[SerializeField] protected GameObject ConstructionGroup;
	[SerializeField] protected Image ConstructionBar;
	[SerializeField] protected TextMeshProUGUI ConstructionLabel;
	[SerializeField] protected GameObject TrainingGroup;
	[SerializeField] protected Image trainingFill;
	[SerializeField] protected GameObject CookingGroup;
	[SerializeField] protected Image CookingFill;
	[SerializeField] protected GameObject UpgradeVFX;
	[SerializeField] protected TextMeshProUGUI UpgradeVFXText;
	[SerializeField] protected RoomsGrid roomGrid;
	public HideoutRoom interactable { get; private set; }
	public ServiceHideoutCellData Cell { get; private set; }
	public ServiceHideoutBuildingDefinition Building { get; private set; }
	public bool IsHighlighted { get; private set; }

	private void OnEnable()
	{
		Messenger<ServiceHideoutCellData>.AddListener("CELL_SELECTION_ATTEMPT", SelectionAttempt);
		Messenger.AddListener("UPDATED_DATA_TASKS", OnTasksUpdated);
		Messenger.AddListener("UPDATED_DATA_BUILDINGS", Refresh);
	}
	private void OnDisable()
	{
		Messenger<ServiceHideoutCellData>.RemoveListener("CELL_SELECTION_ATTEMPT", SelectionAttempt);
		Messenger.RemoveListener("UPDATED_DATA_TASKS", OnTasksUpdated);
		Messenger.RemoveListener("UPDATED_DATA_BUILDINGS", Refresh);
	}

	/// <summary>
	/// Ignores every category except hero assignment, where TaskID2 carries the unit to load.
	/// </summary>
	private void OnTasksUpdated()
	{
		var data = Managers.Task.GetAllTasks(null, Cell.CellID, null);
		foreach(var t in data)
		{
			switch(t.Category)
			{
				case ServiceTaskData.TaskType.HeroAssignment:
					HeroAssigned(t.TaskID2);
					continue;
			}
		}
	}

	/// <summary>
	/// Loads the hero model only when a task still exists, the current visual has a hero controller
	/// and no hero is loaded yet. Training then starts in the load callback.
	/// </summary>
	private void HeroAssigned(int unitID)
	{
		var task = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, Cell.CellID, unitID);

		if (task != null)
		{
			var hhc = _visual != null ? _visual.GetComponentInChildren<HideoutHeroController>() : null;
			if (hhc != null && !hhc.heroLoaded)
			{
				Managers.Card.LoadHeroModel(hhc.trainingPoint.gameObject, unitID, (h) =>
				{
					hhc.Train(h.gameObject);
					hhc.TrainingAction(true);
				});
			}
		}
	}

	/// <summary>
	/// Reacts only to a matching cell ID and only when not already highlighted, so repeated
	/// attempts do not rebroadcast.
	/// </summary>
	public void SelectionAttempt(ServiceHideoutCellData cellData)
	{
		if (Cell.CellID == cellData.CellID)
		{
			if (!IsHighlighted)
			{
				Messenger<HideoutSpace>.Broadcast("CELL_SELECTED", this);
			}
		}
	}

	private bool firstLoad = true;
	/// <summary>
	/// Both start at -1 so the first Refresh counts as a change.
	/// </summary>
	private int lastSpaceID = -1;
	private int lastLevel = -1;

	public void Populate(DataObject data)
	{
		Cell = (ServiceHideoutCellData)data;
		Building = Managers.Hideout.GetBuilding(Cell.BuildingID);
		// Seeds oldLevel only once. Update's level-rise effect therefore skips the starting level
		// but fires for later increases.
		if (firstLoad)
		{
			oldLevel = Cell.Level;
			firstLoad = false;
		}
		Refresh();
		var hero = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, Cell.CellID, null);
		if (hero != null)
		{
			HeroAssigned(hero.TaskID2);
		}
	}

	private void Refresh()
	{
		if (Cell == null) return;

		bool refreshVisual = lastSpaceID != Cell.BuildingID || lastLevel != Cell.Level;

		lastSpaceID = Cell.BuildingID;
		lastLevel = Cell.Level;

		if (LevelLabel != null)
		{
			LevelLabel.text = (Cell.Level).ToString();
		}

		if(LevelStar != null)
		{
			LevelStar.gameObject.SetActive(Cell.IsContructed);
		}

		if (SelectionReticle)
		{
			SelectionReticle.gameObject.SetActive(false);
		}

		// The room child is created once. Each Refresh resizes it, repopulates it and moves it to
		// sibling index 0, so it sits behind the space's other children.
		if (interactable == null)
		{
			interactable = AssetUtils.CreateChild(transform, Prefab, true, Vector2.zero);
		}
		if (interactable != null)
		{
			(interactable.gameObject.transform as RectTransform).sizeDelta = Vector2.zero;
			interactable.Populate(Cell);
			interactable.transform.SetSiblingIndex(0);
		}


		// Four cells per row: the column is ID mod 4 and the row is ID div 4, so cell 9 maps to
		// (1, 2).
		visualSlot = roomGrid.GetCell(Cell.CellID % 4, Cell.CellID / 4);


		if (refreshVisual)
		{
			AssetUtils.Load<HideoutSpaceArtDefinition>(Building.PrefabData, (HideoutSpaceArtDefinition def) =>
			{
				var prefab = def.GetPrefabFor(Cell.Level, Cell.Category);

				// Rebuilds only when there is no visual, when it sits in another slot, or when its
				// name does not start with the chosen prefab's name.
				if (_visual == null || _visual.parent != visualSlot || !_visual.name.StartsWith(prefab.name))
				{
					RefreshVisual(prefab, Building.ID);
				}
			},
			"Hideout/RoomData/");
		}
	}

	/// <summary>
	/// Clears the slot except a child named GarageDoor, whose animator is kept. Destroy takes
	/// effect at frame end, so counting children during the loop stays stable. The door shows for
	/// an id of 0 or more and opens only for an id above 0.
	/// </summary>
	protected virtual void RefreshVisual(Transform prefab, int id)
	{
		if (visualSlot != null)
		{
			for (int i = 0; i < visualSlot.childCount; i++)
			{
				if (visualSlot.GetChild(i).name == "GarageDoor")
				{
					garageDoor = visualSlot.GetChild(i).GetComponent<Animator>();
				}
				else
				{
					Destroy(visualSlot.GetChild(i).gameObject);
				}
			}
			if (garageDoor != null)
			{
				garageDoor.gameObject.SetActive(id >= 0);
			}

			if (prefab != null)
			{
				_visual = AssetUtils.CreateChild<Transform>(visualSlot, prefab);
				var hero = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, Cell.CellID, null);
				if (hero != null)
				{
					HeroAssigned(hero.TaskID2);
				}
				if (id > 0 && garageDoor != null)
				{
					garageDoor.SetTrigger("open");
				}

			}
		}
	}

	private Transform _visual;
	private Animator garageDoor;
	private int oldLevel;
	protected Transform visualSlot;
	private void Update()
	{

		ServiceTaskData task = Managers.Task.GetTask(t => { return t.Category == ServiceTaskData.TaskType.Construction && t.TaskID1 == Cell.CellID; });

		if (ConstructionGroup)
		{
			ConstructionGroup.SetActive(task != null && task.EndTime > GameTime.seconds);
		}
		if (ConstructionBar)
		{
			// Fills by the elapsed fraction. For example, start 100, end 200 and now 150 gives 1 -
			// 50/100 = 0.5.
			ConstructionBar.fillAmount = task == null ? 0 : 1 - (float)(task.EndTime - GameTime.seconds) / (task.EndTime - task.StartTime);
		}
		if (ConstructionLabel)
		{
			ConstructionLabel.text = FormatUtils.TimeDigital(task == null ? 0 : ((task.EndTime - GameTime.seconds)));
		}
		if (_visual && _visual.GetComponent<Animator>())
		{
			_visual.GetComponent<Animator>().SetBool("building", task != null && task.EndTime > GameTime.seconds);
		}
		// Reaching level 1 shows the completion text and later rises show the upgrade text. Either
		// way, the art is reloaded for the new level.
		if(oldLevel < Cell.Level)
		{
			if(Cell.Level > 1)
			{
				UpgradeVFXText.text = "UPGRADE!";
			}
			else
			{
				UpgradeVFXText.text = "COMPLETE!";
			}
			UpgradeVFX.GetComponent<Animator>().SetTrigger("hit");
			if (Building.PrefabData)
			{
				AssetUtils.Load<HideoutSpaceArtDefinition>(Building.PrefabData, (HideoutSpaceArtDefinition def) =>
				{
					RefreshVisual(def.GetPrefabFor(Cell.Level, Cell.Category), Building.ID);
				}, "Hideout/RoomData/");
			}
		}
		// Updated every frame so the effect fires once per level rise.
		oldLevel = Cell.Level;

		// long.MaxValue marks that nothing is cooking. maxCookTime starts at 1 so the fill never
		// divides by zero.
		long completeTime = long.MaxValue;
		long maxCookTime = 1;

		// Scans ovens only for building ID 2 and keeps the cooking oven that finishes first. For
		// example, ovens finishing at 500 and 300 yield 300 and that recipe's cook time.
		if (Cell.BuildingID == 2)
		{
			KitchenOvenData oven = null;
			for (int i = 0; i < Managers.Kitchen.Ovens.Count; i++)
			{
				oven = Managers.Kitchen.Ovens[i];
				if (oven.RecipeID > 0 && oven.StartCookTime > 0)
				{
					KitchenRecipe recipe = Managers.Kitchen.GetRecipe(oven.RecipeID);
					if (recipe.CookTime + oven.StartCookTime < completeTime)
					{
						maxCookTime = recipe.CookTime;
						completeTime = recipe.CookTime + oven.StartCookTime;
					}
				}
			}
		}

		if (CookingGroup)
		{
			if (CookingGroup.activeSelf != (completeTime != long.MaxValue && completeTime > GameTime.seconds))
			{
				CookingGroup.SetActive(completeTime != long.MaxValue && completeTime > GameTime.seconds);
			}
		}
		if(CookingFill)
		{
			// A cook time of 60 with 15 seconds left gives 1 - 15/60 = 0.75.
			CookingFill.fillAmount = 1 - ((float)(completeTime - GameTime.seconds)/maxCookTime);
		}
		
		RefreshTraining();
	}
	/// <summary>
	/// With a hero assignment task, the train animations run until the task's end time and the bar
	/// shows the elapsed fraction. Without one, a loaded hero is unloaded and its flag is cleared
	/// first.
	/// </summary>
	private void RefreshTraining()
	{
		var task = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, Cell.CellID, null);

		if (TrainingGroup && TrainingGroup.activeSelf != (task != null))
		{
			TrainingGroup.SetActive(task != null);
		}

		if (task != null)
		{
			HideoutHeroController hhc = _visual != null ? _visual.GetComponentInChildren<HideoutHeroController>() : null;
			if (hhc != null && hhc.trainingPoint != null && hhc.trainingPoint.gameObject != null)
			{
				if (hhc.trainingProp != null)
				{

					hhc.trainingProp.SetBool("train", task.EndTime > GameTime.seconds);
				}
				if (hhc.trainingPoint != null)
				{
					hhc.trainingPoint.gameObject.SetActive(true);
				}
				if (hhc.animator != null)
				{
					hhc.animator.SetBool("train", task.EndTime > GameTime.seconds);
				}
			}
			if (trainingFill)
			{
				trainingFill.fillAmount = 1 - ((float)(task.EndTime - GameTime.seconds) / (task.EndTime - task.StartTime));
			}
		}
		else
		{
			HideoutHeroController hhc = _visual != null ? _visual.GetComponentInChildren<HideoutHeroController>() : null;
			if (hhc != null)
			{
				if (hhc.heroLoaded)
				{
					hhc.heroLoaded = false;
					hhc.UnloadHero();
				}
			}
		}
	}

	/// <summary>
	/// Broadcasts even when already highlighted, unlike SelectionAttempt.
	/// </summary>
	public void OnTapped()
	{
		Messenger<HideoutSpace>.Broadcast("CELL_SELECTED", this);
	}

	/// <summary>
	/// Uses the same construction task lookup as Update and does nothing when none exists.
	/// </summary>
	public void SpeedUp()
	{
		var task = Managers.Task.GetTask(t => { return t.Category == ServiceTaskData.TaskType.Construction && t.TaskID1 == Cell.CellID; });

		if (task != null)
		{
			Managers.Hideout.SpeedUpConstruction(task);
		}
	}

	/// <summary>
	/// Forwarding lets generator rooms claim resources on selection. The reticle then follows
	/// IsHighlighted.
	/// </summary>
	public void OnHighlighted()
	{
		if (interactable)
		{
			interactable.OnHighlighted();
		}


		IsHighlighted = true;

		if (SelectionReticle)
		{
			SelectionReticle.gameObject.SetActive(IsHighlighted);
		}
	}
	public void OnDeselected()
	{
		if (interactable)
		{
			interactable.OnDeselected();
		}

		IsHighlighted = false;

		if (SelectionReticle)
		{
			SelectionReticle.gameObject.SetActive(IsHighlighted);
		}
	}

	GameObject IDataElement.gameObject => gameObject;
}
