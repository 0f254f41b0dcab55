using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using DorvaDex.Data;
using DorvaDex.Digital.Vectors;
using UnityEngine;

/// <summary>
/// Map of playable card UID to slot (and battle turn, if it is left null it will be added to the end of the AI's deck
/// </summary>
public class ServiceCombatPlayMapData : ServiceData
{
	/// <summary>
	/// UID and Turn are readonly and set only by the constructors; Slot can be changed later.
	/// </summary>
	public readonly int UID;
	public int Slot;
	public readonly int Turn;

    public ServiceCombatPlayMapData()
    {
    }

    public ServiceCombatPlayMapData(int id, int slot, int turn)
	{
		this.UID = id;
		this.Slot = slot;
		this.Turn = turn;
	}
	public ServiceCombatPlayMapData(JSONObject json)
	{
		// A missing field reads as 0, so a JSON entry without "turn" is sorted as the earliest
		// turn.
		json.FieldValue("id", out this.UID, 0);
		json.FieldValue("slot", out this.Slot, 0);
		json.FieldValue("turn", out this.Turn, 0);
    }

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceCombatPlayMapData(json);
	}
}

/// <summary>
/// Methods and properties to grab data needed for a battle.
/// Designed and used for AI vs AI combat data loading
/// </summary>
public class ServiceCombatData : ServiceData
{
	/// <summary>
	/// Number of lanes (all lanes of a player's defenses need to be removed in order to attack the player's core) 
	/// </summary>
	public const int NUM_LANES = 3;

	/// <summary>
	/// Number of columns in the battlefield (how far back does the player need to attack to get to the core)
	/// </summary>
	public const int NUM_COLUMNS = 2;

	/// <summary>
	/// NUM_TACTICS_ROWS is the exclusive upper bound for randomly chosen play slots, which gives 0
	/// to 4.
	/// </summary>
	public const int NUM_TACTICS_COLUMNS = 7;
	public const int NUM_TACTICS_ROWS = 5;

	/// <summary>
	/// Data for the host's deck
	/// </summary>
	public readonly ServiceCombatDeckData HostDeck;
	public readonly ServiceCombatDeckData OpponentDeck;

	public readonly ServiceChampionData EnemyChampion;

    public readonly string OpponentName;

    /// <summary>
    /// are each of the players' AI? Needs to be passed in to the data since the data is so far removed from the battle itself...
    /// </summary>
    private readonly bool IsHostAI;
	/// <summary>
	/// Defaults to true: the parameterless constructor leaves the opponent as AI.
	/// </summary>
	private readonly bool IsOpponentAI = true;

	/// <summary>
	/// Combat UIDs (in order of which card should go) for each player. Needs to be passed in to the data since the data is so far removed from the battle itself...
	/// </summary>
	private List<int> HostCombatUIDs;
	private List<int> OpponentCombatUIDs;

	public readonly BattleType BattleType;
	public readonly bool IsPlayerHost = true;

	public readonly ServiceAssetPrefabData Background;

	public readonly int Seed;

	public readonly CombatAttackStyle AttackStyle;

	public readonly bool IsAttackTargetingManual;

    public readonly string MapData;

    /// <summary>
    /// Suggested plays for AI and the lesson. The cards will go first and will play in the location on this map
    /// </summary>
    private readonly List<ServiceCombatPlayMapData> _playMap;

	public enum CombatAttackStyle
	{
		SpeedBased = 0, /* Matches up cards next to each other, faster one goes first*/
		SimultaneaousAttacks, /* Cards next to each other all attack each other at the same time*/
		AlternateByPosition, /* Cards attack each other regardless of speed, starts with the first unit of the player with the lower index */
		SimpleInteraction /* No turn order: the trigger passes run no unit actions */
	}

    /// <summary>
    /// Random object used for deterministic pseudorandomness based on the seed
    /// </summary>
    private ZaldatraServerRandom rand;

    public ServiceCombatData() {  }

    public ServiceCombatData(bool isHost, bool isHostAI = false, bool isOppAI = true)
    {
        IsPlayerHost = isHost;
        IsHostAI = isHostAI;
        IsOpponentAI = isOppAI;
        // A new seed for every locally created battle. Only the JSON constructor can replay a
        // fixed seed.
        Seed = UnityEngine.Random.Range(0, int.MaxValue);
    }

