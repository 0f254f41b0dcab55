using DorvaDex.Data;
using System;
using System.Collections.Generic;

/// <summary>
/// Class to wrap information about building requirements needed for an upgrade.
/// </summary>
public class ServiceCostRequirementSetData : ServiceData
{

	//=========================================================================
	// Private Variables
	//=========================================================================

	/// <summary>
	/// The level upgrade that these requirements correspond to.
	/// </summary>
	public int LevelID;

	/// <summary>
	/// The cost required for this resource. Can be 0 for no cost.
	/// </summary>
	public int PowerCost;

	/// <summary>
	/// The list of cost requirements for this resource.
	/// </summary>
	public List<ServiceUserItemData> ItemCostList = new List<ServiceUserItemData>();

	/// <summary>
	///  The type of task slot this requirement set apply's to.
	/// </summary>
	public ServiceTaskData.TaskType TaskSlotType;

	/// <summary>
	/// The time required to complete this upgrade.
	/// </summary>
	public ServiceCostTimeData BuildTimeData;

	/// <summary>
	/// A list of the buildings that this upgrade's building
	/// requires to exist.
	/// </summary>
	public List<ServiceBuildRequirementDefinition> BuildingReqs = new List<ServiceBuildRequirementDefinition>();

	/// <summary>
	/// A list of the prerequisite research needed to build this upgrade.
	/// </summary>
	public List<ServiceResearchRequirementDefinition> ResearchReqs = new List<ServiceResearchRequirementDefinition>();

	/// <summary>
	/// A cache of the unmet requirements so when we tell the UI to contextually navigate
	/// we don't have to query or compute the unmet requirement again.
	/// </summary>
	private ServiceResearchRequirementDefinition unmetResearchReq = null;
	/// <summary>
	/// Each cached unmet requirement is set only by the check that failed first, so at most one of
	/// these is non-null after a check.
	/// </summary>
	private ServiceBuildRequirementDefinition unmetBuildReq = null;
	private ServiceUserItemData unmetItemReq = null;
	/// <summary>
	/// True means no busy task of TaskSlotType was found, not that a check has run.
	/// </summary>
	private bool isTaskSlotEmpty = true;

	#region ServiceData

	public ServiceCostRequirementSetData() : base() { }

	private ServiceCostRequirementSetData(JSONObject json)
	{
		ItemCostList = new List<ServiceUserItemData>();
		BuildingReqs = new List<ServiceBuildRequirementDefinition>();
		ResearchReqs = new List<ServiceResearchRequirementDefinition>();
		isTaskSlotEmpty = true;

		// A later "id" field overrides level_id, so a record carrying both takes its level from
		// "id".
		json.FieldValue("level_id", out LevelID, 0);

		if (json.HasField("id"))
		{
			// The presence of "id" alone marks the set as a hero assignment slot type.
			TaskSlotType = ServiceTaskData.TaskType.HeroAssignment;
			json.FieldValue("id", out LevelID, 0);
		}

		if (json.HasField("cost"))
		{
			JSONObject costJSON = json.GetField("cost");
			costJSON.FieldValue<ServiceUserItemData>("item", ref ItemCostList);
			costJSON.FieldValue("power_cost", out PowerCost, 0);
			costJSON.FieldValue<ServiceCostTimeData>("time", out BuildTimeData);
		}

		if (json.HasField("requirements"))
		{
			JSONObject reqJson = json.GetField("requirements");
			reqJson.FieldValue<ServiceBuildRequirementDefinition>("build_req", ref BuildingReqs);
			reqJson.FieldValue<ServiceResearchRequirementDefinition>("research_req", ref ResearchReqs);
		}
	}

