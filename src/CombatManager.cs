using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Holds the player's combat mode and the battle rules the server tunes, and starts battles: it
/// asks the server for the battle, opens the combat screen and hands the battle to the scene's
/// controller once that controller has started.
/// </summary>
public class CombatManager : AbstractManager {
	/// <summary>
	/// The reply field of "startBattle" that carries the battle (ServiceCombatData).
	/// </summary>
	public const string COMBAT_DATA_KEY = "combat_data";

	/// <summary>
	/// Older name for the modes of the global CombatMode enum, kept for the callers that still use
	/// it; the values are the enum's.
	/// </summary>
	public static class CombatMode {
		public const global::CombatMode ClassicPVP = global::CombatMode.ClassicPVP;
		public const global::CombatMode Tutorial = global::CombatMode.Tutorial;
	}

	private global::CombatMode combatMode = global::CombatMode.Affinity;

	/// <summary>
	/// Cards each side holds after drawing; config_data "hand_size" replaces it.
	/// </summary>
	public int HandSize = 4;

	/// <summary>
	/// An affinity battle still undecided after this many rounds is lost on time; config_data
	/// "max_rounds" replaces it.
	/// </summary>
	public int maxRounds = 10;

	public string PerformanceSection { get { return "combat"; } }

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json) {
		JSONObject userData;
		if (json.TryGetField("user_data", out userData) && userData.HasField("combat_mode")) {
			int mode = (int)combatMode;
			userData.FieldValue("combat_mode", out mode, mode);
			combatMode = (global::CombatMode)mode;
		}
		JSONObject configData;
		if (json.TryGetField("config_data", out configData)) {
			configData.FieldValue("hand_size", out HandSize, HandSize);
			configData.FieldValue("max_rounds", out maxRounds, maxRounds);
		}
	}

	public global::CombatMode GetCombatMode() {
		return combatMode;
	}

	/// <summary>
	/// The new mode applies at once (the settings menu is rebuilt right after) and is stored with
	/// the player's data on the server.
	/// </summary>
	public void SetCombatMode(global::CombatMode mode) {
		combatMode = mode;
		StartCoroutine(ServerAPI.SwitchCombatMode((int)mode, null));
	}

	/// <summary>
	/// The battle id goes into the screen parameters, where every combat controller reads it. The
	/// combat screen opens only once the server has sent the battle.
	/// </summary>
	public void StartBattle(TCombatType combatType, string battleID, int difficulty) {
		Managers.Display.ScreenParams["battle_id"] = battleID;
		Managers.Performance.BeginReporting(PerformanceSection);
		StartCoroutine(ServerAPI.StartBattle(combatType, battleID, difficulty, OnBattleStarted));
	}

	private void OnBattleStarted(JSONObject json) {
		JSONObject battle;
		if (!json.TryGetField(COMBAT_DATA_KEY, out battle)) {
			Debug.LogWarning("startBattle reply has no " + COMBAT_DATA_KEY);
			return;
		}
		ServiceCombatData combatData = new ServiceCombatData(battle);
		// The navigation callback runs after the scene has loaded and its objects have started.
		Managers.Display.NavigateTo(TScreen.Combat, () => HandOver(combatData));
	}

	/// <summary>
	/// The affinity controller is called directly; the tactics and realtime controllers listen for
	/// COMBAT_DATA_LOADED.
	/// </summary>
	private void HandOver(ServiceCombatData combatData) {
		BattleController affinity = combatMode == global::CombatMode.Tactics ? null : FindObjectOfType<BattleController>();
		if (affinity != null) {
			affinity.InitializeCombat(combatData);
		} else {
			Messenger<ServiceCombatData>.Broadcast("COMBAT_DATA_LOADED", combatData);
		}
	}
}
