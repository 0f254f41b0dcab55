/*
 * Holds the hideout's building definitions and the player's grid cells, both filled from server
 * responses in OnAPIResponse, and answers lookups about them. OnAPIResponse also rebuilds
 * MaxNumOfBuilding by summing what each placed cell's current level allows the player to build.
 * Build and upgrade requests first check for any construction task; if one exists they spend a
 * speed-up on it instead. Otherwise they deduct item costs locally through the inventory manager
 * and start a server coroutine whose callback broadcasts a building update. Most lookups are
 * linear searches of the cells list by cell or building ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public class HideoutManager : AbstractManager
{
	public const int WIDTH = 4;
	public const int HEIGHT = 7;
	public const int SPEED_UP_COINS_PER_HOUR = 20;
	[SerializeField]
	Sprite _portalHealthIcon;
	public Sprite PortalHealthIcon { get { return _portalHealthIcon; } }
	[SerializeField]
	Sprite _masteryIcon;
	public Sprite MasteryIcon { get { return _masteryIcon; } }
	[SerializeField]
	Sprite _xpIcon;
	public Sprite XPIcon { get { return _xpIcon; } }
	[SerializeField]
	Sprite _vehicleIcon;
	public Sprite VehicleIcon { get { return _vehicleIcon; } }
	[SerializeField]
	Sprite _chargeIcon;
	public Sprite ChargeIcon { get { return _chargeIcon; } }
	
	/// <summary>
	/// Replaced on each response carrying user_buildings. Cells wraps it in a new read-only view on
	/// every get, so the view always shows the current list.
	/// </summary>
	protected List<ServiceHideoutCellData> cells = new List<ServiceHideoutCellData>();
	/// <summary>
	/// Only filled from building_data, so it must be loaded before GetBuilding or anything built on
	/// it is called.
	/// </summary>
	public List<ServiceHideoutBuildingDefinition> Buildings;
	public ReadOnlyCollection<ServiceHideoutCellData> Cells { get { return cells.AsReadOnly(); }}
	/// <summary>
	/// Maps a building ID to how many of it may be owned, summed over the buildable lists of every
	/// placed cell's level. It is null until the first user_buildings response. An ID absent here
	/// means a limit of one in IsMaxOfBuildingOwned.
	/// </summary>
	public Dictionary<int, int> MaxNumOfBuilding;
	
	/// <summary>
	/// True while any construction-category task exists, whichever cell it belongs to.
	/// </summary>
	public bool IsBuildingOrConstructing { get { return Managers.Task.GetTask(task => task.Category == ServiceTaskData.TaskType.Construction) != null; } }
	
	/// <summary>
	/// Indexed by building level; the list is seeded with 1.0 for level 0 before the server's
	/// values are read into it.
	/// </summary>
	protected List<float> _buildLevelTimes = new List<float>();
	/// <summary>
	/// Cache handed to the asset loader in LoadBuildingArtDefinition, keyed by building ID.
	/// </summary>
	private Dictionary<int, HideoutSpaceArtDefinition> buildingArtLookup = new Dictionary<int, HideoutSpaceArtDefinition>();
	
	public override void PreInit() { }
	public override void Startup()
	{
		_status = TManagerStatus.Started;
	}
	
	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}
	
	public override void OnAPIResponse(JSONObject json)
	{
		JSONObject jsonConfigData;
		if (json.TryGetField("config_data", out jsonConfigData))
		{
			// A fresh list is made on each config response, so entries from an earlier response
			// never linger.
			_buildLevelTimes = new List<float>() { 1.0f }; // level-0
			jsonConfigData.Path("time_multiplier").FieldValue("level", ref _buildLevelTimes);
		}
		
		if (json.HasField("building_data"))
		{
			// This is read before user_buildings, so the limit tally below can resolve definitions
			// that arrived in the same response.
			json.FieldValue("building_data", ref Buildings);
		}
		
		if (json.HasField("user_buildings"))
		{
			json.FieldValue("user_buildings", ref cells);
			// Rebuilt from scratch, so limits granted by cells that are no longer present are
			// dropped.
			MaxNumOfBuilding = new Dictionary<int, int>();
			foreach (ServiceHideoutCellData cell in cells)
			{
				// Cells whose building or level has no definition contribute nothing to the
				// limits.
				ServiceHideoutBuildingDefinition bld = Managers.Hideout.GetBuilding(cell.BuildingID);
				if (bld == null)
				{
					continue;
				}
				
				ServiceBuildingUpgradeDefinition bldLevel = bld.GetLevel(cell.Level);
				if (bldLevel == null)
				{
					continue;
				}
					
				// Example: two cells whose levels each allow 2 of building 5 give
				// MaxNumOfBuilding[5] = 4. The first cell adds the key and the second sums onto
				// it.
				foreach (ServiceBuildingCountData data in bldLevel.BuildableBuildings)
				{
					if (MaxNumOfBuilding.ContainsKey(data.BuildingID))
					{
						MaxNumOfBuilding[data.BuildingID] += data.Quantity;
					}
					else
					{
						MaxNumOfBuilding[data.BuildingID] = data.Quantity;
					}
				}

			}
			// Broadcast only when user_buildings arrived, not for responses that carry only config
			// or definitions.
			Messenger.Broadcast(Messages.UPDATED_DATA_BUILDINGS);
		}
	}
	
	/// <summary>
	/// Levels past the end of the list fall back to 1.0. With the list [1.0, 0.8], level 1 gives
	/// 0.8 and level 5 gives 1.0.
	/// </summary>
	public float GetBuildTimerMultiplier(int level)
	{
		return (level < _buildLevelTimes.Count) ? _buildLevelTimes[level] : 1.0f;
	}
	
	/// <summary>
	/// Returns null when no definition has this ID.
	/// </summary>
	public ServiceHideoutBuildingDefinition GetBuilding(int ID)
	{
		return Buildings.Find(building => building.ID == ID);
	}
	
	/// <summary>
	/// This and the next two methods wrap GetBuilding with a fixed building ID.
	/// </summary>
	public ServiceHideoutBuildingDefinition GetMasteryTrainingBuilding()
	{
		return GetBuilding (201);
	}
	
	public ServiceHideoutBuildingDefinition GetPowerGeneratorBuilding()
	{
		return GetBuilding (102);
	}
	
	public ServiceHideoutBuildingDefinition GetChargingStationBuilding()
	{
		return GetBuilding (302);
	}
	
	/// <summary>
	/// Returns building definitions row by row for a grid of x columns and y rows, reading cell ID
	/// i*x+j for row i, column j. With x = 4, row 2, column 1 reads cell 9. Empty cells make
	/// GetRoom return -1, which adds GetBuilding(-1): null unless a definition has ID -1. The
	/// result therefore always has x*y entries.
	/// </summary>
	public ReadOnlyCollection<ServiceHideoutBuildingDefinition> GetBuildings(int x, int y)
	{
		List<ServiceHideoutBuildingDefinition> buildings = new List<ServiceHideoutBuildingDefinition>();
		for (int i = 0; i < y; ++i)
		{
			for (int j = 0; j < x; ++j)
			{
				buildings.Add(GetBuilding(GetRoom(i * x + j)));
			}
		}
		
		return buildings.AsReadOnly();
	}
	
	/// <summary>
	/// Returns null when no cell has this ID.
	/// </summary>
	public ServiceHideoutCellData GetCell(int cellID)
	{
		return cells.Find(c => c.CellID == cellID);
	}

	public List<ServiceHideoutCellData> GetAllCells(Predicate<ServiceHideoutCellData> match)
	{
		return cells.FindAll(match);
	}

	/// <summary>
	/// Only levels above 0 count, so if every cell of the building is at level 0, or none is owned,
	/// the result is null. On a tie, the first cell in list order wins.
	/// </summary>
	public ServiceHideoutCellData GetHighestLevelCellFromBuildingID(int buildingID)
	{
		int maxLevel = 0;
		ServiceHideoutCellData highestLevelHideoutCellData = null;

		var foundCells = GetAllCells(cell => cell.BuildingID == buildingID);

		foreach(var data in foundCells)
		{
			if (data.Level > maxLevel)
			{
				maxLevel = data.Level;
				highestLevelHideoutCellData = data;
			}
		}
		return highestLevelHideoutCellData;
	}

	/// <summary>
	/// Example: cells of the building at levels 1, 3 and 4 with level 3 give 2.
	/// </summary>
	public int GetNumBuildingsAtOrAboveLevel(int buildingID, int level)
	{
		int numBuildings = 0;

		var foundCells = GetAllCells(cell => cell.BuildingID == buildingID);
		
		foreach(var data in foundCells)
		{
			if (data.Level >= level)
			{
				++numBuildings;
			}
		}
		return numBuildings;
	}
	
	/// <summary>
	/// Returns -1 for a cell ID with no cell, which GetBuildings relies on.
	/// </summary>
	public int GetRoom(int index)
	{
		ServiceHideoutCellData cellData = cells.Find(c => c.CellID == index);
		return (cellData != null) ? cellData.BuildingID : -1;
	}

	/// <summary>
	/// Sums, over constructed cells only, the Quantity of every boosted-item entry matching itemID
	/// at each cell's current level. Cells with no definition, level or boost list are skipped, and
	/// 0 is returned when nothing matches.
	/// </summary>
	public long GetBonus(int itemID, BoostType type)
	{
		long ret = 0;
		cells.ForEach(cell =>
		              {
			if (cell.IsContructed)
			{
				ServiceHideoutBuildingDefinition bldg = GetBuilding(cell.BuildingID);
				ServiceBuildingUpgradeDefinition upgrade = bldg ? bldg.GetLevel(cell.Level) : null;
				if ((upgrade != null) && (upgrade.BoostedItems != null))
				{
					foreach (ServiceUserItemData item in upgrade.BoostedItems)
					{
						if (item.ItemID == itemID)
						{
							ret += item.Quantity;
						}
					}
				}
			}
		});
		return ret;
	}
	
	/// <summary>
	/// True if any cell holds this building, whatever its level or construction state.
	/// </summary>
	public bool IsBuildingOwned(int buildingID)
	{
		return cells.Exists(cell => cell.BuildingID == buildingID);
	}
	
	/// <summary>
	/// True only for IDs that some owned level lists as buildable. MaxNumOfBuilding must already be
	/// built by a user_buildings response.
	/// </summary>
	public bool CanMultipleBeOwned(int buildingID)
	{
		return MaxNumOfBuilding.ContainsKey(buildingID);
	}
	
	/// <summary>
	/// Counts the cells holding the building, plus one if the current construction task's TaskID2
	/// is this building, and compares the count to the limit, which defaults to 1. Example: a limit
	/// of 2, one owned cell and a pending construction of it give 2 &gt;= 2, so the result is true.
	/// </summary>
	public bool IsMaxOfBuildingOwned(int buildingID)
	{
		int max = 1;
		if(MaxNumOfBuilding.ContainsKey(buildingID))
		{
			max = MaxNumOfBuilding[buildingID];
		}
		
		int foundCnt = cells.FindAll(cell => cell.BuildingID == buildingID).Count;
		ServiceTaskData constructionTask = Managers.Task.GetTask(ServiceTaskData.TaskType.Construction);
		if ((constructionTask != null) && (constructionTask.TaskID2 == buildingID))
		{
			foundCnt++;
		}
		
		return foundCnt >= max;
	}

	/// <summary>
	/// If any construction task exists, it is sped up instead and the method returns false.
	/// Otherwise the cell must exist, be unlocked and be empty before AttemptPurchaseBuilding
	/// deducts items locally, ahead of the server request. True only means the request was started.
	/// </summary>
	public bool BuildRoom(int roomID, int buildingID)
	{
		ServiceHideoutCellData cell = cells.Find(c => c.CellID == roomID);
		bool ret = false;
		if (Managers.Hideout.IsBuildingOrConstructing)
		{
			SpeedUpConstruction();
		}
		else if (cell && cell.IsUnlocked && (! cell.IsContructed) && AttemptPurchaseBuilding(buildingID))
		{
			Managers.Audio.PlaySound(AudioKeys.BUILD_OR_UPGRADE_START);
			StartCoroutine(ServerAPI.StartBuilding(cell.CellID, buildingID, BuildOrUpgradeStarted));
			ret = true;
		}
		else
		{
		}
		return ret;
	}

	/// <summary>
	/// Shared callback for all four build and upgrade requests. It ignores the response and only
	/// tells listeners to refresh.
	/// </summary>
	void BuildOrUpgradeStarted(JSONObject response)
	{
		Messenger.Broadcast(Messages.UPDATED_DATA_BUILDINGS);
	}

	/// <summary>
	/// Same checks as BuildRoom, but it deducts no items locally and plays no sound.
	/// </summary>
	public bool BuildRoomImmediately(int roomID, int buildingID)
	{
		ServiceHideoutCellData cell = cells.Find(c => c.CellID == roomID);
		bool ret = false;
		if (Managers.Hideout.IsBuildingOrConstructing)
		{
			SpeedUpConstruction();
		}
		else if (cell && cell.IsUnlocked && (! cell.IsContructed))
		{
			StartCoroutine(ServerAPI.BuildImmediately(cell.CellID, buildingID, BuildOrUpgradeStarted));
			ret = true;
		}
		else
		{
		}
		return ret;
	}


	/// <summary>
	/// Unless ignoreItemReqs is set, every item cost of the level must also be covered. GetUserItem
	/// creates a zero entry for an item never held, so such a cost fails as quantity 0. Example: a
	/// cost of 50 with 40 held gives false.
	/// </summary>
	public bool CanBuild(ServiceHideoutBuildingDefinition building, int level = 1, bool ignoreItemReqs = false)
	{
		ServiceBuildingUpgradeDefinition upgrade = building.GetLevel(level);
		// The power check applies at every level; upgrade being null at any level makes the
		// result false.
		bool b = (upgrade != null) && upgrade.CostSet.PowerReqMet;
		if (b && (building != null) && ! ignoreItemReqs)
		{
			foreach (ServiceUserItemData cost in upgrade.CostSet.ItemCostList)
			{
				ServiceUserItemData userItem = Managers.Inventory.GetUserItem(cost.ItemID);
				if ((userItem == null) || (userItem.Quantity < cost.Quantity))
				{
					b = false;
				}
			}
		}
		return b;
	}

	/// <summary>
	/// Upgrades to the cell's next level and charges that level's costs. Only constructed cells
	/// qualify, and a running construction task is sped up instead.
	/// </summary>
	public bool UpgradeRoom(int roomID)
	{
		ServiceHideoutCellData cell = cells.Find(c => c.CellID == roomID);
		bool ret = false;
		if (Managers.Hideout.IsBuildingOrConstructing)
		{
			SpeedUpConstruction();
		}
		else if (cell && cell.IsContructed && AttemptPurchaseBuilding(cell.BuildingID, cell.Level + 1))
		{
			Managers.Audio.PlaySound(AudioKeys.BUILD_OR_UPGRADE_START);
			StartCoroutine(ServerAPI.StartUpgradeBuilding(cell.CellID, BuildOrUpgradeStarted));
			ret = true;
		}
		else
		{
		}
		return ret;
	}

	/// <summary>
	/// Starts the immediate upgrade request for the cell with no local checks or deductions and
	/// returns true once it is started.
	/// </summary>
	public bool UpgradeRoomImmediately(int roomID)
	{
		ServiceHideoutCellData cell = cells.Find(c => c.CellID == roomID);
		StartCoroutine(ServerAPI.UpgradeBuildingImmediately(cell.CellID, BuildOrUpgradeStarted));
		return true;
	}

	/// <summary>
	/// Without an explicit task, it speeds up the construction task the task manager finds; it does
	/// nothing when there is none.
	/// </summary>
	public void SpeedUpConstruction(ServiceTaskData task = null)
	{
		if (task == null)
		{
			task = Managers.Task.GetTask(t => t.Category == ServiceTaskData.TaskType.Construction);
		}
		
		if (task != null)
		{
			Managers.Task.SpeedUp(task);
		}
	}

	/// <summary>
	/// Runs CanBuild with item requirements and, only if that passes, removes each item cost from
	/// the inventory before any server reply arrives.
	/// </summary>
	bool AttemptPurchaseBuilding(int buildingID, int level = 1)
	{
		ServiceHideoutBuildingDefinition bldg = GetBuilding(buildingID);
		bool isPurchaseable = CanBuild(bldg, level);
		if (isPurchaseable)
		{
			ServiceBuildingUpgradeDefinition upgrade = bldg.GetLevel(level);
			foreach (ServiceUserItemData cost in upgrade.CostSet.ItemCostList)
			{
				Managers.Inventory.RemoveUserItem(cost);
			}
		}
		return isPurchaseable;
	}

	/// <summary>
	/// Unlocks only an existing cell that has no building yet.
	/// </summary>
	void UnlockRoom(int roomID)
	{
		ServiceHideoutCellData cell = cells.Find(c => c.CellID == roomID);
		if (cell && ! cell.IsContructed)
		{
			cell.Unlock();
			Debug.Log ("Unlocked build at: " + cell);
		}
	}
	
	/// <summary>
	/// Estimates output since the cell's last generation time at its level's hourly rate, with a
	/// missing level counting as a rate of 0. The server is only contacted when at least one whole
	/// unit is due, and no callback is passed, so nothing changes locally here.
	/// </summary>
	public void ClaimResources(ServiceHideoutCellData cellData)
	{
		ServiceHideoutBuildingDefinition bldg = Managers.Hideout.GetBuilding(cellData.BuildingID);
		ServiceBuildingUpgradeDefinition upgrade = bldg.GetLevel(cellData.Level);
		int numResources = Mathf.FloorToInt(ServiceHideoutCellData.GetQuantityProducedOver(DorvaDex.AbstractManagers.GameTime.seconds - cellData.LastItemGeneration, upgrade != null ? upgrade.ItemGen.GetQuantityPerHour() : 0));
		if (numResources > 0)
		{
			StartCoroutine(ServerAPI.ClaimResourcesFromBuilding(cellData.CellID, null));
		}
	}
	
	/// <summary>
	/// True when the response's new_items list has entries.
	/// </summary>
	bool OnResourcesClaimed(JSONObject jsonResponse)
	{
		List<ServiceUserItemData> items = null;
		jsonResponse.FieldValue("new_items", ref items);
		return ! AssetUtils.IsNullOrEmpty(items);
	}
	
	/// <summary>
	/// The callback runs once the server request completes, whatever the response holds;
	/// InstantTrainUnit below works the same way.
	/// </summary>
	public void AssignUnit(int unitID, int cellID, Action finishedAssignCallback = null)
	{
		StartCoroutine(ServerAPI.AssignUnitToBuilding(unitID, cellID, (JSONObject json) => { if (finishedAssignCallback != null) finishedAssignCallback(); }));
	}

	public void InstantTrainUnit(int unitID, int cellID, Action finishedAssignCallback = null)
	{
		StartCoroutine(ServerAPI.InstantTrainUnit(unitID, cellID, (JSONObject json) => { if (finishedAssignCallback != null) finishedAssignCallback(); }));
	}

	/// <summary>
	/// Passes the building's PrefabData, its ID and the buildingArtLookup cache to the asset
	/// singleton's cached-or-async load, which delivers the art through callback.
	/// </summary>
	public void LoadBuildingArtDefinition(int buildingID, Action<HideoutSpaceArtDefinition> callback)
	{
		ServiceHideoutBuildingDefinition bldg = GetBuilding(buildingID);
		SynapseBehaviourSingleton<AssetSingleton>.Instance.GetCachedOrLoadAsync<int, HideoutSpaceArtDefinition>(
			bldg.PrefabData, callback, bldg.ID, buildingArtLookup);
	}
}
