/*
 * Holds the card-related configuration the server sends and answers lookups against it: power
 * modifiers, XP and rank costs, unit cards, combat statuses, keywords, affinities and mastery
 * levels. OnAPIResponse fills the private tables from whichever sections a response carries, and
 * the getters read them back, so lookups made before a matching response find empty tables.
 * Art-dependent requests for portraits, hero models, sound effects and skill effects go through
 * the asset singleton. The singleton resolves a card's art asset into a CharacterArtDefinition,
 * caches it in characterArtLookup by unit ID, and then runs a callback. Level changes are
 * forwarded to the server API as coroutines.
 */
using DevelopmentFiles.synapse.Server;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorvaDex.Data;
using DorvaDex;
using DorvaDex.Utils;
using ELVONO.Models;
using UnityEngine.UI;
using Newtonsoft.Json;
using DorvaDex.Events;

public class CardsManager : AbstractManager {

	/// <summary>
	/// Fallback art used wherever a card's art resolves to null, and the art shown by
	/// LoadMissingCardPortrait.
	/// </summary>
	[SerializeField]
	private CharacterArtDefinition MissingArtAsset;

	/// <summary>
	/// Art shown by LoadRandomCardPortrait; if it is null there, the portrait load falls back to
	/// MissingArtAsset as well.
	/// </summary>
	[SerializeField]
	private CharacterArtDefinition RandomArtAsset;

	/// <summary>
	/// Filled from the "level" list inside mastery_level_data whenever a response carries that
	/// section.
	/// </summary>
	public List<ServiceCostRequirementSetData> MasteryLevels;

	/// <summary>
	/// Power modifiers read from config_data; each keeps the default given in OnAPIResponse when
	/// its key is absent.
	/// </summary>
	private float levelModifier;
	private float masteryModifier;
	private float rankModifier;
	private float teamupModifier;

	private float cashCostPerXP;

	/// <summary>
	/// XP cost per level, looked up by LevelID in GetXPReqForLevel but by list position in
	/// GetXPReqForLevels.
	/// </summary>
	private List<ServiceXPCostData> _xpCost = new List<ServiceXPCostData>();
	private List<Card> _Cards = new List<Card>();
	private Dictionary<string, CombatStatusDefinition> _StatusesDict = new Dictionary<string, CombatStatusDefinition>();
	private Dictionary<string, TacticsCombatKeywordDefinition> _KeywordsDict = new Dictionary<string, TacticsCombatKeywordDefinition>();
	/// <summary>
	/// Maps unit ID to card. Each unit_data payload overwrites entries but never removes them, so
	/// an ID absent from a later payload still maps to its older Card.
	/// </summary>
	private Dictionary<int, Card> cardLookup = new Dictionary<int, Card>();
	/// <summary>
	/// Rank ID to rank cost, keyed by RankID when shard_level data is parsed.
	/// </summary>
	private Dictionary<int, ServiceRankCostData> rankCosts = new Dictionary<int, ServiceRankCostData>();
	private Dictionary<string, ServiceAffinityData> affinityLookup = new Dictionary<string, ServiceAffinityData>();

	/// <summary>
	/// Cache handed to the asset singleton on every art request, keyed by unit ID, so each card's
	/// art is resolved once and reused.
	/// </summary>
	private Dictionary<int, CharacterArtDefinition> characterArtLookup = new Dictionary<int, CharacterArtDefinition>();

	/// <summary>
	/// Real time since startup, in seconds, at which card, keyword, status or affinity data last
	/// arrived; it stays 0 until one of them does.
	/// </summary>
	public float CardDataRevisionTime { get; private set; }

	private SkillDataSO skillData;

	#region Accessors

	public float GetLevelModifier() {
		return levelModifier;
	}

	public float GetMasteryModifier() {
		return masteryModifier;
	}

	public float GetRankModifier() {
		return rankModifier;
	}

	public float GetTeamUpModifier() {
		return teamupModifier;
	}

	public float GetCashCostPerXP() {
		return cashCostPerXP;
	}
	#endregion

