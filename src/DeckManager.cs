using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// The player's units and squads. Units arrive in "user_units" (rows merged by unit ID; rank 0 is
/// a unit not yet unlocked, kept for its shards) and squads in "user_decks"; the active squad is
/// the one ServiceUserData.ActiveDeck names. Units that reach rank 1 after the first load are
/// queued in UnlockedHeroes for the hero-unlocked screen.
/// </summary>
public class DeckManager : AbstractManager
{
	[SerializeField] private int deckSize = 5;

	private List<ServiceCardData> inventory = new List<ServiceCardData>();
	private List<ServiceDeckData> decks = new List<ServiceDeckData>();
	private ServiceDeckData emptyDeck = new ServiceDeckData();
	private bool unitsLoaded;

	public int DECK_SIZE { get { return deckSize; } }

	public List<ServiceCardData> Inventory { get { return inventory; } }

	public List<int> UnlockedHeroes { get; } = new List<int>();

	/// <summary>
	/// Never null: with no squad data yet, an empty squad.
	/// </summary>
	public ServiceDeckData ActiveDeck
	{
		get
		{
			int activeID = Managers.User.UserData != null ? Managers.User.UserData.ActiveDeck : 0;
			ServiceDeckData deck = decks.Find(d => d.DeckID == activeID);
			if (deck == null && decks.Count > 0)
			{
				deck = decks[0];
			}
			return deck ?? emptyDeck;
		}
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
		List<ServiceCardData> units = null;
		if (json.FieldValue("user_units", ref units))
		{
			foreach (ServiceCardData unit in units)
			{
				int index = inventory.FindIndex(c => c.UnitID == unit.UnitID);
				bool wasUsable = index >= 0 && inventory[index].IsUsable;
				if (unitsLoaded && unit.IsUsable && !wasUsable && !UnlockedHeroes.Contains(unit.UnitID))
				{
					UnlockedHeroes.Add(unit.UnitID);
				}

				if (index >= 0)
				{
					inventory[index] = unit;
				}
				else
				{
					inventory.Add(unit);
				}
			}
			unitsLoaded = true;
		}

		bool decksChanged = json.FieldValue("user_decks", ref decks);
		if (units != null || decksChanged)
		{
			foreach (ServiceDeckData deck in decks)
			{
				LinkToRoster(deck.Units);
			}
		}

		if (units != null)
		{
			Messenger.Broadcast(GameEvent.UPDATED_DATA_UNITS);
			Messenger.Broadcast(GameEvent.CARD_DATA_UPDATED);
		}
		if (decksChanged)
		{
			Messenger.Broadcast(GameEvent.UPDATED_DATA_DECK);
		}
	}

	/// <summary>
	/// Swaps each squad entry for the roster's current copy of that unit, so squads show the latest
	/// levels; units missing from the roster keep their own row.
	/// </summary>
	private void LinkToRoster(List<ServiceCardData> units)
	{
		for (int i = 0; i < units.Count; i++)
		{
			units[i] = GetCardFromID(units[i].UnitID) ?? units[i];
		}
	}

	/// <summary>
	/// The player's copy of a unit (possibly rank 0), or null if the player has none.
	/// </summary>
	public ServiceCardData GetCardFromID(int unitID)
	{
		return inventory.Find(c => c.UnitID == unitID);
	}

	public List<ServiceCardData> GetInventory()
	{
		return new List<ServiceCardData>(inventory);
	}

	public List<ServiceCardData> GetInventoryWithout(List<ServiceCardData> excluded)
	{
		return inventory.FindAll(c => !excluded.Exists(e => e.UnitID == c.UnitID));
	}

	public int GetDeckPower(List<ServiceCardData> units)
	{
		int power = 0;
		foreach (ServiceCardData unit in units)
		{
			power += unit.Power;
		}
		return power;
	}

	/// <summary>
	/// Stores the new squad order locally at once and sends it with "setDeckUnits".
	/// </summary>
	public void UpdateDeck(List<ServiceCardData> units)
	{
		ServiceDeckData deck = ActiveDeck;
		deck.Units = new List<ServiceCardData>(units);
		StartCoroutine(ServerAPI.SetDeckUnits(deck.DeckID, deck.Units));
		Messenger.Broadcast(GameEvent.UPDATED_DATA_DECK);
	}

	/// <summary>
	/// A unit can be upgraded when it can rank up (or be unlocked) now, or, once owned and below
	/// the level cap, when the hero XP owned pays for at least one level.
	/// </summary>
	public bool CanUpgradeCard(ServiceCardData card)
	{
		if (card == null)
		{
			return false;
		}
		if (card.CanRankUp())
		{
			return true;
		}
		return card.IsUsable && card.Level < Managers.User.GetMaxHeroLevel()
			&& Managers.Card.GetMaxHeroXPLevelBasedOnCurrentXPResources(card.Level) > card.Level;
	}

	public bool CanUpgradeHeroInDeck()
	{
		return ActiveDeck.Units.Exists(CanUpgradeCard);
	}

	/// <summary>
	/// Adds shards locally; a known unit the player has no copy of is added at rank 0.
	/// </summary>
	public void AddCardShards(int unitID, int amount)
	{
		ServiceCardData card = GetCardFromID(unitID);
		if (card == null)
		{
			if (Managers.Card.GetCard(unitID) == null)
			{
				return;
			}
			card = new ServiceCardData(unitID);
			inventory.Add(card);
		}
		card.AddShards(amount);
		Messenger.Broadcast(GameEvent.UPDATED_DATA_UNITS);
		Messenger.Broadcast(GameEvent.CARD_DATA_UPDATED);
	}

	public void ClearUnlockedHeroList()
	{
		UnlockedHeroes.Clear();
	}
}