	public ServiceCombatData(JSONObject json)
	{
		// attack_style is read again further down with the same default, so the later read decides
		// the value.
		json.FieldValueEnum("attack_style", ref this.AttackStyle, CombatAttackStyle.SpeedBased);

		json.FieldValueEnum("combat_type", ref this.BattleType, global::BattleType.Mission);
		// When there is no stored seed, a random one is used and the battle order cannot be
		// repeated.
		json.FieldValue("seed", out this.Seed, UnityEngine.Random.Range(0, int.MaxValue));

		json.FieldValue("player_deck", out this.HostDeck);
		json.FieldValue("enemy_deck", out this.OpponentDeck);

		json.FieldValue("map", out this.MapData, String.Empty);
        json.FieldValue("enemy_name", out this.OpponentName, String.Empty);
        json.FieldValue("is_host", ref this.IsPlayerHost, true);
		json.FieldValue("is_host_ai", ref this.IsHostAI, false);
		json.FieldValue("is_opponent_ai", ref this.IsOpponentAI, true);
		json.FieldValueEnum("attack_style", ref this.AttackStyle, CombatAttackStyle.SpeedBased);
        // The stored per-device manual_targeting preference supplies the default only when the
        // JSON does not give a value.
        json.FieldValue("is_attack_targeting_manual", ref IsAttackTargetingManual, PlayerPrefs.GetInt("manual_targeting", 0) != 0);

		_playMap = new List<ServiceCombatPlayMapData>();
		if (json.HasField("play_map"))
		{
			json.Path("play_map").FieldValue("unit", ref _playMap);
		}
		// Determine the combat order
		DetermineCardDrawOrderAndPlaySlots();

		CardMap = new Dictionary<int, ServiceCombatCardData>();
		foreach (var card in this.HostDeck.Units)
		{
			// Add throws on a duplicate key, so combat UIDs must be unique across both decks.
			this.CardMap.Add(card.CombatUID, card);
		}
		foreach (var card in this.OpponentDeck.Units)
		{
			this.CardMap.Add(card.CombatUID, card);
		}

        if (json.HasField("enemy_avatar_data"))
        {
            this.EnemyChampion = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceChampionData>(json.GetField("enemy_avatar_data").baseString);
            // Stored under the enemy commander, which is where BattleCommander looks it up. Without
            // enemy_avatar_data the avatar is cleared to null so an earlier battle's avatar is not
            // reused.
            Managers.Champion.SetOpponentAvatar(this.EnemyDeck.Commander.CombatUID, this.EnemyChampion);
        }
        else
        {
            Managers.Champion.SetOpponentAvatar(this.EnemyDeck.Commander.CombatUID, null);
        }
    }

        /// <summary>
        /// All cards associated with the combat, indexed by a unique combatUID assigned to each card being included in the data
        /// </summary>
    public Dictionary<int, ServiceCombatCardData> CardMap { get; private set; }

    /// <summary>
    /// The health of the player (not necessarily host or guest)
    /// </summary>
    public int PlayerHealth
	{
		get
		{
			return this.IsPlayerHost ? this.HostDeck.Health : this.OpponentDeck.Health;
		}
	}

	/// <summary>
	/// The total health/shield of the enemy (not necessarily opponent or host)
	/// </summary>
	public int EnemyHealth
	{
		get
		{
			return this.IsPlayerHost ? this.OpponentDeck.Health : this.HostDeck.Health;
		}
	}

	/// <summary>
	/// The combat UIDs of the units in the deck under the player's controll (not necessarily the host)
	/// </summary>
	public ReadOnlyCollection<int> PlayerCombatUIDs
	{
		get
		{
			return this.IsPlayerHost ? this.HostCombatUIDs.AsReadOnly() : this.OpponentCombatUIDs.AsReadOnly();
		}
	}

	/// <summary>
	/// The combat UIDs of the units in the deck under the enemy's control (not necessarily the opponent)
	/// </summary>
	public ReadOnlyCollection<int> EnemyCombatUIDs
	{
		get
		{
			return this.IsPlayerHost ? this.OpponentCombatUIDs.AsReadOnly() : this.HostCombatUIDs.AsReadOnly();
		}
	}

	public ServiceCombatDeckData PlayerDeck
	{
		get
		{
			return this.IsPlayerHost ? this.HostDeck : this.OpponentDeck;
		}
	}

	public ServiceCombatDeckData EnemyDeck
	{
		get
		{
			return this.IsPlayerHost ? this.OpponentDeck : this.HostDeck;
		}
	}

	/// <summary>
	/// Whether or not the player is run by AI (true for AI lessons and AI mirror battle)
	/// </summary>
	public bool IsPlayerAI
	{
		get
		{
			return this.IsPlayerHost ? this.IsHostAI : this.IsOpponentAI;
		}
	}

	/// <summary>
	/// Whether or not the enemy is run by AI (true for AI missions and AI mirror battle)
	/// </summary>
	public bool IsEnemyAI
	{
		get
		{
			return this.IsPlayerHost ? this.IsOpponentAI : this.IsHostAI;
		}
	}

	public List<ServiceCombatPlayMapData> PlayMap
	{
		get
		{
			return this._playMap;
		}
	}