	#region PreInit
	public override void PreInit() {
		
	}
	#endregion

	#region Startup
	public override void Startup() {
		// GetHeroSprite reads skillData, so it must not be called before Startup has loaded it.
		skillData = Resources.Load<SkillDataSO>("SkillData");
		_status = TManagerStatus.STARTED;
	}
	#endregion

	#region Access Data
	public Sprite GetHeroSprite(int id) {
		// Wraps the ID onto the pool: with 8 sprites, ID 11 picks index 3. An empty pool or a
		// negative ID gives no valid index, since % keeps the sign of the ID.
		return skillData.HeroSpritePool[id % skillData.HeroSpritePool.Count];
	}
	#endregion

	#region Shutdown
	public override void Shutdown() {
		_status = TManagerStatus.SHUTDOWN;
	}
	#endregion

	#region API Callbacks
	public override void OnAPIResponse(JSONObject json) {
		JSONObject dataField;
		if (json.TryGetField("config_data", out dataField)) {
			// Each FieldValue falls back to the given default when its key is missing, so a
			// partial config still leaves every modifier set.
			dataField.FieldValue("level_power_increase", out levelModifier, 0.1f);
			dataField.FieldValue("mastery_power_increase", out masteryModifier, 0.2f);
			dataField.FieldValue("rank_power_increase", out rankModifier, 0.5f);
			dataField.FieldValue("teamup_power_boost", out teamupModifier, 0.5f);
			dataField.FieldValue("sc_cost_per_xp", out cashCostPerXP, 2f);

			dataField.Path("hero_xp").FieldValue("level", ref _xpCost);

			// dataField is reassigned to the shard_level child here, which is why
			// mastery_level_data further down is fetched from json again rather than from this
			// variable.
			if (dataField.TryGetField("shard_level", out dataField)) {
				dataField.FieldValue("level", ref rankCosts, cost => cost.RankID);
			}
		}
	
		// Each section below is optional and handled independently, so one response may update any
		// subset of the tables.
		if (json.HasField("unit_data")) {
			json.FieldValue("unit_data", ref _Cards);

			// Re-registers every parsed card under its UnitID; a duplicate UnitID in the list
			// leaves the later card in the lookup.
			for (int c = 0; c < _Cards.Count; c++) {
				cardLookup[_Cards[c].UnitID] = _Cards[c];
			}

			CardDataRevisionTime = Time.realtimeSinceStartup;
		}

		if (json.HasField("keywords_data")) {
			// Keywords merge into _KeywordsDict by ID: a repeated ID replaces the earlier
			// definition, and entries are never removed.
			List<TacticsCombatKeywordDefinition> newStatuses = null;
			json.FieldValue("keywords_data", ref newStatuses);

			if (newStatuses != null) {
				foreach (TacticsCombatKeywordDefinition status in newStatuses) {
					_KeywordsDict[status.KeywordID] = status;
				}
			}

			CardDataRevisionTime = Time.realtimeSinceStartup;
		}

		if (json.HasField("skill_data")) {
			// The skill_data list feeds _StatusesDict, merged by StatusID the same way keywords
			// are.
			List<CombatStatusDefinition> newStatuses = null;
			json.FieldValue("skill_data", ref newStatuses);

			if (newStatuses != null) {
				foreach (CombatStatusDefinition status in newStatuses) {
					_StatusesDict[status.StatusID] = status;
				}
			}

			CardDataRevisionTime = Time.realtimeSinceStartup;
		}

		if (json.HasField("affinity_data")) {
			List<ServiceAffinityData> affinityData = null;
			json.FieldValue("affinity_data", ref affinityData);

			if (affinityData != null) {
				foreach (ServiceAffinityData affinity in affinityData) {
					affinityLookup[affinity.AffinityID] = affinity;
				}
			}

			CardDataRevisionTime = Time.realtimeSinceStartup;
		}

		if (json.TryGetField("mastery_level_data", out dataField)) {
			dataField.FieldValue("level", ref MasteryLevels);
		}
	}
	#endregion

