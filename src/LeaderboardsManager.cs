/*
 * Holds the leaderboards the server last sent. LoadLeaderboards only starts the request; the list
 * changes later, when OnAPIResponse sees a reply that carries the field.
 */
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Loads the leaderboards on request; the reply's "leaderboards" list is broadcast as
/// LEADERBOARDS_UPDATED.
/// </summary>
public class LeaderboardsManager : AbstractManager {
	private List<ServiceLeaderboardData> leaderboards = new List<ServiceLeaderboardData>();

	public List<ServiceLeaderboardData> Leaderboards { get { return leaderboards; } }

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json) {
		if (json.HasField("leaderboards")) {
			// The field is read into the held list before the broadcast, so listeners get the same
			// list that Leaderboards returns.
			json.FieldValue("leaderboards", ref leaderboards);
			Messenger<List<ServiceLeaderboardData>>.Broadcast("LEADERBOARDS_UPDATED", leaderboards);
		}
	}

	public void LoadLeaderboards() {
		StartCoroutine(ServerAPI.LoadLeaderboards());
	}
}
