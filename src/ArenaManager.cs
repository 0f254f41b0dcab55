using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex.Data;

/// <summary>
/// Holds the arena tiers ("arena_tier_data", by rising min_rating) and the player's arena standing
/// ("user_arena_data": rank and rating). The current tier is the highest one whose minimum rating
/// the player has reached.
/// </summary>
public class ArenaManager : AbstractManager {
	private List<ServiceArenaTierData> arenaTiers = new List<ServiceArenaTierData>();
	private int rank;
	private int rating;

	public ReadOnlyCollection<ServiceArenaTierData> ArenaTiers { get { return arenaTiers.AsReadOnly(); } }
	public int Rank { get { return rank; } }
	public int Rating { get { return rating; } }
	public int Tier { get { return GetCurrentTierIndex(); } }

	/// <summary>
	/// The rating that reaches the next tier; the current rating at the top tier.
	/// </summary>
	public int NextRating {
		get {
			int next = GetCurrentTierIndex() + 1;
			return next < arenaTiers.Count ? arenaTiers[next].MinRating : rating;
		}
	}

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json) {
		if (json.HasField("arena_tier_data")) {
			json.FieldValue("arena_tier_data", ref arenaTiers);
			arenaTiers.Sort((a, b) => a.MinRating.CompareTo(b.MinRating));
		}
		JSONObject user;
		if (json.TryGetField("user_arena_data", out user)) {
			user.FieldValue("rank", out rank, 0);
			user.FieldValue("rating", out rating, 0);
		}
	}

	/// <summary>
	/// Index in ArenaTiers of the player's tier; -1 below the first tier or with no tiers.
	/// </summary>
	public int GetCurrentTierIndex() {
		return arenaTiers.FindLastIndex(tier => tier.MinRating <= rating);
	}

	public ServiceArenaTierData GetArenaTierData(int id) {
		return arenaTiers.Find(tier => tier.ID == id);
	}
}