	#region Associative Getters
	
	/// <summary>
	/// Logs an error when the lookup is still empty but carries on, returning null for any ID not
	/// present.
	/// </summary>
	public Card GetCard(int cardID) {
		if (cardLookup == null || cardLookup.Count <= 0) {
			Debug.LogError("cardLookup has not been initialized!");
		}

		return cardLookup.ContainsKey(cardID) ? cardLookup[cardID] : null;
	}

	public List<Card> GetCards(Predicate<Card> match) {
		return _Cards.FindAll(match);
	}

	/// <summary>
	/// Resolves the card's art asynchronously and passes the sprite for the chosen style to
	/// OnLoaded. The card must exist, since its ArtAsset and UnitID are read directly.
	/// </summary>
	public void LoadCardPortrait(int cardID, Action<Sprite> OnLoaded, CardPortraitStyle style = CardPortraitStyle.Standard) {
		LoadCardPortrait(GetCard(cardID), OnLoaded, style);
	}

	protected void LoadCardPortrait(Card card, Action<Sprite> OnLoaded, CardPortraitStyle style = CardPortraitStyle.Standard) {
		Action<CharacterArtDefinition> Callback = delegate (CharacterArtDefinition character) {
			LoadCardPortrait(character, OnLoaded, style);
		};

		SynapseBehaviourSingleton<AssetSingleton>.Instance.GetCachedOrLoadAsync(card.ArtAsset, Callback, card.UnitID, characterArtLookup);
	}

	public void LoadMissingCardPortrait(Action<Sprite> OnLoaded = null, CardPortraitStyle style = CardPortraitStyle.Standard) {
		LoadCardPortrait(MissingArtAsset, OnLoaded, style);
	}

	public void LoadRandomCardPortrait(Action<Sprite> OnLoaded = null, CardPortraitStyle style = CardPortraitStyle.Standard) {
		LoadCardPortrait(RandomArtAsset, OnLoaded, style);
	}

	/// <summary>
	/// Final step of every portrait load. It picks Speed, Shard or, for Standard and any other
	/// value, the main Portrait, and hands it to OnLoaded when one was given.
	/// </summary>
	protected void LoadCardPortrait(CharacterArtDefinition character, Action<Sprite> OnLoaded = null, CardPortraitStyle style = CardPortraitStyle.Standard) {
		if (character == null) {
			character = MissingArtAsset;
		}

		Sprite portrait = null;

		switch (style) {
			case CardPortraitStyle.Speed: {
					portrait = character.SpeedPortrait;
					break;
				}
			case CardPortraitStyle.Shard: {
					portrait = character.ShardPortrait;
					break;
				}
			case CardPortraitStyle.Standard:
			default: {
					portrait = character.Portrait;
					break;
				}
		}

		if (OnLoaded != null) {
			OnLoaded(portrait);
		}
	}

	/// <summary>
	/// This overload passes false for setToIdentity, while the Image overload hides the image and
	/// keeps the default of true.
	/// </summary>
	public void LoadHeroModel(GameObject image, int cardID, Action<Transform> OnLoaded = null) {
		LoadHeroModel(image, GetCard(cardID), OnLoaded, false);
	}

	public void LoadHeroModel(Image image, int cardID, Action<Transform> OnLoaded) {
		image.enabled = false;
		LoadHeroModel(image.gameObject, GetCard(cardID), OnLoaded);
	}

	protected void LoadHeroModel(GameObject image, Card card, Action<Transform> OnLoaded, bool setToIdentity = true) {
		// Clears earlier models first. Unity's Destroy takes effect at the end of the frame, so
		// the old children still exist until then.
		foreach (Transform child in image.transform) {
			GameObject.Destroy(child.gameObject);
		}

		Action<CharacterArtDefinition> Callback = delegate (CharacterArtDefinition character) {
			if (character == null) {
				character = MissingArtAsset;
			}

			// Position and scale are forced after creation, so the model sits at the parent's
			// origin at unit scale whatever the prefab carries.
			Transform child = image.transform.CreateChild<Transform>(character.Prefab, setToIdentity);
			child.localPosition = Vector3.zero;
			child.localScale = Vector3.one;

			if (OnLoaded != null) {
				OnLoaded(child);
			}
		};

		SynapseBehaviourSingleton<AssetSingleton>.Instance.GetCachedOrLoadAsync(card.ArtAsset, Callback, card.UnitID, characterArtLookup);
	}