	public ServiceCostRequirementSetData(JSONObject json, ServiceTaskData.TaskType taskSlotType) {
		ItemCostList = new List<ServiceUserItemData>();
		BuildingReqs = new List<ServiceBuildRequirementDefinition>();
		ResearchReqs = new List<ServiceResearchRequirementDefinition>();
		isTaskSlotEmpty = true;
		TaskSlotType = taskSlotType;

		json.FieldValue("level_id", out LevelID, 0);

		// Here "id" replaces level_id only when the record also carries mastery_level_data.
		if (json.HasField("mastery_level_data"))
			json.FieldValue("id", out LevelID, 0);

		if (json.HasField("cost"))
		{
			JSONObject costJSON = json.GetField("cost");
			costJSON.FieldValue<ServiceUserItemData>("item", ref ItemCostList);
			costJSON.FieldValue("power_cost", out PowerCost, 0);
			costJSON.FieldValue<ServiceCostTimeData>("time", out BuildTimeData);
		}

		if (json.HasField("requirements"))
		{
			JSONObject reqJson = json.GetField("requirements");
			reqJson.FieldValue<ServiceBuildRequirementDefinition>("build_req", ref BuildingReqs);
			reqJson.FieldValue<ServiceResearchRequirementDefinition>("research_req", ref ResearchReqs);
		}
	}

	public ServiceCostRequirementSetData(ServiceUserItemData itemReq) {
		isTaskSlotEmpty = true;
		// Item ID 1 is treated as power throughout this class, so a power item also fills
		// PowerCost.
		PowerCost = (itemReq.ItemID == 1) ? (int)itemReq.Quantity : 0;
		ItemCostList.Add(itemReq);
	}

	public ServiceCostRequirementSetData(ServiceBuildRequirementDefinition building) {
		BuildingReqs.Add(building);
		// The requirement is cached as unmet straight away, so navigation works without running a
		// check first.
		unmetBuildReq = building;
	}

	#endregion

