using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Holds the player's timed reward chests (one per slot, mission and arena) from the "pvp_chests"
/// list of the replies, and sends the claim and speed-up requests for them.
/// </summary>
public class SafesManager : AbstractManager
{
	protected List<ServiceUserChestData> _pvpChests = new List<ServiceUserChestData>();

	public List<ServiceUserChestData> ServerPVPChests { get { return _pvpChests; } }

	/// <summary>
	/// True when the player holds chests and none of the slots is empty.
	/// </summary>
	public bool ServerPVPChestsFull {
		get { return _pvpChests.Count > 0 && _pvpChests.TrueForAll(chest => !chest.IsEmpty); }
	}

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
		if (json.HasField("pvp_chests"))
		{
			json.FieldValue("pvp_chests", ref _pvpChests);
			Messenger<List<ServiceUserChestData>>.Broadcast(GameEvent.PVP_CHESTS_UPDATED, _pvpChests);
		}
	}

	public bool CanAnySafeBeOpened()
	{
		return _pvpChests.Exists(chest => !chest.IsEmpty && chest.GetStatus() == ServiceUserChestData.ChestStatus.Complete);
	}

	public void LoadSafesPopup()
	{
		ResourcePopup.StaticLoadAndOpenPopup<SafesPopup>();
	}

	/// <summary>
	/// The reply carries the new chest list and the "reward_data" that the store manager shows.
	/// </summary>
	public void ClaimChest(int chestType, int slot)
	{
		StartCoroutine(ServerAPI.ClaimRewardChest(chestType, slot));
	}

	public void SpeedUpChest(ServiceUserChestData chest)
	{
		SpeedUpPopup popup = ResourcePopup.StaticLoadAndOpenPopup<SpeedUpPopup>();
		if (popup)
		{
			popup.Populate(chest, (itemID, cost) => {
				StartCoroutine(ServerAPI.SpeedUpRewardChest(chest.ChestType, chest.Slot));
			});
		}
	}
}
