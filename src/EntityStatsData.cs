using UnityEngine;

/// <summary>
/// A realtime unit's health and attack, taken from its card with the card's level and power
/// applied.
/// </summary>
public class EntityStatsData {
	public int Health { get; private set; }
	public int MaxHealth { get; private set; }
	public int Attack { get; private set; }
	public bool IsRanged { get; private set; }

	public bool IsAlive { get { return Health > 0; } }

	public EntityStatsData() {
	}

	public void Populate(RealtimeBattleEntity entity) {
		ServiceCombatCardData card = entity.CardData;
		MaxHealth = Health = card.GetValueWithCardMods(card.Definition.Health);
		Attack = card.GetValueWithCardMods(card.Definition.Attack);
		IsRanged = card.Definition.Range == Card.CardRange.Ranged;
	}

	public void Damage(int amount) {
		Health = Mathf.Max(0, Health - amount);
	}
}