	#region ServiceCostRequirementSetData Factory

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceCostRequirementSetData(json);
	}

	#endregion

	#region ServiceCostRequirementSetData Core

	/// <summary>
	/// Retrieves the total cost for a player to instantly finish this structure.
	/// </summary>
	/// <returns>The total cost to build this instantly.</returns>
	public long GetInstantFinishCost()
	{
		long powerCost = 0;
		List<ServiceUserItemData> resourceItemData = new List<ServiceUserItemData>();
		foreach (ServiceUserItemData itemData in ItemCostList)
		{
			// Only resource items that are short count here; non-resource items add no cost.
			// Example: need 500, own 320, adds the store price of 180.
			if (Managers.Inventory.GetItem(itemData.ItemID).IsResource && !itemData.IsRequirementMet())
			{
				long missingQuantity = itemData.Quantity - Managers.Inventory.GetNumUserItem(itemData.ItemID);
				if (missingQuantity > 0)
				{
					resourceItemData.Add(new ServiceUserItemData(itemData.ItemID, missingQuantity));
				}
			}
		}
		// Both the resource shortfall and the time speed-up are summed into one cost.
		powerCost += Managers.Store.GetItemsCost(resourceItemData);

		if (BuildTimeData != null)
			powerCost += Managers.Task.GetCostForSpeedUp(BuildTimeData.BuildTime);

		return powerCost;
	}

	/// <summary>
	/// Determines if the user can instantly finish this structure, also sets error message.
	/// </summary>
	/// <returns>True if the user can instantly complete, otherise false</returns>
	public bool CanInstantFinish()
	{
		//Check if instant finish could be considered an option
		if (BuildTimeData == null)
		{
			return false;
		}
		// Builds at or under the free time finish free, so instant finish is not offered for them.
		if (BuildTimeData != null && BuildTimeData.BuildTime <= Managers.Task.FreeTime)
		{
			return false;
		}

		//Check if there any reqs still missing (prevents us from even showing the FINISH NOW button if there are unmet reqs at start)
		foreach (ServiceBuildRequirementDefinition buildDef in BuildingReqs)
		{
			if (!buildDef.IsRequirementMet())
			{
				unmetBuildReq = buildDef;
				return false;
			}
		}

		foreach (ServiceResearchRequirementDefinition researchDef in ResearchReqs)
		{
			if(!researchDef.IsRequirementMet())
			{
				unmetResearchReq = researchDef;
				return false;
			}
		}

		// A busy task of the same slot type blocks finishing.
		if (!AssetUtils.IsNullOrEmpty(Managers.Task.GetAllTasks(TaskSlotType)))
		{
			isTaskSlotEmpty = false;
			return false;
		}

		//Reordered the checks so that we prioritize non-resource requirements first then prioritize resources so that the
		//conversion requirement would naturally appear later. This prevents a weird situation where the popup shows something to convert resourcess
		//when there are other still unmet non-resource item requirements.
		foreach (ServiceUserItemData itemData in ItemCostList)
		{
			// Resource items are skipped because their shortfall is paid in GetInstantFinishCost.
			if (!Managers.Inventory.GetItem(itemData.ItemID).IsResource && !itemData.IsRequirementMet())
			{
				return false;
			}
		}

		// Power has to be covered even for instant finish, since that cost is not converted.
		if(!PowerReqMet)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs the checks in priority order and stops at the first failure, caching it for
	/// GetMostImportantUnmetRequirement and NavigateToFirstUnmetRequirement.
	/// </summary>
	public bool MeetsRequirements()
	{
		//Clear out the flags of the unmet requirements
		ResetRequirementFlags();

		foreach(ServiceBuildRequirementDefinition buildDef in BuildingReqs)
		{
			if (!buildDef.IsRequirementMet())
			{
				unmetBuildReq = buildDef;
				return false;
			}
		}

		foreach(ServiceResearchRequirementDefinition researchDef in ResearchReqs)
		{
			if(!researchDef.IsRequirementMet())
			{
				unmetResearchReq = researchDef;
				return false;
			}
		}

		if (!AssetUtils.IsNullOrEmpty(Managers.Task.GetAllTasks(TaskSlotType)))
		{
			isTaskSlotEmpty = false;
			return false;
		}

		foreach(ServiceUserItemData itemData in ItemCostList)
		{
			if(!itemData.IsRequirementMet())
			{
				unmetItemReq = itemData;
				return false;
			}
		}

		if (!PowerReqMet)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns the most important unmet requirement so it won't return itself
	/// </summary>
	/// <returns>The most important requirement to show the user in UI</returns>
	public ServiceData GetMostImportantUnmetRequirement()
	{
		//Priority (power is excluded from computed requirement because we know if you're missing anything else you're missing power)
		//Task -> BuildingReq -> ResearchReq -> ItemReq
		if (!isTaskSlotEmpty)
		{
			// If the task has finished since the check, this falls through to the other
			// requirements.
			ServiceTaskData task = Managers.Task.GetTask(new Predicate<ServiceTaskData>(t => t.Category == TaskSlotType));
			if (task != null)
				return task;
		}

		if (unmetBuildReq != null)
		{
			return unmetBuildReq;
		}

		if (unmetResearchReq != null)
		{
			return unmetResearchReq;
		}
		
		// Power is read live and not cached, so it can change between the check and this call.
		if(!PowerReqMet)
		{
			// Reports the whole PowerCost as an item 1 quantity, not only the shortfall.
			return new ServiceUserItemData(1, PowerCost);
		}

		if (unmetItemReq != null)
		{
			return unmetItemReq;
		}

		//Should never have gotten here otherwise, so we return null for a lack of better answer
		return null;
	}

	/// <summary>
	/// Directs the user relative to the context of what is unmet in the set
	/// </summary>
	public void NavigateToFirstUnmetRequirement()
	{
		// Each branch clears the cache after acting, so a second call does nothing until the
		// requirements are checked again.
		if (!isTaskSlotEmpty)
		{
			Managers.Task.SpeedUp(Managers.Task.GetTask(TaskSlotType));
			ResetRequirementFlags();
			return;
		}
		if(unmetBuildReq != null)
		{
			DorvaDex.AbstractManagers.Popup.CloseAllPopups();
			Managers.GoTo.BuildingRequirement(unmetBuildReq);
			ResetRequirementFlags();
			return;
		}

		if(unmetResearchReq != null)
		{
			DorvaDex.AbstractManagers.Popup.CloseAllPopups();
			Managers.GoTo.ResearchRequirement(unmetResearchReq);
			ResetRequirementFlags();
			return;
		}

		if(!PowerReqMet)
		{
			DorvaDex.AbstractManagers.Popup.CloseAllPopups();
			int generatorID = Managers.Hideout.GetPowerGeneratorBuilding().ID;
			// Sends the player to build a new generator when one can still be built, otherwise to
			// the existing one.
			if (!Managers.Hideout.IsMaxOfBuildingOwned(generatorID) && Managers.Hideout.CanBuild(Managers.Hideout.GetPowerGeneratorBuilding(), 1))
			{
				Managers.GoTo.BuildingRequirement(new ServiceBuildRequirementDefinition(generatorID, 1));
			}
			else
			{
				Managers.GoTo.Building(generatorID);
			}
			ResetRequirementFlags();
			return;
		}

		if(unmetItemReq != null)
		{
			PurchaseResourcesPopup popup = ResourcePopup.StaticLoadAndOpenPopup<PurchaseResourcesPopup>();
			if (popup != null) {
				ServiceUserItemData userItem = Managers.Inventory.GetUserItem(unmetItemReq.ItemID);
				List<ServiceUserItemData> list = new List<ServiceUserItemData>();
				// Asks to buy only the shortfall. Example: need 500, own 320, populates 180.
				list.Add(new ServiceUserItemData(unmetItemReq.ItemID, unmetItemReq.Quantity - userItem.Quantity));
				popup.Populate(list);
			}
			ResetRequirementFlags();
			return;
		}
	}

	#endregion

	//=========================================================================
	// Utility Methods
	//=========================================================================

	public bool PowerReqMet
	{
		// Free power is capacity minus usage. Example: capacity 100, usage 70, cost 30 is met and
		// cost 31 is not.
		get { return (PowerCost <= 0 || PowerCost <= Managers.User.GetPowerCapacity() - Managers.User.GetPowerUsage()); }
	}

	/// <summary>
	/// Returns the most important requirement
	/// </summary>
	/// <returns>Whether the most important unmet requirement is an item or not. True = yes, false = no</returns>
	public bool IsMostImportantUnmetRequirementItem()
	{
		// Matches the priority order of GetMostImportantUnmetRequirement, so true only when the
		// item is the top reason.
		return (isTaskSlotEmpty && unmetBuildReq == null && unmetResearchReq == null && (PowerReqMet) && unmetItemReq != null);
	}

	/// <summary>
	/// Gets the unmet item requirement.
	/// </summary>
	/// <returns>The unmet item requirement if there is one, otherwise null</returns>
	public ServiceUserItemData GetUnmetItemReq()
	{
		if (unmetItemReq != null) {
			return this.unmetItemReq;
		}
		return null;
	}

	/// <summary>
	/// Resets all the requirement flags in the set.
	/// </summary>
	public void ResetRequirementFlags() {
		unmetBuildReq = null;
		unmetItemReq = null;
		unmetResearchReq = null;
		isTaskSlotEmpty = true;
	}

	/// <summary>
	/// Returns the requirements (can be multiples of one requirement)
	/// </summary>
	/// <returns>The requirements</returns>
	public List<ServiceData> GetRequirements(long multiplier = 1)
	{
		List<ServiceData> list = new List<ServiceData>();
		if (!AssetUtils.IsNullOrEmpty(BuildingReqs))
		{
			list.AddRange(BuildingReqs.ConvertAll<ServiceData>(input => input));
		}
		if (!AssetUtils.IsNullOrEmpty(ResearchReqs))
		{
			list.AddRange(ResearchReqs.ConvertAll<ServiceData>(input => input));
		}
		if (!AssetUtils.IsNullOrEmpty(ItemCostList))
		{
			list.AddRange(ItemCostList.ConvertAll<ServiceData>(input => multiplier == 1 ? input : new ServiceUserItemData(input.ItemID, input.Quantity * multiplier)));
		}
		// Power is listed as a separate item 1 entry, scaled by the multiplier.
		if (PowerCost != 0)
		{
			list.Add(new ServiceUserItemData(1, PowerCost * multiplier));
		}
		return list;
	}

}
