/*
 * Routes the player from a quest, research or building requirement to the screen or popup where it
 * can be acted on. Quest dispatches on the quest type: some cases navigate or open a popup at
 * once, often passing a callback to NavigateTo, while building and research requests run as
 * coroutines that wait for the Hideout screen, pick a target cell and open a build, upgrade or
 * research popup. The coroutines share the single goToRoutine handle, so starting one cancels the
 * previous one. A scene-change message stops all coroutines, but only while the Hideout is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DorvaDex;
using DorvaDex.Actions;
using DorvaDex.Data;

using UnityEngine;

public class GoToManager : AbstractManager
{
	/// <summary>
	/// Handle of the pending go-to coroutine; BuildingRequirement, ResearchRequirement and Building
	/// each stop it before starting their own, so only the latest request proceeds.
	/// </summary>
	private Coroutine goToRoutine;

	#region lifecycle
	private void OnEnable()
	{
		Messenger.AddListener("PREPARING_SCENE_CHANGE", Stop);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("PREPARING_SCENE_CHANGE", Stop);
	}

	/// <summary>
	/// Cancels pending go-to coroutines before a scene change only when the current screen is the
	/// Hideout; on any other screen they keep running.
	/// </summary>
	private void Stop()
	{
		if (Managers.Display.CurrentScreen == TScreen.Hideout)
		{
			StopAllCoroutines();
		}
	}
	#endregion

	#region tutorial requirements
	/// <summary>
	/// Returns false only for QUEST_TYPE_QUESTS; every other type, including misc and unrecognised
	/// ones, returns true whether or not anything was opened.
	/// </summary>
	public bool Quest(ServiceQuestData quest)
	{
		bool result = true;

		switch (quest.Type)
		{
			case ServiceQuestData.QUEST_TYPE_BUILDINGS:
			{
				if (quest.BuildingReq == null)
				{
					break;
				}
				BuildingRequirement(quest.BuildingReq.Building);
				break;
			}

			case ServiceQuestData.QUEST_TYPE_HERO:
			{
				if (quest.HeroReq == null)
				{
					break;
				}

				if (quest.HeroReq.IsMasteryUpgradeRequirement()) // if quest requires a hero mastery upgrade show mastery training
				{
					SynapsePopup popup = null;

					ServiceHideoutBuildingDefinition masteryTrainingDef = Managers.Hideout.GetMasteryTrainingBuilding();

					// An owned mastery training building gets its popup opened and filled from its
					// highest-level cell; an unowned one falls back to routing the player to build
					// it at level 1.
					if (Managers.Hideout.IsBuildingOwned(masteryTrainingDef.ID))
					{
						// The popup comes back through the out parameter; the cast yields null
						// when it does not implement IPopulateFromCell, in which case it is opened
						// but left unpopulated.
						IPopulateFromCell programPopup = ResourcePopup.LoadPopup(masteryTrainingDef.PopupType, out popup) as IPopulateFromCell;
						AbstractManagers.Popup.OpenPopup(popup);

						if (programPopup != null)
						{
							programPopup.Populate(Managers.Hideout.GetHighestLevelCellFromBuildingID(masteryTrainingDef.ID));
						}
					}
					else
					{
						BuildingRequirement(new ServiceBuildRequirementDefinition(masteryTrainingDef.ID, 1));
					}
				}
				else //else show hero deck
				{
					ResourcePopup.StaticLoadAndOpenPopup<EditDeckPopup>();
				}
				
				break;
			}

			case ServiceQuestData.QUEST_TYPE_MISC:
			{
				break;
			}

			case ServiceQuestData.QUEST_TYPE_VEHICLES:
			{
				Action action = null;

				// A vehicle requirement is checked before an equipment one, so a quest carrying
				// both opens the vehicle yard. If neither is set, action stays null and is passed
				// on as null but never invoked.
				if (quest.VehicleReq != null)
				{
					action = () =>
					{
						// The first vehicle yard cell found is broadcast for selection; the popup
						// opens even when no such cell exists.
						List<ServiceHideoutCellData> cells = Managers.Hideout.GetAllCells((c) => c.BuildingID == ServiceHideoutBuildingDefinition.VEHICLE_YARD_BUILDING_ID);
						ServiceHideoutCellData cell = cells != null && cells.Count > 0 ? cells[0] : null;
						if (cell)
						{
							Messenger<ServiceHideoutCellData>.Broadcast("CELL_SELECTION_ATTEMPT", cell);
						}
						
						ResourcePopup.StaticLoadAndOpenPopup<VehicleYardPopup>();
					};
				}
				else if (quest.EquipmentReq != null)
				{
					action = () =>
					{
						// Same flow as the vehicle case, but it filters on building ID 302 and
						// opens the charge bay popup.
						List<ServiceHideoutCellData> cells = Managers.Hideout.GetAllCells((c) => c.BuildingID == 302);
						ServiceHideoutCellData cell = cells != null && cells.Count > 0 ? cells[0] : null;
						if (cell)
						{
							Messenger<ServiceHideoutCellData>.Broadcast("CELL_SELECTION_ATTEMPT", cell);
						}

						ResourcePopup.StaticLoadAndOpenPopup<ChargeBayPopup>();
					};
				}
				// Off the Hideout, navigation happens even when action is null; on the Hideout the
				// action runs directly, without navigating.
				if (Managers.Display.CurrentScreen != TScreen.Hideout)
				{
					Managers.Display.NavigateTo(TScreen.Hideout, action);
				}
				else if (action != null)
				{
					action();
				}
				
				break;
			}

			case ServiceQuestData.QUEST_TYPE_MISSIONS:
			{
				string battleID = string.Empty;
				
				if (Managers.Missions.GetMission(quest.MissionReq.MissionID) != null)
				{
					battleID = Managers.Missions.GetMission(quest.MissionReq.MissionID).BattleID;
				}
				else // get the latest incomplete mission if the mission with the RIGHT quest.missionReq.MissionID does not yet exist
				{
					battleID = Managers.Missions.GetLatestIncompleteMission().BattleID;
				}

				// The battle ID reaches the world map through ScreenParams under
				// "select_battle_id"; the params are cleared first so no earlier entries travel
				// with it.
				if (Managers.Display.CurrentScreen != TScreen.WorldMap)
				{
					Managers.Display.ScreenParams.Clear();
					Managers.Display.ScreenParams["select_battle_id"] = battleID;
					Managers.Display.NavigateTo(TScreen.WorldMap);
				}
				else
				{
					// Already on the map, the controller selects world 1 with the battle; without
					// a controller, the next mission location for the latest incomplete mission is
					// broadcast instead of the battle ID found above.
					if (MapController.Instance != null)
					{
						MapController.Instance.SelectWorld(1, battleID);
					}
					else
					{
						Messenger<string>.Broadcast("MAP_POINT_SELECTION", Managers.Missions.GetNextMissionLocation(Managers.Missions.GetLatestIncompleteMission()));
					}
				}

				break;
			}

			case ServiceQuestData.QUEST_TYPE_QUESTS:
			{
				result = false;
				break;
			}

			case ServiceQuestData.QUEST_TYPE_OUTPOST:
			{
				if (Managers.Display.CurrentScreen != TScreen.RiftMap)
				{
					// Already on the rift map, nothing happens. The callback pans to the outpost
					// only for tutorial quests (TutorialID above 0) whose outpost requirement is
					// level 1.
					Managers.Display.NavigateTo(TScreen.RiftMap, () =>
					{
						if (quest.TutorialID > 0 && quest.OutpostReq != null && quest.OutpostReq.OutpostLevel == 1)
						{
							Managers.RiftMap.PanToOutpost();
						}
					});
				}
				
				break;
			}

			case ServiceQuestData.QUEST_TYPE_STORE:
			{
				//store screen requires popup
				if (Managers.Display.CurrentScreen != TScreen.Hideout)
				{
					Managers.Display.NavigateTo(TScreen.Hideout, ()=>{ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();});
				}
				else
				{
					ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
				}
				break;
			}

			default:
				break;
		}
		
		return result;
	}
	#endregion

	#region building
	/// <summary>
	/// Cancels any pending go-to coroutine and starts the requirement-based building routine;
	/// returns true even when no target cell is found later.
	/// </summary>
	public bool BuildingRequirement(ServiceBuildRequirementDefinition buildingReq)
	{
		bool result = true;

		if (goToRoutine != null)
		{
			StopCoroutine(goToRoutine);
			goToRoutine = null;
		}

		goToRoutine = StartCoroutine(GoToBuildingRoutine(buildingReq));
		return result;
	}
	#endregion

	/// <summary>
	/// Same cancel-then-start pattern as BuildingRequirement, running the research routine.
	/// </summary>
	public bool ResearchRequirement(ServiceResearchRequirementDefinition researchReq)
	{
		bool result = true;

		if (goToRoutine != null)
		{
			StopCoroutine(goToRoutine);
			goToRoutine = null;
		}

		goToRoutine = StartCoroutine(GoToResearchRoutine(researchReq));
		return result;
	}

	/// <summary>
	/// Same pattern, using the overload that chooses among existing cells of a building ID.
	/// </summary>
	public bool Building(int buildingID)
	{
		bool result = true;

		if (goToRoutine != null)
		{
			StopCoroutine(goToRoutine);
			goToRoutine = null;
		}

		goToRoutine = StartCoroutine(GoToBuildingRoutine(buildingID));
		return result;
	}
	#region building

	private IEnumerator GoToBuildingRoutine(ServiceBuildRequirementDefinition buildingReq)
	{
		// After navigating, the routine polls every frame until the Hideout is current, then waits
		// 0.85 seconds more; already on the Hideout, it ends without opening anything if any
		// construction task exists. The task check is skipped after navigation.
		if (Managers.Display.CurrentScreen != TScreen.Hideout)
		{
			Managers.Display.NavigateTo(TScreen.Hideout);
			while (Managers.Display.CurrentScreen != TScreen.Hideout)
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.85f);
		}
		else if (!AssetUtils.IsNullOrEmpty(Managers.Task.GetAllTasks(ServiceTaskData.TaskType.Construction)))
		{
			yield break;
		}
		
		List<ServiceHideoutCellData> possibleCells = null;

		//if building requirement is greater than level 1, find all the cells of the building that match the building REQ
		if (buildingReq.RequiredLevel > 1)
		{
			//take these cells out of the full list of cells returned if building requirement level is greater than level 1 and they are already built
			List<ServiceHideoutCellData> matchingCells = Managers.Hideout.GetAllCells((c) => (c.BuildingID == buildingReq.BuildingID) && !(c.Level < buildingReq.RequiredLevel));
			// Example: required level 3 with cells at levels 2 and 4: the level-4 cell is in
			// matchingCells, so only the level-2 cell remains a candidate.
			possibleCells = Managers.Hideout.GetAllCells((c) => (c.BuildingID == buildingReq.BuildingID) && !matchingCells.Contains(c));

			//if there are no cells to upgrade, look for a cell that is empty
			if (AssetUtils.IsNullOrEmpty(possibleCells))
			{
				// Reached when every cell of the building already meets the level or none exists;
				// an empty cell in the building's category is used instead.
				possibleCells = Managers.Hideout.GetAllCells((c) => (c.BuildingID == (int)ServiceHideoutBuildingDefinition.BuildingTypeID.EMPTY) && (c.Category == Managers.Hideout.GetBuilding(buildingReq.BuildingID).Category));
			}
		}
		else
		{
			possibleCells = Managers.Hideout.GetAllCells((c) => (c.BuildingID == (int)ServiceHideoutBuildingDefinition.BuildingTypeID.EMPTY) && (c.Category == Managers.Hideout.GetBuilding(buildingReq.BuildingID).Category));
		}

		// The first candidate is taken as returned, with no ordering by level.
		ServiceHideoutCellData target = possibleCells != null && possibleCells.Count > 0 ? possibleCells[0] : null;
		
		if (target)
		{
			// The cell selection is broadcast first, and 0.75 seconds pass before a popup opens.
			Messenger<int>.Broadcast("SELECTED_CELL_ID", target.CellID);
			yield return new WaitForSeconds(0.75f);

			// A BuildingID of 0 or less marks an empty room: the build popup is pre-filled with
			// the required building, which is also broadcast as selected after 0.1 seconds;
			// otherwise the upgrade popup opens for the existing building.
			if (target.BuildingID <= 0)
			{
				EmptyRoomPopup popup = ResourcePopup.StaticLoadAndOpenPopup<EmptyRoomPopup>();
				if (popup != null)
				{
					popup.Populate(target, buildingReq.BuildingID);

					yield return new WaitForSeconds(0.1f);
					Messenger<ServiceHideoutBuildingDefinition>.Broadcast("SELECTED_BUILDING_ELEMENT", Managers.Hideout.GetBuilding(buildingReq.BuildingID));
				}
			}
			else
			{
				BuildingUpgradePopup popup = ResourcePopup.StaticLoadAndOpenPopup<BuildingUpgradePopup>();
				if (popup)
				{
					popup.Populate(target);
				}
			}
		}
	}
	#endregion

	#region research
	private IEnumerator GoToResearchRoutine(ServiceResearchRequirementDefinition researchReq)
	{
		// Same wait as the building routine, but it ends early when any research task is running;
		// the research definition is looked up before the popup opens and is then loaded into it.
		if (Managers.Display.CurrentScreen != TScreen.Hideout)
		{
			Managers.Display.NavigateTo(TScreen.Hideout);
			while (Managers.Display.CurrentScreen != TScreen.Hideout)
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.85f);
		}
		else if (!AssetUtils.IsNullOrEmpty(Managers.Task.GetAllTasks(ServiceTaskData.TaskType.Research)))
		{
			yield break;
		}

		ServiceResearchableDefinition requirementDefinition = Managers.Research.GetResearchDef(researchReq.ResearchID);

		ResearchPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ResearchPopup>();

		if (popup == null)
		{
			yield break;
		}

		popup.LoadToResearch(requirementDefinition);
	}
	#endregion

	#region building
	private IEnumerator GoToBuildingRoutine(int buildingID)
	{
		if (Managers.Display.CurrentScreen != TScreen.Hideout)
		{
			Managers.Display.NavigateTo(TScreen.Hideout);
			while (Managers.Display.CurrentScreen != TScreen.Hideout)
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.85f);
		}
		else if (!AssetUtils.IsNullOrEmpty(Managers.Task.GetAllTasks(ServiceTaskData.TaskType.Construction, null, buildingID)))
		{
			yield break;
		}

		// Candidates are cells already holding this building that CanBuild reports can reach their
		// next level.
		List<ServiceHideoutCellData> possibleCells = Managers.Hideout.GetAllCells((c) => (c.BuildingID == buildingID) && Managers.Hideout.CanBuild(Managers.Hideout.GetBuilding(buildingID), c.Level + 1, true));

		ServiceHideoutCellData target = null;

		// With nothing upgradeable and the owned maximum not reached, the first empty cell of the
		// building's category is used; with the maximum reached, target stays null and nothing
		// opens.
		if (AssetUtils.IsNullOrEmpty(possibleCells) && !Managers.Hideout.IsMaxOfBuildingOwned(buildingID))
		{
			possibleCells = Managers.Hideout.GetAllCells((c) => (c.BuildingID == (int)ServiceHideoutBuildingDefinition.BuildingTypeID.EMPTY) && (c.Category == Managers.Hideout.GetBuilding(buildingID).Category));
			target = !AssetUtils.IsNullOrEmpty(possibleCells) ? possibleCells[0] : null;
		}
		else if (!AssetUtils.IsNullOrEmpty(possibleCells))
		{
			// The lowest-level upgradeable cell wins and ties keep the earlier one: levels 3, 1, 1
			// select the cell at index 1.
			target = possibleCells[0];
			for (int i = 1; i < possibleCells.Count; i++)
			{
				if (possibleCells[i].Level < target.Level)
				{
					target = possibleCells[i];
				}
			}
		}
		
		
		if (target)
		{
			Messenger<int>.Broadcast("SELECTED_CELL_ID", target.CellID);
			yield return new WaitForSeconds(0.75f);
			if (target.BuildingID <= 0)
			{
				EmptyRoomPopup popup = ResourcePopup.StaticLoadAndOpenPopup<EmptyRoomPopup>();
				if (popup != null)
				{
					// Unlike the requirement overload, the popup gets only the cell; the building
					// is chosen solely by the broadcast after 0.1 seconds.
					popup.Populate(target);
					yield return new WaitForSeconds(0.1f);
					Messenger<ServiceHideoutBuildingDefinition>.Broadcast("SELECTED_BUILDING_ELEMENT", Managers.Hideout.GetBuilding(buildingID));
				}
			}
			else
			{
				BuildingUpgradePopup popup = ResourcePopup.StaticLoadAndOpenPopup<BuildingUpgradePopup>();
				if (popup)
				{
					popup.Populate(target);
				}
			}
		}
	}
	#endregion

	#region boilerplate
	public override void PreInit(){}

	public override void Startup() {
		_status = TManagerStatus.INITIALIZED;
	}

	public override void Shutdown()	{
		_status = TManagerStatus.SHUTDOWN;
	}
	#endregion
}