	/// <summary>
	/// Plays the card's intro, death or hit clip once its art is resolved. A missing clip or an
	/// unhandled type plays nothing, and delay is passed on only when given.
	/// </summary>
	public void PlayCardSFX(int cardID, CardSFXType type, float? delay = null) {
		Card card = GetCard(cardID);

		Action<CharacterArtDefinition> Callback = delegate (CharacterArtDefinition character) {
			if (character == null) {
				character = MissingArtAsset;
			}

			AudioClip sfx = null;

			switch (type) {
				case CardSFXType.Play: {
						sfx = character.IntroSFX;
						break;
					}
				case CardSFXType.Death: {
						sfx = character.DeathSFX;
						break;
					}
				case CardSFXType.Damaged: {
						sfx = character.HitSFX;
						break;
					}
			}

			if (sfx != null) {
				if(delay != null) {
					Managers.Audio.PlaySound(sfx, delay.Value);
				} else {
					Managers.Audio.PlaySound(sfx);
				}				
			}
		};

		SynapseBehaviourSingleton<AssetSingleton>.Instance.GetCachedOrLoadAsync(card.ArtAsset, Callback, card.UnitID, characterArtLookup);
	}

	/// <summary>
	/// Fire-and-forget wrapper around the routine; a null onEffectLoaded is tolerated.
	/// </summary>
	public void LoadCardSkill(int cardID, int skillIndex, Action<SkillEffect> onEffectLoaded) {
		StartCoroutine(LoadCardSkillRoutine(cardID, skillIndex, (SkillEffect loadedEffect) => {
			if (onEffectLoaded != null) {
				onEffectLoaded(loadedEffect);
			}
		}));
	}

	/// <summary>
	/// Other coroutines can yield on this routine: it ends only after the art callback has run,
	/// which it detects through the captured isLoaded flag.
	/// </summary>
	public IEnumerator LoadCardSkillRoutine(int cardID, int skillIndex, Action<SkillEffect> onEffectLoaded) {
		Card card = GetCard(cardID);

		bool isLoaded = false;

		Action<CharacterArtDefinition> callback = delegate (CharacterArtDefinition character) {
			if (character == null) {
				character = MissingArtAsset;
			}

			isLoaded = true;

			// An index outside 0..Count-1, or art without a skill list, yields a null effect
			// rather than an exception; with 3 skills, index 3 gives null.
			SkillEffect loadedEffect = character != null && character.Skills != null && character.Skills.Count > skillIndex && skillIndex >= 0 ? character.Skills[skillIndex].Effect : null;

			if (onEffectLoaded != null) {
				onEffectLoaded(loadedEffect);
			}
		};

		SynapseBehaviourSingleton<AssetSingleton>.Instance.GetCachedOrLoadAsync(card.ArtAsset, callback, card.UnitID, characterArtLookup);

		// If the art is already cached and the callback runs at once, isLoaded is already true and
		// the loop never waits a frame.
		while (!isLoaded) {
			yield return null;
		}
	}

	public CombatStatusDefinition GetCombatStatusDefinition(string statusID) {
		// attack_damage is treated as an alias and resolved through the damage entry.
		if (statusID == "attack_damage") {
			statusID = "damage";
		}

		if (_StatusesDict.ContainsKey(statusID)) {
			return _StatusesDict[statusID];
		}

		return null;
	}

	public TacticsCombatKeywordDefinition GetKeywordDefinition(string keywordID) {
		if (_KeywordsDict.ContainsKey(keywordID)) {
			return _KeywordsDict[keywordID];
		}

		return null;
	}

