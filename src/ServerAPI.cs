/*
 * Wraps the game server's endpoints as Unity coroutines. Each public method that returns
 * IEnumerator packs its arguments into a Hashtable under the key names its endpoint expects. It
 * then hands that table, an endpoint name and an optional callback to callAPI. callAPI adds a
 * default platform and any pending tutorial analytics, sends the request through the one
 * SynapseServer held by the singleton, and waits for the WWW to finish. A response that fails
 * IsResponseValid is broadcast as a connection message and ends quietly; a valid one is parsed as
 * JSON, passed to AbstractManagers.DispatchAPIResponse and then to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Static methods reach the single server through
/// SynapseBehaviourSingleton&lt;ServerAPI&gt;.Instance, so only one component instance is meant to
/// carry the connection.
/// </summary>
public class ServerAPI : SynapseBehaviourSingleton<ServerAPI>
{
	/// <summary>
	/// Created in OnAwake and then used by callAPI and RefreshServerCredentials; until it is set,
	/// those methods hit a null reference.
	/// </summary>
	private SynapseServer server;

	public ServerAPI()
	{
	}

	/// <summary>
	/// Builds the host object for the singleton; OnAwake, and with it the server connection, comes
	/// into being through this component.
	/// </summary>
	public static void CreateServerAPI()
	{
		GameObject gameObject = new GameObject("ServerAPI");
		// AddComponent on an active GameObject runs the component's Awake at once, so the server
		// exists as soon as this returns.
		gameObject.AddComponent<ServerAPI>();
		// Parenting under the authentication manager ties this object's lifetime and scene
		// placement to that manager's transform.
		gameObject.transform.SetParent(Managers.Authentication.transform);
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		// Assigned through Instance rather than this, after base.OnAwake has run, so the static
		// methods see the same field.
		SynapseBehaviourSingleton<ServerAPI>.Instance.server = new SynapseServer(AppInfo.SynapseServerUrl);
	}

	/// <summary>
	/// Reads the user ID and password at the moment of the call; later changes in AbstractManagers
	/// reach the server only when this is called again.
	/// </summary>
	public static void RefreshServerCredentials()
	{
		SynapseBehaviourSingleton<ServerAPI>.Instance.server.SetCredentials(AbstractManagers.UserID, AbstractManagers.Password);
	}

	/// <summary>
	/// Being an iterator, none of this body runs until the returned IEnumerator is stepped,
	/// normally by StartCoroutine; the public wrappers build args eagerly, but the platform and
	/// analytics are added only when the coroutine starts. The caller's Hashtable is changed in
	/// place.
	/// </summary>
	private static IEnumerator callAPI(string apiName, Hashtable args, APICallback callback)
	{
		// A platform the caller set (the purchase verifications) is kept.
		if (!args.ContainsKey("platform"))
		{
			args["platform"] = ServerAPI.GetPlatform();
		}
		// Pending tutorial analytics ride along on whichever request starts next, then are cleared
		// at once, so one payload is attached to one request.
		JSONObject tutorialAnalyticsData = Managers.Tutorial.GetTutorialAnalyticsPayload();
		if (tutorialAnalyticsData != null)
		{
			// Uses Add, not the indexer, so a table that already holds this key makes Add throw an
			// ArgumentException.
			args.Add("tutorial_analytics", tutorialAnalyticsData.ToString());
			Managers.Tutorial.ClearTutorialAnalytics();
		}
		WWW www = SynapseBehaviourSingleton<ServerAPI>.Instance.server.CallAPI(apiName, args, true);
		yield return www;
		if (!ServerAPI.IsResponseValid(www))
		{
			// On a bad response the callback is never invoked; callers learn of the failure only
			// through the broadcast messages sent by IsResponseValid.
			yield break;
		}
		JSONObject json = new JSONObject(www.text);
		// Shared dispatch runs before the caller's callback, so the callback sees whatever that
		// dispatch has already done with the same JSON.
		AbstractManagers.DispatchAPIResponse(json);
		if (callback != null)
		{
			callback(json);
		}
		yield break;
	}

	/// <summary>
	/// Default sent with every request whose args carry no platform key of their own.
	/// </summary>
	private static string GetPlatform()
	{
		return "android";
	}

	/// <summary>
	/// The transport error is tested first, so a response with both an error and a body counts as a
	/// connection error. Returns true only when there is no error and the body is non-empty.
	/// </summary>
	public static bool IsResponseValid(WWW www)
	{
		bool result;
		if (www.error != null)
		{
			Messenger<string>.Broadcast("CONNECTION_WWW_ERROR", www.error);
			result = false;
		}
		else if (string.IsNullOrEmpty(www.text))
		{
			// Sent with the empty or null text itself as the payload.
			Messenger<string>.Broadcast("CONNECTION_BAD_RESPONSE", www.text);
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// callback must not be null: the lambda calls it unchecked once a valid response has been
	/// dispatched.
	/// </summary>
	public static IEnumerator InitGame(Action<InitResponse> callback)
	{
		return ServerAPI.callAPI("init", new Hashtable(), delegate(JSONObject json)
		{
			callback(new InitResponse(json));
		});
	}

	public static IEnumerator UpdateGame()
	{
		// With no callback the reply only reaches AbstractManagers.DispatchAPIResponse.
		return ServerAPI.callAPI("update", new Hashtable(), null);
	}

	public static IEnumerator GetUserAccount(APICallback callback)
	{
		Hashtable args = new Hashtable();
		// Device model and OS string are sent as reported by Unity's SystemInfo, unparsed.
		args.Add("device_type", SystemInfo.deviceModel);
		args.Add("os_version", SystemInfo.operatingSystem);
		return ServerAPI.callAPI("getUserAccount", args, callback);
	}

	/// <summary>
	/// Sends the deck's units as a JSON array of their UnitID values in list order; an empty list
	/// sends an empty array. The array travels as a string, so the server receives text it must
	/// parse.
	/// </summary>
	public static IEnumerator SetDeckUnits(int deckID, List<ServiceCardData> units)
	{
		JSONObject unitCardIDs = new JSONObject(JSONObject.Type.ARRAY);
		foreach (ServiceCardData serviceCardData in units)
		{
			unitCardIDs.AddField(serviceCardData.UnitID);
		}
		Hashtable args = new Hashtable();
		args.Add("deck_id", deckID);
		args.Add("units", unitCardIDs.ToString());
		return ServerAPI.callAPI("setDeckUnits", args, null);
	}

	public static IEnumerator RankUp(int unitID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_id", unitID);
		return ServerAPI.callAPI("upgradeUnitRank", args, callback);
	}

	public static IEnumerator UnlockUnit(int unitID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_id", unitID);
		return ServerAPI.callAPI("unlockUnit", args, callback);
	}

	/// <summary>
	/// Items become a JSON object keyed by ItemID text with Quantity as a number; for example items
	/// 3×2 and 7×1 give an object mapping "3" to 2 and "7" to 1. The same encoding is used by
	/// SpeedUpTask, UseItem and BuyResources.
	/// </summary>
	public static IEnumerator AddUnitXP(int unitID, List<ServiceUserItemData> itemList, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_id", unitID);
		JSONObject itemData = new JSONObject(JSONObject.Type.OBJECT);
		foreach (ServiceUserItemData serviceUserItemData in itemList)
		{
			itemData.AddField(serviceUserItemData.ItemID.ToString(), (float)serviceUserItemData.Quantity);
		}
		args.Add("item_list", itemData.ToString());
		return ServerAPI.callAPI("addUnitXP", args, callback);
	}

	public static IEnumerator UpgradeUnitXP(int unitID, int targetLevel, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_id", unitID);
		args.Add("target_level", targetLevel);
		return ServerAPI.callAPI("upgradeUnitXP", args, callback);
	}

	public static IEnumerator StartBuilding(int cellID, int buildingID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("cell_id", cellID);
		args.Add("building_id", buildingID);
		return ServerAPI.callAPI("startBuilding", args, callback);
	}

	/// <summary>
	/// Same endpoint as StartBuilding; only the added instant flag of 1 tells the two requests
	/// apart.
	/// </summary>
	public static IEnumerator BuildImmediately(int cellID, int buildingID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("cell_id", cellID);
		args.Add("building_id", buildingID);
		args.Add("instant", 1);
		return ServerAPI.callAPI("startBuilding", args, callback);
	}

	public static IEnumerator StartUpgradeBuilding(int cellID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("cell_id", cellID);
		return ServerAPI.callAPI("startUpgradeBuilding", args, callback);
	}

	/// <summary>
	/// Same endpoint as StartUpgradeBuilding, told apart by instant = 1.
	/// </summary>
	public static IEnumerator UpgradeBuildingImmediately(int cellID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("cell_id", cellID);
		args.Add("instant", 1);
		return ServerAPI.callAPI("startUpgradeBuilding", args, callback);
	}

	public static IEnumerator AssignUnitToBuilding(int unitID, int cellID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_id", unitID);
		args.Add("cell_id", cellID);
		return ServerAPI.callAPI("assignUnitTraining", args, callback);
	}

	/// <summary>
	/// Same endpoint as AssignUnitToBuilding, told apart by instant = 1.
	/// </summary>
	public static IEnumerator InstantTrainUnit(int unitID, int cellID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("unit_id", unitID);
		args.Add("cell_id", cellID);
		args.Add("instant", 1);
		return ServerAPI.callAPI("assignUnitTraining", args, callback);
	}

	public static IEnumerator ClaimResourcesFromBuilding(int cellID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("cell_id", cellID);
		return ServerAPI.callAPI("claimBuildingResources", args, callback);
	}

	public static IEnumerator CompleteTask(int taskID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		// The taskID parameter is sent under the key task_index.
		args.Add("task_index", taskID);
		return ServerAPI.callAPI("completeUserTask", args, callback);
	}

	public static IEnumerator RushTask(int taskID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("task_index", taskID);
		return ServerAPI.callAPI("rushUserTask", args, callback);
	}

	public static IEnumerator SpeedUpTask(List<ServiceUserItemData> itemList, ServiceTaskData task, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		JSONObject itemData = new JSONObject(JSONObject.Type.OBJECT);
		foreach (ServiceUserItemData serviceUserItemData in itemList)
		{
			itemData.AddField(serviceUserItemData.ItemID.ToString(), (float)serviceUserItemData.Quantity);
		}
		args.Add("item_list", itemData.ToString());
		// Only TaskIndex is read from task, so task must not be null.
		args.Add("task_index", task.TaskIndex);
		return ServerAPI.callAPI("speedUpUserTask", args, callback);
	}

	/// <summary>
	/// Posts to the chest speed-up endpoint, sending the chest's Slot and ChestType alongside the
	/// item list.
	/// </summary>
	public static IEnumerator UseItem(List<ServiceUserItemData> itemList, ServiceUserChestData chest, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		JSONObject itemData = new JSONObject(JSONObject.Type.OBJECT);
		foreach (ServiceUserItemData serviceUserItemData in itemList)
		{
			itemData.AddField(serviceUserItemData.ItemID.ToString(), (float)serviceUserItemData.Quantity);
		}
		args.Add("item_list", itemData.ToString());
		args.Add("chest_slot", chest.Slot);
		args.Add("chest_type", chest.ChestType);
		return ServerAPI.callAPI("speedUpUserChest", args, callback);
	}

	public static IEnumerator SetUserFlag<T>(string flag, T value, APICallback callback)
	{
		Hashtable args = new Hashtable();
		args.Add("flag", flag);
		// The value is stored as an object; how it is written into the request depends on
		// SynapseServer.CallAPI.
		args.Add("value", value);
		return ServerAPI.callAPI("setUserFlag", args, callback);
	}

	/// <summary>
	/// The caller's table is sent as is and, once the coroutine runs, gains a platform key and
	/// possibly tutorial_analytics.
	/// </summary>
	public static IEnumerator SetUserFlags(Hashtable args, APICallback callback)
	{
		return ServerAPI.callAPI("setUserFlags", args, callback);
	}

	public static IEnumerator ExploreMission(int missionID, int amount, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("mission_id", missionID);
		args.Add("explore_amount", amount);
		return ServerAPI.callAPI("exploreMission", args, callback);
	}

	public static IEnumerator StartBattle(TCombatType combatType, string battleID, int difficulty, APICallback callback)
	{
		Hashtable args = new Hashtable();
		args.Add("type", (int)combatType);
		args.Add("battle_id", battleID);
		// Doubled braces are literal braces in string.Format, so difficulty 2 yields the JSON text
		// {"difficulty":2}.
		args.Add("extra_battle_data", string.Format("{{\"difficulty\":{0}}}", difficulty));
		return ServerAPI.callAPI("startBattle", args, callback);
	}

	public static IEnumerator EndBattle(CombatTrackingData trackingData, APICallback callback)
	{
		Hashtable args = new Hashtable();
		args.Add("battle_id", trackingData.BattleID);
		// The win flag is sent as 1 for a win and 0 otherwise.
		args.Add("is_win", (!trackingData.IsWinner) ? 0 : 1);
		args.Add("results", trackingData.GetPlayEventsAsJSON());
		return ServerAPI.callAPI("endBattle", args, callback);
	}

	public static IEnumerator SwitchCombatMode(int mode, APICallback callback)
	{
		Hashtable args = new Hashtable();
		args.Add("combat_mode", mode);
		return ServerAPI.callAPI("switchCombatMode", args, callback);
	}

	public static IEnumerator CompleteQuest(int questID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		// The quest ID goes to the achievement endpoint under achievement_id.
		args.Add("achievement_id", questID);
		return ServerAPI.callAPI("completeAchievement", args, callback);
	}

	public static IEnumerator ClaimRewardChest(int chest_type, int slot, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("chest_type", chest_type);
		args.Add("slot", slot);
		return ServerAPI.callAPI("claimRewardChest", args, callback);
	}

	public static IEnumerator SpeedUpRewardChest(int chest_type, int slot, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("chest_type", chest_type);
		args.Add("slot", slot);
		return ServerAPI.callAPI("speedUpRewardChest", args, callback);
	}

	public static IEnumerator GetTempMissionChest(int missionID, int difficulty, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("mission_id", missionID);
		args.Add("difficulty", difficulty);
		return ServerAPI.callAPI("temp_getRewardChest", args, callback);
	}

	public static IEnumerator BuyStoreItem(int storeItemID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("item_id", storeItemID);
		return ServerAPI.callAPI("buyStoreItem", args, callback);
	}

	/// <summary>
	/// Uses the same ItemID-to-Quantity object encoding as AddUnitXP.
	/// </summary>
	public static IEnumerator BuyResources(List<ServiceUserItemData> itemList, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		JSONObject itemData = new JSONObject(JSONObject.Type.OBJECT);
		foreach (ServiceUserItemData serviceUserItemData in itemList)
		{
			itemData.AddField(serviceUserItemData.ItemID.ToString(), (float)serviceUserItemData.Quantity);
		}
		args.Add("item_list", itemData.ToString());
		return ServerAPI.callAPI("buyResources", args, callback);
	}

	public static IEnumerator GetStoreData(APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getStoreData", args, callback);
	}

	public static IEnumerator VerifyPurchaseKong(int storeItemID, string platform, string receiptData, string authToken, APICallback callback)
	{
		// receiptData is expected as two comma-separated parts; "abc,123" sends receipt_data "abc"
		// and id_list "123".
		string[] idSplit = receiptData.Split(new char[]
		{
			','
		});
		Hashtable args = new Hashtable();
		args.Add("platform", platform);
		args.Add("store_item_id", storeItemID);
		args.Add("receipt_data", idSplit[0]);
		// Without a comma idSplit has one element and this line throws IndexOutOfRangeException
		// before any coroutine exists. Parts after the second comma are dropped.
		args.Add("id_list", idSplit[1]);
		args.Add("kong_auth_token", authToken);
		return ServerAPI.callAPI("verifyPurchase", args, callback);
	}

	public static IEnumerator VerifyPurchaseIOS(int storeItemID, string receiptData, APICallback callback)
	{
		Hashtable args = new Hashtable();
		// The fixed platform string is kept by callAPI because the key is already present.
		args.Add("platform", "iOS");
		args.Add("store_item_id", storeItemID);
		args.Add("receipt_data", receiptData);
		return ServerAPI.callAPI("verifyPurchase", args, callback);
	}

	public static IEnumerator VerifyPurchaseAndroid(int storeItemID, string receiptData, string signature, APICallback callback)
	{
		Hashtable args = new Hashtable();
		args.Add("platform", "Android");
		args.Add("store_item_id", storeItemID);
		args.Add("receipt_data", receiptData);
		args.Add("signature", signature);
		return ServerAPI.callAPI("verifyPurchase", args, callback);
	}

	public static IEnumerator VerifyPurchaseMock(int storeItemID, APICallback callback)
	{
		Hashtable args = new Hashtable();
		args.Add("platform", "Mock");
		args.Add("store_item_id", storeItemID);
		return ServerAPI.callAPI("verifyPurchase", args, callback);
	}

	/// <summary>
	/// No callback; leaderboard data is handled only by the shared response dispatch.
	/// </summary>
	public static IEnumerator LoadLeaderboards()
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getLeaderboards", args, null);
	}

	public static IEnumerator MarkMessageRead(int mailID, int mailType, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("mail_id", mailID);
		args.Add("mail_type", mailType);
		return ServerAPI.callAPI("markMessageAsRead", args, callback);
	}

	public static IEnumerator DeleteMessage(int mailID, int mailType, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("mail_id", mailID);
		args.Add("mail_type", mailType);
		return ServerAPI.callAPI("deleteMessage", args, callback);
	}

	public static IEnumerator ClaimMessageRewards(int mailID, int mailType, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("mail_id", mailID);
		args.Add("mail_type", mailType);
		return ServerAPI.callAPI("claimMessageRewards", args, callback);
	}

	public static IEnumerator GetMailMessages(APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getMailMessages", args, callback);
	}

	public static IEnumerator RecordPerformanceData(JSONObject performanceData)
	{
		Hashtable args = new Hashtable();
		// The performance JSON is serialized to a string here, when the method is called, not when
		// the coroutine runs.
		args.Add("performance_data", performanceData.ToString());
		return ServerAPI.callAPI("recordPerformanceData", args, null);
	}

	public static IEnumerator RecordSessionEnd(string sessionID)
	{
		Hashtable args = new Hashtable();
		// Session ends are recorded through the generic event endpoint under the fixed category
		// session_ends.
		args.Add("category", "session_ends");
		args.Add("session_id", sessionID);
		return ServerAPI.callAPI("recordEvent", args, null);
	}

	public static IEnumerator SetAvatarData(ServiceChampionData championData)
	{
		Hashtable args = new Hashtable();
		args.Add("head_asset", championData.HeadAsset);
		args.Add("eye_color", championData.EyeColor);
		args.Add("hair_asset", championData.HairAsset);
		args.Add("hair_color", championData.HairColor);
		args.Add("body_asset", championData.BodyAsset);
		// The body color field is filled from the champion's SkinColor.
		args.Add("body_color", championData.SkinColor);
		args.Add("weapon_asset", championData.WeaponAsset);
		args.Add("weapon_color", championData.WeaponColor);
		return ServerAPI.callAPI("setAvatarData", args, null);
	}

	public static IEnumerator SetAvatarName(string name)
	{
		Hashtable args = new Hashtable();
		args.Add("name", name);
		return ServerAPI.callAPI("setAvatarName", args, null);
	}

	public static IEnumerator GetRiftMap()
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getRiftMap", args, null);
	}

	public static IEnumerator GetUserBaseData(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("getPlayerBaseData", args, callback);
	}

	/// <summary>
	/// Coordinates are passed through unchanged, with x0/y0 as the minimum and x1/y1 as the
	/// maximum; they are not reordered if given swapped.
	/// </summary>
	public static IEnumerator GetRiftMapData(int x0, int y0, int x1, int y1, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("x_min", x0);
		args.Add("y_min", y0);
		args.Add("x_max", x1);
		args.Add("y_max", y1);
		return ServerAPI.callAPI("getRiftMapData", args, callback);
	}

	public static IEnumerator SendVehicleToDestination(int vehicleID, int x, int y, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		args.Add("x", x);
		args.Add("y", y);
		return ServerAPI.callAPI("sendVehicleToDestination", args, callback);
	}

	public static IEnumerator RecallVehicleToHome(int vehicleID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		return ServerAPI.callAPI("recallVehicleToHome", args, callback);
	}

	public static IEnumerator BuildVehicle(string name, int hullID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("hull_id", hullID);
		args.Add("vehicle_name", name);
		return ServerAPI.callAPI("buildUserVehicle", args, callback);
	}

	public static IEnumerator BuildVehicleImmediate(string name, int hullID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("hull_id", hullID);
		args.Add("vehicle_name", name);
		return ServerAPI.callAPI("buildUserVehicleImmediate", args, callback);
	}

	public static IEnumerator RenameVehicle(int vehicleID, string name, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		args.Add("new_vehicle_name", name);
		return ServerAPI.callAPI("renameUserVehicle", args, callback);
	}

	public static IEnumerator SetVehicleLoadout(int vehicleID, Dictionary<int, int> loadout, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		JSONObject equipmentObject = new JSONObject(JSONObject.Type.ARRAY);
		foreach (KeyValuePair<int, int> keyValuePair in loadout)
		{
			// Each loadout entry becomes an object with both ID and charge as strings; the entry
			// 12→3 becomes {"vehicle_equipment_id":"12","charge":"3"}. Entries follow the
			// dictionary's enumeration order.
			JSONObject slotObject = new JSONObject(JSONObject.Type.OBJECT);
			slotObject.AddField("vehicle_equipment_id", keyValuePair.Key.ToString());
			slotObject.AddField("charge", keyValuePair.Value.ToString());
			equipmentObject.Add(slotObject);
		}
		// Unlike the other JSON arguments, this is stored as a JSONObject rather than its string
		// form, so its wire format depends on SynapseServer.CallAPI.
		args.Add("equipment", equipmentObject);
		return ServerAPI.callAPI("setVehicleLoadout", args, callback);
	}

	public static IEnumerator UpgradeVehicle(int vehicleID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		return ServerAPI.callAPI("startUpgradeUserVehicle", args, callback);
	}

	public static IEnumerator UpgradeVehicleImmediate(int vehicleID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		return ServerAPI.callAPI("upgradeVehicleImmediate", args, callback);
	}

	public static IEnumerator SpeedupVehicle(string vehicleID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		return ServerAPI.callAPI("speedupVehicle", args, callback);
	}

	/// <summary>
	/// The quantity is a long, so counts beyond the int range can be sent.
	/// </summary>
	public static IEnumerator ChargeEquipment(int equipmentID, long count, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_equipment_id", equipmentID);
		args.Add("quantity", count);
		return ServerAPI.callAPI("chargeVehicleEquipment", args, callback);
	}

	public static IEnumerator ChargeEquipmentImmediate(int equipmentID, long count, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_equipment_id", equipmentID);
		args.Add("quantity", count);
		return ServerAPI.callAPI("chargeVehicleEquipmentImmediate", args, callback);
	}

	public static IEnumerator getVehicleBattleResults(APICallback callback)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getVehicleBattleResults", args, callback);
	}

	public static IEnumerator GetVehicleStatusUpdate(APICallback callback)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getVehicleStatusUpdate", args, callback);
	}

	public static IEnumerator ClaimVehicleCargo(string vehicleID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("vehicle_index", vehicleID);
		return ServerAPI.callAPI("claimVehicleCargo", args, callback);
	}

	public static IEnumerator GetVehicleBattleDataByUUID(string battleID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("battle_uuid", battleID);
		return ServerAPI.callAPI("getVehicleBattleDataByUUID", args, callback);
	}

	public static IEnumerator StartResearch(int researchID, bool instant, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("research_id", researchID);
		// The instant key is left out entirely when false rather than sent as 0.
		if (instant)
		{
			args.Add("instant", 1);
		}
		return ServerAPI.callAPI("startResearch", args, callback);
	}

	public static IEnumerator CreateGuild(string name, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("guild_name", name);
		return ServerAPI.callAPI("createGuild", args, callback);
	}

	public static IEnumerator JoinGuild(string guildID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("guild_id", guildID);
		return ServerAPI.callAPI("joinGuild", args, callback);
	}

	public static IEnumerator AcceptGuildInvite(string guildID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("guild_id", guildID);
		return ServerAPI.callAPI("acceptGuildInvite", args, callback);
	}

	public static IEnumerator DeclineGuildInvite(string guildID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("guild_id", guildID);
		return ServerAPI.callAPI("declineGuildInvite", args, callback);
	}

	public static IEnumerator RevokeGuildInvite(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("revokeGuildInvite", args, callback);
	}

	public static IEnumerator LeaveGuild(APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("leaveGuild", args, callback);
	}

	public static IEnumerator GetGuild(string guildID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("guild_id", guildID);
		return ServerAPI.callAPI("getGuildData", args, callback);
	}

	public static IEnumerator SetGuildSettings(string message, int recruitmentStatus, int minRating, int minStrength, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		// A null message is sent as an empty string, so the text key is always present.
		args.Add("text", string.IsNullOrEmpty(message) ? string.Empty : message);
		args.Add("recruitment_status", recruitmentStatus);
		args.Add("min_rating", minRating);
		args.Add("min_strength", minStrength);
		return ServerAPI.callAPI("setAllGuildSettings", args, callback);
	}

	public static IEnumerator KickPlayer(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("kickGuildMember", args, callback);
	}

	public static IEnumerator DemoteMember(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("demoteMember", args, callback);
	}

	public static IEnumerator PromoteMember(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("promoteMember", args, callback);
	}

	public static IEnumerator AssignLeader(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("assignGuildLeader", args, callback);
	}

	public static IEnumerator InvitePlayer(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("sendGuildInvite", args, callback);
	}

	public static IEnumerator RequestRecruits(string search, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		// An empty search omits the name filter, so the server gets no name constraint; search
		// itself must not be null.
		if (search.Length > 0)
		{
			args.Add("name", search);
		}
		return ServerAPI.callAPI("getUsersLFG", args, callback);
	}

	public static IEnumerator RequestRecruitingGuilds(APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getRecruitingGuilds", args, callback);
	}

	/// <summary>
	/// Each Vector2Int holds a range as x = minimum and y = maximum, so members (5, 20) sends
	/// min_members 5 and max_members 20.
	/// </summary>
	public static IEnumerator RequestRecruitingGuilds(Vector2Int members, Vector2Int rating, bool hasBonus, string name, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("min_members", members.x);
		args.Add("max_members", members.y);
		args.Add("min_rating", rating.x);
		args.Add("max_rating", rating.y);
		// bonus_only is added only when true, and guild_name only when non-empty, so absent
		// filters are not sent at all.
		if (hasBonus)
		{
			args.Add("bonus_only", 1);
		}
		if (!string.IsNullOrEmpty(name))
		{
			args.Add("guild_name", name);
		}
		return ServerAPI.callAPI("getRecruitingGuilds", args, callback);
	}

	public static IEnumerator RequestTopGuilds(APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getTopGuilds", args, callback);
	}

	/// <summary>
	/// Profile data is fetched from the guild member deck endpoint for the given user.
	/// </summary>
	public static IEnumerator RequestProfileData(string userID, APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		args.Add("target_user_id", userID);
		return ServerAPI.callAPI("getGuildMemberDeck", args, callback);
	}

	public static IEnumerator RequestGuildFeed(APICallback callback = null)
	{
		Hashtable args = new Hashtable();
		return ServerAPI.callAPI("getGuildFeed", args, callback);
	}
}
