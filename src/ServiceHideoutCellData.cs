using DorvaDex.Data;
using UnityEngine;

public class ServiceHideoutCellData : ServiceData
{

	//=========================================================================
	// Private Variables
	//=========================================================================

	/// <summary>
	/// The id in the database of this HideoutCell.
	/// </summary> 
	[SerializeField]
	protected int _cellID;

	/// <summary>
	/// The id of the building contained in this cell.
	/// </summary>
	[SerializeField]
	protected int _buildingID;

	/// <summary>
	/// The upgrade level of the building contained in this cell.
	/// </summary>
	[SerializeField]
	protected int _level;

	/// <summary>
	/// The amount of generated material stored at this cell.
	/// </summary>
	protected long _storedAmount;

	/// <summary>
	/// The last time the cell updated generation.
	/// </summary>
	protected long _lastItemGeneration;

	/// <summary>
	/// The category of building which can be determined from the cell ID.
	/// </summary>
	public readonly BuildingSizeCategory Category;

	//=========================================================================
	// ServiceData Lifecycle
	//=========================================================================

	public ServiceHideoutCellData() { }

	/// <summary>
	/// A cell built without a building ID starts locked, and its generation clock starts now.
	/// </summary>
	public ServiceHideoutCellData(int cID, int bID = ServiceHideoutBuildingDefinition.LOCKED_LOT_ID, int level = 0)
	{
		_cellID = cID;
		_buildingID = bID;
		_level = level;
		_lastItemGeneration = DorvaDex.AbstractManagers.GameTime.seconds;
	}
	

	public ServiceHideoutCellData(JSONObject json)
	{
		json.FieldValue("cell_id", out this._cellID, 0);
		this.Category = (BuildingSizeCategory)json.ToJSONInt("slot_type", 0);
		// A missing building_id reads as locked, not empty.
		json.FieldValue("building_id", out this._buildingID, ServiceHideoutBuildingDefinition.LOCKED_LOT_ID);
		json.FieldValue("level", out this._level, 0);
		json.FieldValue("stored_amount", ref _storedAmount, 0);
		json.FieldValue("last_update_time", ref _lastItemGeneration, 0);
	}

	//=========================================================================
	// ServiceHideoutCellData Accessors
	//=========================================================================

	public int CellID
	{
		get { return _cellID; }
	}

	public int BuildingID
	{
		get { return _buildingID; }
	}

	public int Level
	{
		get { return _level; }
	}

	public bool IsUnlocked
	{
		// -1 is locked, 0 is an empty unlocked lot, and anything above 0 is a building.
		get { return (BuildingID >= ServiceHideoutBuildingDefinition.EMPTY_LOT_ID); }
	}

	public bool IsContructed
	{
		get { return (BuildingID > ServiceHideoutBuildingDefinition.EMPTY_LOT_ID); }
	}

	public long LastItemGeneration
	{
		get { return _lastItemGeneration; }
	}

	/// <summary>
	/// Returns the ItemID for the type of item this
	/// cell generates.
	/// </summary>
	/// <returns>The generated item ID associated with this cell's building's current level.</returns>
	public int GetGeneratedItemID()
	{
		ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(BuildingID);
		if (building == null) return 0;

		ServiceBuildingUpgradeDefinition level = building.GetLevel(Level);
		if (level == null || level.ItemGen == null) return 0;

		return level.ItemGen.itemID;
	}

	public long GetCurrentItemAmount()
	{
		ServiceHideoutBuildingDefinition building = Managers.Hideout.GetBuilding(BuildingID);
		if (building == null || building.ID == ServiceHideoutBuildingDefinition.EMPTY_LOT_ID) return 0;

		ServiceBuildingUpgradeDefinition level = building.GetLevel(Level);
		if (level == null || level.ItemGen == null) return 0;

		long timeSince = DorvaDex.AbstractManagers.GameTime.seconds - _lastItemGeneration;
		// Partial items are dropped, and stored plus produced is clamped to buildingCap. Example:
		// 90 minutes at 10 per hour gives 15.
		long currentAmount = _storedAmount + Mathf.FloorToInt(GetQuantityProducedOver(timeSince, level.ItemGen.GetQuantityPerHour()));
		if (currentAmount > level.ItemGen.buildingCap)
		{
			currentAmount = level.ItemGen.buildingCap;
		}
		
		return currentAmount;
	}

	public static float GetQuantityProducedOver(long seconds, long ratePerHour)
	{
		// Dividing 3600 by a zero rate gives infinity, so a rate of 0 yields infinity or NaN and
		// not 0.
		return seconds / (3600f / ratePerHour);
	}

	public static float GetTimeToProduce(long quantity, long ratePerHour)
	{
		// The inverse of GetQuantityProducedOver. Example: 5 items at 10 per hour take 1800
		// seconds.
		return ((float)quantity / ratePerHour) * 3600f;
	}

	//=========================================================================
	// ServiceData Utilities
	//=========================================================================

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceHideoutCellData(json);
	}

	//=========================================================================
	// ServiceHideoutCellData Utilities
	//=========================================================================

	public void Unlock()
	{
		_buildingID = ServiceHideoutBuildingDefinition.EMPTY_LOT_ID;
		_lastItemGeneration = DorvaDex.AbstractManagers.GameTime.seconds;
		// Level is set to 0 here, the same value as the empty lot ID.
		_level = ServiceHideoutBuildingDefinition.EMPTY_LOT_ID;
	}

	/// <summary>
	/// Banks what has been produced so far into the stored amount and restarts the production
	/// clock, so a claim that follows removes exactly what was shown.
	/// </summary>
	public void GenerateItems()
	{
		_storedAmount = GetCurrentItemAmount();
		_lastItemGeneration = DorvaDex.AbstractManagers.GameTime.seconds;
	}

	public void RemoveItems(long amount)
	{
		// There is no floor at zero, so removing more than is stored leaves a negative amount.
		_storedAmount -= amount;
	}

	public override string ToString ()
	{
		return string.Format("[ServiceHideoutCellData: CellID={0}, SpaceID={1}, IsUnlocked={2}, IsContructed={3}]", CellID, BuildingID, IsUnlocked, IsContructed);
	}
}
