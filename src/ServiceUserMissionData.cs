using DorvaDex.AbstractManagers;
using DorvaDex.Data;

/// <summary>
/// The player's mission energy (lanterns), spent to explore completed missions. The server's
/// "current_energy" holds until "refresh_time"; then the energy is full again, and every
/// "refresh_interval" seconds after that.
/// </summary>
public class ServiceUserMissionData : ServiceData {
	public readonly int currentEnergy;
	public readonly int MaxValue;
	public readonly long RefreshTime;
	public readonly long RefreshInterval;

	public ServiceUserMissionData() {
		RefreshInterval = 86400L;
	}

	public ServiceUserMissionData(JSONObject json) {
		json.FieldValue("current_energy", out currentEnergy, 0);
		json.FieldValue("max_energy", out MaxValue, 0);
		json.FieldValue("refresh_time", out RefreshTime, 0L);
		json.FieldValue("refresh_interval", out RefreshInterval, 86400L);
	}

	public int CurrentEnergy {
		get { return RefreshTime > 0 && GameTime.seconds >= RefreshTime ? MaxValue : currentEnergy; }
	}

	/// <summary>
	/// Seconds until the next refill, never negative.
	/// </summary>
	public long TimeUntilRefresh {
		get {
			long now = GameTime.seconds;
			if (RefreshTime <= 0)
				return 0L;
			if (now < RefreshTime || RefreshInterval <= 0)
				return System.Math.Max(0L, RefreshTime - now);
			return RefreshInterval - (now - RefreshTime) % RefreshInterval;
		}
	}

	public override IServiceData Create(JSONObject json) {
		return new ServiceUserMissionData(json);
	}
}