	public ServiceRankCostData GetRankCost(int rank) {
		return rankCosts.ContainsKey(rank) ? rankCosts[rank] : null;
	}

	/// <summary>
	/// Returns null rather than zero when no rank entry exists, so callers can tell a missing rank
	/// from a zero cost.
	/// </summary>
	public int? GetShardCostForRank(int rank) {
		return rankCosts.ContainsKey(rank) ? rankCosts[rank].Shards : (int?)null;
	}

	public int GetXPReqForLevel(int level) {
		// With no table loaded yet, every level costs nothing.
		if (_xpCost.IsNullOrEmpty()) {
			return 0;
		}

		// The hero level must be clamped to the max data level

		int nextLevel = level + 1;

		// Levels of zero or below all use the cost of entry 1.
		if (level <= 0) {
			return _xpCost.Find(x => x.LevelID == 1).XPReq;
		}

		// Level entries are looked up by LevelID, numbered from 1, so the highest ID is Count; any
		// higher next level reuses that last entry's cost, as GetXPReqForLevels does.
		if (nextLevel > _xpCost.Count) {
			nextLevel = _xpCost.Count;
		}

		// With 10 entries, level 3 reads entry 4, and levels 9 and above all read entry 10.
		return _xpCost.Find(x => x.LevelID == nextLevel).XPReq;
	}

	/// <summary>
	/// Sums costs by list position from startLevel up to but excluding endLevel, with endLevel
	/// capped at the entry count. With 10 entries, (2, 5) adds positions 2, 3 and 4, and (7, 15)
	/// adds positions 7 to 9.
	/// </summary>
	public int GetXPReqForLevels(int startLevel, int endLevel) {
		if (_xpCost.IsNullOrEmpty()) {
			return 0;
		}

		if (endLevel > _xpCost.Count) {
			endLevel = _xpCost.Count;
		}

		// A start past the capped end collapses the range, so the sum comes out as zero.
		if (startLevel > endLevel) {
			startLevel = endLevel;
		}

		int summation = 0;

		for (int level = startLevel; level < endLevel; level++) {
			summation += _xpCost[level].XPReq;
		}

		return summation;
	}

	/// <summary>
	/// Spends itemXPAmount one level at a time, each step costing GetXPReqForLevel of the current
	/// level, until the XP runs short or the max hero level is reached. From level 1 with 250 XP
	/// and costs of 100 then 120, it reaches level 3 with 30 left. An empty XP table costs 0 per
	/// level, so the walk climbs straight to the max level.
	/// </summary>
	public int GetMaxXPLevelBasedOnCurrentXPItems(int currentLevel, int itemXPAmount) {
		int leftOverXP = itemXPAmount;
		int newLevel = currentLevel;

		while (newLevel < Managers.User.GetMaxHeroLevel())
		{
			int requiredXPForCurLevel = GetXPReqForLevel(newLevel);
			if (leftOverXP >= requiredXPForCurLevel)
			{
				leftOverXP -= requiredXPForCurLevel;
				newLevel++;
			}
			else
			{
				break;
			}
		}

		return newLevel;
	}

	/// <summary>
	/// Same walk as GetMaxXPLevelBasedOnCurrentXPItems, but funded by the quantity of inventory
	/// item 5 and tracked as a long.
	/// </summary>
	public int GetMaxHeroXPLevelBasedOnCurrentXPResources(int currentLevel)
	{
		ServiceUserItemData xp = Managers.Inventory.GetUserItem(5);
		// Quantity counts as zero when the item lookup result tests false.
		long itemXPAmount = xp ? xp.Quantity : 0;

		long leftOverXP = itemXPAmount;
		int newLevel = currentLevel;

		while (newLevel < Managers.User.GetMaxHeroLevel())
		{
			int requiredXPForCurLevel = GetXPReqForLevel(newLevel);
			if (leftOverXP >= requiredXPForCurLevel)
			{
				leftOverXP -= requiredXPForCurLevel;
				newLevel++;
			}
			else
			{
				break;
			}
		}

		return newLevel;
	}
	#endregion