	/// <summary>
	/// Whether or not the passed in card id (uid) belongs to a card in this player's deck (not necessarily the host)
	/// </summary>
	/// <param name="id">The combat uid of the card</param>
	/// <returns>True if the card id is in the player's deck, false if else</returns>
	public bool IsPlayerCard(int id)
	{
		// Find returns a card or null; this relies on an implicit conversion of
		// ServiceCombatCardData to bool.
		return this.IsPlayerHost ? this.HostDeck.Units.Find(card => { return card.CombatUID == id; }) : this.OpponentDeck.Units.Find(card => { return card.CombatUID == id; });
	}

	/// <summary>
	/// Whether or not the passed in card id (uid) belongs to a card in the enemy's deck (not necessarily the opponent)
	/// </summary>
	/// <param name="id">The combat uid of the card</param>
	/// <returns>True if the card id is in the enemy's deck, false if else</returns>
	public bool IsEnemyCard(int id)
	{
		return this.IsPlayerHost ? this.OpponentDeck.Units.Find(card => { return card.CombatUID == id; }) : this.HostDeck.Units.Find(card => { return card.CombatUID == id; });
	}

	/// <summary>
	/// Function to call to get the next random int from the server rand instance
	/// </summary>
	/// <param name="maximum"></param>
	public int GetNextRandom(int maximum = int.MaxValue)
	{
        // Created lazily from Seed. It shares one sequence with the deck shuffle, so the order of
        // calls changes the results.
        if (this.rand == null)
		{
            this.rand = new ZaldatraServerRandom(this.Seed);
		}
		return  this.rand.GetRandomInt(maximum);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceCombatData(json);
	}

	/// <summary>
	/// Starts a new random sequence and links it to the server seed. Creates the starting order of cards for both decks and pre-added plays as defined in _playMap
	/// </summary>
	private void DetermineCardDrawOrderAndPlaySlots()
	{
		// Host then opponent: shuffle, then fill the play map. Swapping these steps shifts the
		// random sequence and gives a different battle.
		if (this.rand == null)
		{
            this.rand = new ZaldatraServerRandom(this.Seed);
		}

		// get randomized order (combat for saved battles is deterministic)
		this.HostCombatUIDs = this.GetUidOrder(this.HostDeck.Units, ref this.rand);
		this.AddUIDsToPlayMap(this.HostCombatUIDs, ref this.rand);

		this.OpponentCombatUIDs = this.GetUidOrder(this.OpponentDeck.Units, ref this.rand);
		this.AddUIDsToPlayMap(this.OpponentCombatUIDs, ref this.rand);
	}

	/// <summary>
	/// Determines the deterministic card order for the player. Adjusts for the cards provided in the _playMap
	/// </summary>
	/// <param name="units"></param>
	/// <param name="rand"></param>
	/// <returns></returns>
	private List<int> GetUidOrder(List<ServiceCombatCardData> units, ref ZaldatraServerRandom rand)
	{

		List<int> uidOrder = units.ConvertAll(cardData => cardData.CombatUID);
		// The seeded shuffle comes first; the play-map cards are then moved to the front of it.
		rand.ShuffleList(ref uidOrder);

		int index = 0;

		// replace card at index by the suggested play at said index
        this._playMap.Sort((x, y) => x.Turn - y.Turn);
        foreach (ServiceCombatPlayMapData pm in this._playMap)
		{
            ServiceCombatCardData card = units.Find(c => { return c.CombatUID == pm.UID; });
            // Play-map entries for the other deck are skipped, so each deck only pulls its own
            // cards forward.
            if(card != null)
            {
                uidOrder.Remove(pm.UID);
                uidOrder.Insert(index++, pm.UID);
            }

		}
		return uidOrder;
	}

	/// <summary>
	/// Make sure all cards from the uidList are included in the play map
	/// </summary>
	/// <param name="uidList">List of uids belonging to a player</param>
	/// <param name="rand">The global pseudo-random number generator</param>
	private void AddUIDsToPlayMap(List<int> uidList, ref ZaldatraServerRandom rand)
	{
		int lastTurn = 0;
		// New turns continue after this deck's highest existing turn, so they never come before a
		// suggested play of the same deck.
		this._playMap.ForEach(pm => { if (uidList.Contains(pm.UID)) { lastTurn = Mathf.Max(lastTurn, pm.Turn); } });
		foreach (var combatUID in uidList)
		{
			//Add random play position for cards that don't currently exist in the map
			if (this._playMap.Find(pm => { return pm.UID == combatUID; }) == null)
			{
				// One random slot per missing card. This draws from rand in uidList order, which
				// also feeds determinism.
				this._playMap.Add(new ServiceCombatPlayMapData(combatUID, rand.GetRandomInt(NUM_TACTICS_ROWS), ++lastTurn));
			}
		}
	}
}
