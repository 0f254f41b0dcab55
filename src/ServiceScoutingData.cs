/*
 * Tracks one timed scouting trip to a point of interest as a start time plus arrival, duration and
 * return delays in game seconds. GetStatus finds the phase by comparing GameTime.seconds with
 * these cumulative deadlines. StartMission and ClaimRewards set or clear the start, and SpeedUp
 * shifts the start back so the current phase ends now.
 */
using DorvaDex.AbstractManagers;
using DorvaDex.Data;

public class ServiceScoutingData : ServiceData
{
	public enum ScoutingStatus
	{
		Inactive = 0, // Player hasn't begun scouting.
		Approaching = 1, // Player is approaching this poi.
		Fighting = 2, // Player is currently fighting/harvesting.
		Returning = 3,
		Complete = 4,
		Claimed = 5,
	}

	public string LocationID;

	public int POIID;

	public long StartTime;
	public long ArrivalDelay;
	public long ReturnDelay;

	public long Duration;

	public ServiceAssetPrefabData ModelPrefab;

	public long EndTime { get { return StartTime + ArrivalDelay + Duration + ReturnDelay; } }

	public ServiceScoutingData()
	{ }

	public ServiceScoutingData(JSONObject json)
	{
		json.FieldValue("location_id", out LocationID, string.Empty);
		json.FieldValue("poi_id", out POIID, 0);
		json.FieldValue("start_time", out StartTime, 0L);
		json.FieldValue("arrival_delay", out ArrivalDelay, 0L);
		json.FieldValue("duration", out Duration, 0L);
		json.FieldValue("return_delay", out ReturnDelay, 0L);
		if (json.HasField("model_asset"))
			json.FieldValue("model_asset", out ModelPrefab);
	}

	public ScoutingStatus GetStatus()
	{
		// A start of zero or below means not started, which is how ClaimRewards resets it.
		// Example: start 100 with delays of 10 arrival, 20 duration and 10 return gives EndTime
		// 140. At time 125, arrival (110) has passed but 130 has not, so the status is Fighting.
		if (StartTime <= 0)
			return ScoutingStatus.Inactive;

		if (EndTime <= GameTime.seconds)
			return ScoutingStatus.Complete;

		if (StartTime + ArrivalDelay + Duration <= GameTime.seconds)
			return ScoutingStatus.Returning;

		if (StartTime + ArrivalDelay <= GameTime.seconds)
			return ScoutingStatus.Fighting;

		if (StartTime <= GameTime.seconds)
			return ScoutingStatus.Approaching;

		return ScoutingStatus.Inactive;
	}

	#region Factory

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceScoutingData(json);
	}
	#endregion Factory

	public void StartMission()
	{
		StartTime = GameTime.seconds;
	}

	public void ClaimRewards()
	{
		StartTime = -1;
	}

	public void SpeedUp()
	{
		switch(GetStatus())
		{
			case ScoutingStatus.Inactive:
				break;
			case ScoutingStatus.Approaching:
				// Moves StartTime back by the time left in the current phase. For example, start
				// 100, arrival 50 and now 120 give 100 - 30 = 70, so arrival lands at 120 and the
				// status becomes Fighting.
				StartTime -= StartTime + ArrivalDelay - GameTime.seconds;
				break;
			case ScoutingStatus.Fighting:
				StartTime -= StartTime + ArrivalDelay + Duration - GameTime.seconds;
				break;
			case ScoutingStatus.Returning:
				StartTime -= StartTime + ArrivalDelay + Duration + ReturnDelay - GameTime.seconds;
				break;
			case ScoutingStatus.Complete:
				break;
		}
	}
}
