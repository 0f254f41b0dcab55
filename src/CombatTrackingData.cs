using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Records one battle as it is fought: its id, the cards played (sent to the server as the
/// battle's results) and the outcome.
/// </summary>
public class CombatTrackingData {
	public enum CombatStatus {
		None,
		Won,
		PlayerWon,
		EnemyWon,
		LostHealth,
		LostTime
	}

	private struct PlayEvent {
		public int Turn;
		public int CombatUID;
		public int SlotID;
	}

	private readonly List<PlayEvent> playEvents = new List<PlayEvent>();

	public string BattleID;

	public CombatStatus Status { get; private set; }

	public bool IsSurrender { get; set; }

	public bool HasOutcome { get { return IsSurrender || Status != CombatStatus.None; } }

	/// <summary>
	/// A surrender always loses, whatever status was set before it.
	/// </summary>
	public bool IsWinner { get { return !IsSurrender && (Status == CombatStatus.Won || Status == CombatStatus.PlayerWon); } }

	/// <summary>
	/// The first outcome stands: a later status (e.g. the round limit after a commander fell) is
	/// ignored.
	/// </summary>
	public void SetStatus(CombatStatus status) {
		if (Status == CombatStatus.None) {
			Status = status;
		}
	}

	public void AddPlayEvent(int turn, int combatUID, int slotID) {
		playEvents.Add(new PlayEvent { Turn = turn, CombatUID = combatUID, SlotID = slotID });
	}

	/// <summary>
	/// An array in the shape of a battle's play_map units: [{"id":uid,"slot":slot,"turn":turn}].
	/// </summary>
	public string GetPlayEventsAsJSON() {
		JSONObject events = new JSONObject(JSONObject.Type.ARRAY);
		foreach (PlayEvent playEvent in playEvents) {
			JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
			entry.AddField("id", playEvent.CombatUID);
			entry.AddField("slot", playEvent.SlotID);
			entry.AddField("turn", playEvent.Turn);
			events.Add(entry);
		}
		return events.ToString();
	}
}
