/*
 * Keeps the current player's data and the level and power limits from server responses. Its
 * getters return fixed fallbacks while no user data has arrived.
 */
using DorvaDex.AbstractManagers;
using DorvaDex.Data;

public class UserManager : AbstractManager {
	public ServiceUserData UserData;
	private int maxPlayerLevel;
	private int maxUnitPower;

	public string UserName { 
		get { return UserData != null ? UserData.Name : null; }
	}

	public override void PreInit () {
	}

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	/// <summary>
	/// Replaces UserData and broadcasts "UPDATED_DATA_USER" only when "user_data" is present. The
	/// two limits use their current values as defaults, so a response without them keeps what was
	/// stored before.
	/// </summary>
	public override void OnAPIResponse (JSONObject json)
	{
		base.OnAPIResponse(json);

		if(json.HasField("user_data")) 
		{
			json.FieldValue("user_data", out UserData);
			Messenger.Broadcast("UPDATED_DATA_USER");
		}

		json.FieldValue("max_player_level", out maxPlayerLevel, maxPlayerLevel);
		json.FieldValue("max_unit_power", out maxUnitPower, maxUnitPower);
	}

	public long GetPowerUsage() {
		return (UserData == null) ? 0 : UserData.PowerUsage;
	}

	public long GetPowerCapacity() {
		return (UserData == null) ? 0 : UserData.PowerCapacity;
	}

	public long GetChargeCapacity() {
		return (UserData == null) ? 0 : UserData.ChargeCapacity;
	}

	/// <summary>
	/// Returns -1 when there is no data, no capacity list, or no entry for the item. Otherwise it
	/// returns the quantity of the first entry with that item ID.
	/// </summary>
	public long GetResourceCapacity(int item_id) {
		if( UserData==null || UserData.ResourceCapacity==null )
			return -1;

		ServiceUserItemData data = UserData.ResourceCapacity.Find(r => r.ItemID==item_id );

		if( data!=null )
			return data.Quantity;

		return -1;
	}

	public int GetMaxHeroLevel () {
		return (UserData == null) ? 1 : UserData.MaxHeroLevel;
	}
	
	public int GetMaxMasteryLevel () {
		return (UserData == null) ? 0 : UserData.MaxHeroMastery;
	}

	public int GetLevel() {
		return (UserData == null) ? 1 : UserData.Level;
	}

	public int GetMaxPlayerLevel()
	{
		return maxPlayerLevel;
	}

	public int GetMaxUnitPower()
	{
		return maxUnitPower;
	}

	/// <summary>
	/// Gives the fraction of the current level's XP range already earned. Example: XP 150 with
	/// bounds 100 and 200 gives 0.5. This is float division, so equal bounds give Infinity or NaN
	/// rather than an exception.
	/// </summary>
	public float GetLevelProgress() {
		return (UserData == null) ? 0.0f : ((float)UserData.XP - (float)UserData.PrevLevelXP)/((float)UserData.NextLevelXP - (float)UserData.PrevLevelXP);
	}
}
