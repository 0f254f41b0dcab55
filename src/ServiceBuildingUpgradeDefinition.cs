/*
 * Holds one building level's upgrade data parsed from JSON: a cost and requirement set, numeric
 * stats that default to 0, and optional buildable-building counts, capacity-boosted items and an
 * item generator. MeetsAllMajorReqs checks each building requirement against the hideout's cells.
 * GetResults compares this level with a previous level and builds display rows with old and new
 * values. It adds a row for each nonzero stat here, and one for each buildable building whose
 * count rises. Create builds a new instance from JSON.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class ServiceBuildingUpgradeDefinition : ServiceData {
	
	/// <summary>
	/// The field initializers give the parameterless constructor empty lists rather than null.
	/// </summary>
	protected List<ServiceUserItemData> _boostedItems =
		new List<ServiceUserItemData>();
	protected List<ServiceBuildingCountData> _buildableBuildings =
		new List<ServiceBuildingCountData>();
	protected ServiceHideoutGeneratorDefinition _itemGen;
	private ServiceCostRequirementSetData _costSet;
	
	public readonly int PowerBoost;
	public readonly int PortalHealth;
	public readonly int ChampionPower;
	public readonly int HeroMaxMastery;
	public readonly int HeroMaxLevel;
	public readonly int VehicleMaxLevel;
	public readonly int VehicleNumBuildable;
	public readonly long ChargeAmount;

	public ServiceBuildingUpgradeDefinition() {}
	
	public ServiceBuildingUpgradeDefinition(JSONObject json) {
		_boostedItems =
			new List<ServiceUserItemData>();
		_buildableBuildings =
			new List<ServiceBuildingCountData>();

		// The cost set is read from the same JSON object and tagged as a Construction task.
		_costSet = new ServiceCostRequirementSetData(json, ServiceTaskData.TaskType.Construction);

		// Each stat falls back to 0 when its key is absent, and GetResults skips rows for stats
		// that are 0.
		json.FieldValue("power_boost", out PowerBoost, 0);
		json.FieldValue("portal_health", out PortalHealth, 0);
		json.FieldValue("champion_power", out ChampionPower, 0);
		json.FieldValue("hero_max_mastery", out HeroMaxMastery, 0);
		json.FieldValue("hero_max_level", out HeroMaxLevel, 0);
		json.FieldValue("vehicle_max_level", out VehicleMaxLevel, 0);
		json.FieldValue("vehicles_buildable", out VehicleNumBuildable, 0);
		json.FieldValue("charge_amount", ref ChargeAmount, 0);

		// Optional keys are read only when present, so absent ones leave the empty lists and a
		// null generator.
		if(json.HasField("number_buildable")) {
			json.FieldValue("number_buildable", ref _buildableBuildings);
		}
		if(json.HasField("generate_item")) {
			json.FieldValue("generate_item", out _itemGen);
		}
		if(json.HasField("capacity")) {
			json.FieldValue("capacity", ref _boostedItems);
		}
	}
	
	/// <summary>
	/// This returns the live list; GetResults writes LastQuantity into its entries.
	/// </summary>
	public List<ServiceBuildingCountData> BuildableBuildings {
		get {
			return _buildableBuildings;
		}
	}
	
	/// <summary>
	/// The wrapper is over the same list, so callers cannot add or remove entries through it.
	/// </summary>
	public ReadOnlyCollection<ServiceUserItemData> BoostedItems {
		get {
			return _boostedItems.AsReadOnly();
		}
	}
	
	public ServiceHideoutGeneratorDefinition ItemGen {
		get {
			return _itemGen;
		}
	}

	public ServiceCostRequirementSetData CostSet {
		get { return _costSet; }
	}

	/// <summary>
	/// A null or empty requirement list counts as met. Otherwise every requirement needs at least
	/// one cell of that building at the required level or higher; for example, a requirement of
	/// level 3 is met by a level 4 cell.
	/// </summary>
	public bool MeetsAllMajorReqs() {
		return _costSet.BuildingReqs.IsNullOrEmpty()
			|| _costSet.BuildingReqs.TrueForAll((buildingReq) => {
				var cells = Managers.Hideout.GetAllCells(cell => 
				                                    cell.BuildingID == buildingReq.BuildingID
				                                    && cell.Level >= buildingReq.RequiredLevel);
				return !cells.IsNullOrEmpty();
			});
	}
	
	/// <summary>
	/// The first entry with a matching ID wins; a null list or an unknown ID gives 0.
	/// </summary>
	public int GetNumBuildable(int buildingID) {
		if(_buildableBuildings == null) {
			return 0;
		}
		foreach(var o in _buildableBuildings) {
			if(o.BuildingID == buildingID) {
				return o.Quantity;
			}
		}
		return 0;
	}

	/// <summary>
	/// lastLevel is dereferenced for many rows, so it must be non-null. Rows are added in a fixed
	/// order, generator first and charge last.
	/// </summary>
	public List<ServiceData> GetResults(ServiceBuildingUpgradeDefinition lastLevel) {
		List<ServiceData> list = new List<ServiceData> ();
		// The generator row shows quantity per hour, with 0 as the old value when the previous
		// level has no generator.
		if (ItemGen != null) {
			var item = Managers.Inventory.GetItem (ItemGen.itemID);
			if (item != null) {
				list.Add (new ServiceIconUpgradeValueLabelData (
					item.icon,
					Localization.FormatLookup (
						LocalizationKeys.FMT_BUILDING_RESULTS_ITEM_GEN,
						item.Name,
						string.Empty),
					FormatUtils.FormatLargeNumberAsString(lastLevel.ItemGen != null ? lastLevel.ItemGen.GetQuantityPerHour () : 0, false, 1),
					FormatUtils.FormatLargeNumberAsString(ItemGen.GetQuantityPerHour (), false, 1),
					"ItemIcons/"
				));
			}
		}
		if(_boostedItems != null) {
			for (int i = 0; i < _boostedItems.Count; i++) {
				var item = Managers.Inventory.GetItem (_boostedItems[i].ItemID);
				// The previous level's entry at the same index is used, and both base quantities
				// go through the same research multiplier.
				var lastValue = GetBoostedCapacity (lastLevel.BoostedItems[i].ItemID, lastLevel.BoostedItems[i].Quantity);
				var nextValue = GetBoostedCapacity (_boostedItems[i].ItemID, _boostedItems[i].Quantity);
				list.Add (new ServiceIconUpgradeValueLabelData (
					item.icon,
					Localization.FormatLookup (
						LocalizationKeys.FMT_BUILDING_RESULTS_CAPACITY,
						item.Name,
						string.Empty),
					FormatUtils.FormatLargeNumberAsString(lastValue, false, 1),
					FormatUtils.FormatLargeNumberAsString(nextValue, false, 1),
					"ItemIcons/"
				));
			}
		}

		if(PowerBoost != 0) {
			var item = Managers.Inventory.GetItem (1);
			list.Add (new ServiceIconUpgradeValueLabelData (
				item.icon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_BUILDING_RESULTS_POWER_BOOST,
					item.Name,
					string.Empty),
				lastLevel.PowerBoost.ToString (),
				PowerBoost.ToString(),
				"ItemIcons/"
			));
		}
		// Each entry stores the previous level's count and is listed only when its count rises,
		// for example from 2 to 3.
		if(!BuildableBuildings.IsNullOrEmpty ()) {
			foreach(var item in BuildableBuildings) {
				item.LastQuantity = lastLevel.GetNumBuildable (item.BuildingID);
				if(item.Quantity > item.LastQuantity) {
					list.Add (item);
				}
			}
		}
		// The portal health and champion power rows both use PortalHealthIcon.
		if(PortalHealth != 0) {
			list.Add (new ServiceIconUpgradeValueLabelData (
				Managers.Hideout.PortalHealthIcon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_BUILDING_RESULTS_CHAMPION_HEALTH,
					string.Empty),
				lastLevel.PortalHealth.ToString (),
				PortalHealth.ToString(),
				string.Empty
				));
		}
		if(ChampionPower != 0) {
			list.Add (new ServiceIconUpgradeValueLabelData (
				Managers.Hideout.PortalHealthIcon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_BUILDING_RESULTS_CHAMPION_POWER,
					string.Empty),
				lastLevel.ChampionPower.ToString (),
				ChampionPower.ToString(),
				string.Empty
				));
		}
		if(HeroMaxMastery != 0) {
			list.Add (new ServiceIconUpgradeValueLabelData (
				Managers.Hideout.MasteryIcon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_BUILDING_RESULTS_MAX_MASTERY,
					string.Empty),
				lastLevel.HeroMaxMastery.ToString (),
				HeroMaxMastery.ToString(),
				string.Empty
				));
		}
		if(HeroMaxLevel != 0) {
			list.Add (new ServiceIconUpgradeValueLabelData (
				Managers.Hideout.XPIcon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_BUILDING_RESULTS_MAX_LEVEL,
					string.Empty),
				lastLevel.HeroMaxLevel.ToString (),
				HeroMaxLevel.ToString(),
				string.Empty
				));
		}
		if(VehicleMaxLevel != 0) {
			list.Add (new ServiceIconUpgradeValueLabelData (
				Managers.Hideout.VehicleIcon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_VEHICLE_MAX_LEVEL,
					string.Empty),
				lastLevel.VehicleMaxLevel.ToString (),
				VehicleMaxLevel.ToString(),
				string.Empty
				));
		}
		// The vehicle count and charge rows reuse the capacity format, with null in place of an
		// item name.
		if(VehicleNumBuildable != 0) {
			list.Add (new ServiceIconUpgradeValueLabelData (
				Managers.Hideout.VehicleIcon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_BUILDING_RESULTS_CAPACITY,
					null,
					string.Empty),
				lastLevel.VehicleNumBuildable.ToString (),
				VehicleNumBuildable.ToString(),
				string.Empty
				));
		}
		if(ChargeAmount != 0) {
			list.Add (new ServiceIconUpgradeValueLabelData (
				Managers.Hideout.ChargeIcon,
				Localization.FormatLookup (
					LocalizationKeys.FMT_BUILDING_RESULTS_CAPACITY,
					null,
					string.Empty),
				FormatUtils.FormatLargeNumberAsString(lastLevel.ChargeAmount, false, 1),
				FormatUtils.FormatLargeNumberAsString(ChargeAmount, false, 1),
				string.Empty
				));
		}
		return list;
	}

	/// <summary>
	/// Only baseAmount and the research bonus affect the result. For example, base 1000 with a
	/// bonus of 0.25 gives 1250, and the long cast drops any fraction.
	/// </summary>
	public long GetBoostedCapacity(int itemID, long baseAmount) {
		var researchBonus = Managers.Research.GetResearchBonus("silo_capacity_multiplier");
		return (long)(baseAmount * (1f + researchBonus));
	}
	public override string ToString () {
		return string.Format("ItemGen = {0} HeroMaxLevel = {1}",
			ItemGen ? string.Empty + ItemGen.itemID : "null",
			HeroMaxLevel);
	}

    /// <summary>
    /// Returns a new instance parsed from json, independent of this instance's own data.
    /// </summary>
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceBuildingUpgradeDefinition(json);
    }
}
