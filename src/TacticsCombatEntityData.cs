/// <summary>
/// Holds the combat numbers for one card: health and attack are fixed from the definition plus card
/// mods in Populate, and a map holds stacked statuses, so Populate must run before any getter that
/// reads card data. GetStatus adds a matching card keyword value to the stacked value and falls
/// back to the default only when the sum is 0; for example, keyword armor 1 plus stacked armor 2
/// gives 3. ClearStatus drops only stacks, not keywords. Attack is base plus the attack modifier
/// minus weaken. Range is 3 with the ranged status, otherwise 1.5, and movement is 0 while
/// immobile. ModifyHealth is unclamped, and FormatHealthText colours red below base, green above
/// and white when equal.
/// </summary>
public class TacticsCombatEntityData
{
	public const string STATUS_COUNTERATTACK = "counterattack";
	public const string STATUS_ARMOR = "armor";
	public const string STATUS_RANGED = "range";
	public const string STATUS_IMMOBILE = "immobile";
	public const string STATUS_ATTACK_MODIFIER = "attack";
	public const string STATUS_POISONSTRIKE = "poison";
	public const string STATUS_POISONED = "poisoned";
	public const string STATUS_BLAST = "blast";
	public const string STATUS_PIERCE = "pierce";
	public const string STATUS_WEAKEN = "weaken";
	public const string STATUS_ENFEEBLE = "enfeeble";
	public const string STATUS_PROTECT = "protect";

	private ServiceCardData cardData;
	private int health;
	private int baseHealth;
	private int baseAttack;
    private System.Collections.Generic.Dictionary<string, int> StatusMap = new System.Collections.Generic.Dictionary<string, int>();

    public void Populate(ServiceCardData cardData)
	{
		this.cardData = cardData;
		baseHealth = health = cardData.GetValueWithCardMods(cardData.Definition.Health);
		baseAttack = cardData.GetValueWithCardMods(cardData.Definition.Attack);
	}

	public int GetAttackValue()
	{
		int statusMod = GetStatus(STATUS_ATTACK_MODIFIER) - GetStatus(STATUS_WEAKEN);
		return baseAttack + statusMod;
	}

	public int GetBaseAttackValue()
	{
		return baseAttack;
	}

	public float GetAttackRange()
	{
		bool isRanged = GetStatus(STATUS_RANGED) >= 1;
		if (isRanged)
		{
			return 3.0f;
		}
		return 1.5f;
	}

	public int GetMovement()
	{
		if (GetStatus(STATUS_IMMOBILE) >= 1)
		{
			return 0;
		}

		return cardData.Definition.Movement;
	}

	public void ModifyHealth(int amount)
	{
		health += amount;
	}

	public int GetHealth()
	{
		return health;
	}

	public int GetMaxHealth()
	{
		return baseHealth;
	}

	public string FormatHealthText(int health)
	{
		string colorValue;
		if (health < baseHealth)
		{
			colorValue = "red";
		}
		else if (health > baseHealth)
		{
			colorValue = "green";
		}
		else
		{
			colorValue = "white";
		}

		return string.Format("<color={0}>{1}</color>", colorValue, health);
	}

	public string GetHealthText()
	{
		return FormatHealthText(health);
	}

	public void AddStatus(string statusID, int value)
	{
		if (!StatusMap.ContainsKey(statusID))
		{
			StatusMap[statusID] = value;
		}
		else
		{
			StatusMap[statusID] += value;
		}
	}

	public void ClearStatus(string statusID)
	{
		if(StatusMap.ContainsKey(statusID))
		{
			StatusMap.Remove(statusID);
		}
	}

	public int GetStatus(string statusID, int defaultValue = 0)
	{
		int statusSum = 0;

		TacticsCombatKeyword kwObj = cardData.Keywords.Find(k => k.KeywordID == statusID);
		if (kwObj != null)
		{
			statusSum += kwObj.Value;
		}

		if (StatusMap.ContainsKey(statusID))
		{
			statusSum += StatusMap[statusID];
		}

		if(statusSum == 0)
		{
			statusSum = defaultValue;
		}

		return statusSum;
	}
}