	#region Level Changes
	public void RankUp(ServiceCardData cardData, APICallback callback = null) {
		// A card at rank 0 is unlocked rather than ranked up; any positive rank requests the next
		// rank.
		if (cardData.Rank > 0) {
			StartCoroutine(ServerAPI.RankUp(cardData.UnitID, callback));
		} else {
			StartCoroutine(ServerAPI.UnlockUnit(cardData.UnitID, callback));
		}
	}

	public void XPLevelUp(int cardID, List<ServiceUserItemData> items, APICallback callback = null) {
		StartCoroutine(ServerAPI.AddUnitXP(cardID, items, callback));
	}

	public void UpgradeUnitXP(ServiceCardData cardData, int targetLevel, APICallback callback) {
		StartCoroutine(ServerAPI.UpgradeUnitXP(cardData.UnitID, targetLevel, callback));
	}
	#endregion

	#region Affinity

	/// <summary>
	/// Returns all visible affinities in the system.
	/// </summary>
	public List<ServiceAffinityData> GetAffinities() {
		// Hidden affinities are left out; the order follows the dictionary's enumeration.
		IEnumerable<ServiceAffinityData> filtered = affinityLookup.Values.Where(affinity => !affinity.IsHidden);
		return filtered.ToList();
	}

	/// <summary>
	/// Returns the known affinities with the given IDs.
	/// </summary>
	public List<ServiceAffinityData> GetAffinities(List<string> affinityIDs) {
		List<ServiceAffinityData> affinities = new List<ServiceAffinityData>();

		// The result follows the order of affinityIDs. Unknown IDs are skipped, and a repeated ID
		// appears each time it is listed.
		foreach (string affinityID in affinityIDs) {
			if (affinityLookup.ContainsKey(affinityID)) {
				affinities.Add(affinityLookup[affinityID]);
			} else {
				// Clients can be out of data with server
				// This is a valid state
			}
		}

		return affinities;
	}

	public ServiceAffinityData GetAffinity(string affinityID) {
		if (!affinityLookup.ContainsKey(affinityID)) {
			return null;
		}
		return affinityLookup[affinityID];
	}

	#endregion

	/// <summary>
	/// One rank's upgrade cost from shard_level: its rank ID, its shard count (40 when the field is
	/// absent) and its required items. Create is the override that turns a JSON entry into an
	/// instance.
	/// </summary>
	public class ServiceRankCostData : ServiceData {
		public readonly int RankID;
		public readonly int Shards;
		public List<ServiceUserItemData> Items = new List<ServiceUserItemData>();

		public ServiceRankCostData() { }

		public ServiceRankCostData(JSONObject json) {
			json.FieldValue("id", out RankID, 0);
			json.FieldValue("num_shards", out Shards, 40);
			json.FieldValue("item", ref Items);
		}

		public override IServiceData Create(JSONObject json) {
			return new ServiceRankCostData(json);
		}
	}

	/// <summary>
	/// One row of the hero XP table. A missing id becomes -1, which no level lookup matches, since
	/// lookups use IDs of 1 and above.
	/// </summary>
	private class ServiceXPCostData : ServiceData {
		public readonly int LevelID;
		public readonly int XPReq;

		public ServiceXPCostData() { }

		public ServiceXPCostData(int l, int x) {
			LevelID = l;
			XPReq = x;
		}

		public ServiceXPCostData(JSONObject json) {
			json.FieldValue("id", out LevelID, -1);
			json.FieldValue("xp_req", out XPReq, 0);
		}

		public override IServiceData Create(JSONObject json) {
			return new ServiceXPCostData(json);
		}
	}

	/// <summary>
	/// Values start at 1, so Common is 1 and Mythic is 5.
	/// </summary>
	public enum Rarity {
		Common = 1,
		Rare,
		Epic,
		Legendary,
		Mythic
	}

	public enum CardPortraitStyle {
		Standard,
		Speed,
		Shard
	}
}
