/*
 * Holds one owned card's progression (unit id, level, rank, mastery, XP and shards) and its power,
 * a percentage that scales definition values. Power is computed from level, rank, mastery and
 * research when the card is built from numbers, and read as-is when built from JSON. The
 * definition is fetched lazily from the card manager and refetched when the manager's data
 * revision time changes, which also rebuilds the power-scaled keyword list. Progression helpers
 * change the fields locally, and the text builders combine keywords and definition skills into
 * skill and tooltip strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Data;
using Newtonsoft.Json;

public class ServiceCardData : ServiceData
{
	[SerializeField] protected readonly int _id;
	[SerializeField] protected int _xp;
	[SerializeField] protected int _shards;
	[SerializeField] protected int _level;
	[SerializeField] protected int _rank;
	[SerializeField] protected int _mastery;
	[SerializeField] protected int _power;
	[SerializeField] protected int _powerNext;

	public List<TacticsCombatKeyword> Keywords = new List<TacticsCombatKeyword>();

	public ServiceCardData() : base() { }
	public ServiceCardData(int id, int level = 1, int rank = 0, int mastery = 0, int xp = 0, int shards = 0) : base()
	{
		this._id = id;
		this._xp = xp;
		this._shards = shards;
		this._level = level;
		this._rank = rank;
		this._mastery = mastery;

		const float offset = 100f;

		// Each factor adds its modifier once per step past level 1, rank 1 and mastery 0. The
		// factors multiply, and the product minus one is the bonus over 100. For example, level 3
		// and rank 2 with modifiers 0.1 and 0.2 give 1.2 × 1.2 = 1.44, so power is 144.
		float power = offset + offset * ( //100 + bonus
						(-1 + //modifier bonus/penalty from card levels > 1
							(1f +
							  (Mathf.Max(0, (level - 1)) * Managers.Card.GetLevelModifier())) *
							  (1f + (Mathf.Max(0, (rank - 1)) * Managers.Card.GetRankModifier())) *
							  (1f + (Mathf.Max(0, (mastery)) * Managers.Card.GetMasteryModifier()))
							  )
							);
		// Reading Definition here fetches the card from the manager during construction. A
		// research bonus keyed by the first affinity id plus "_attack" scales power, with negative
		// bonuses treated as zero; 144 with a 0.1 bonus becomes 158.4, which rounds to 158.
		if (!Definition.AffinityIDs.IsNullOrEmpty())
		{
			power *= 1 + Mathf.Max(0f, Managers.Research.GetResearchBonus(Definition.AffinityIDs[0] + "_attack"));
		}
		this._power = Mathf.RoundToInt(power);
	}
	/// <summary>
	/// Server data supplies power and next-mastery power directly, so nothing is computed.
	/// </summary>
	public ServiceCardData(JSONObject json)
	{
		json.FieldValue("unit_id", out _id);
		json.FieldValue("level", out _level);
		json.FieldValue("rank", out _rank);
		json.FieldValue("mastery", out _mastery);
		json.FieldValue("xp", out _xp);
		json.FieldValue("shards", out _shards);
		json.FieldValue("power", out _power);
		json.FieldValue("power_for_next_mastery", out _powerNext);
	}

	protected float DataRevisionTime;
	private Card _definition;
	public Card Definition
	{
		get
		{
			// Refetches when nothing is cached or when the manager's data has changed since the
			// last fetch.
			if(_definition == null || DataRevisionTime != Managers.Card.CardDataRevisionTime)
			{
				_definition = Managers.Card.GetCard(_id);
				// The revision time is stored before UpdateKeywords runs because that method reads
				// Definition again; the nested read then gets the cached card instead of
				// refetching.
				DataRevisionTime = Managers.Card.CardDataRevisionTime;
				
				if (_definition)
				{
					UpdateKeywords();
				}
				else
				{
					Keywords.Clear();
				}
			}
			return _definition;
		}
	}
	public int UnitID { get { return _id; } }
	public int XP { get { return _xp; } }
	public int Shards { get { return _shards; } }
	public int Level { get { return _level; } }
	public int Rank { get { return _rank; } }
	public int Mastery { get { return _mastery; } }
	public int Power { get { return _power; } }
	public int PowerNext { get { return _powerNext; } }

	public bool IsUsable { get { return _rank > 0; } }
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceCardData(json);
	}
	/// <summary>
	/// Replaces the cached card but leaves the revision time and keywords unchanged.
	/// </summary>
	public void UpdateDefinition()
	{
		this._definition = Managers.Card.GetCard(_id);
	}
	public void UpdateKeywords()
	{
		// Rebuilds the list from scratch. Keywords that scale with power go through
		// GetValueWithCardMods, so a subclass override applies; for example, value 10 at power 150
		// becomes 15.
		Keywords.RemoveRange(0, Keywords.Count);
		foreach (var keyword in Definition.Keywords)
		{
			var newKeyword = new TacticsCombatKeyword();
			newKeyword.KeywordID = keyword.KeywordID;
			if (Managers.Card.GetKeywordDefinition(keyword.KeywordID).ScalesWithPower)
			{
				newKeyword.Value = GetValueWithCardMods(keyword.Value);
			}
			else
			{
				newKeyword.Value = keyword.Value;
			}
			Keywords.Add(newKeyword);
		}
	}
	public virtual void LevelUp()
	{
		this._level += 1;
	}
	public bool CanRankUp()
	{
		// With no cost entry for the next rank, there is no rank-up; otherwise the shards and
		// every required item must all be covered.
		var rank = Managers.Card.GetRankCost(this.Rank + 1);
		if (rank == null)
			return false;
		var canUpgrade = this.Shards >= rank.Shards;
		foreach (var item in rank.Items)
		{
			var userItem = Managers.Inventory.GetUserItem(item.ItemID);
			canUpgrade &= userItem.Quantity >= item.Quantity;
		}
		return canUpgrade;
	}
	/// <summary>
	/// Returns a list of ServiceUserItemData that represents the amount of Item(s) needed to rank up. If null, there's no Cost for ranking up.
	/// </summary>
	/// <returns></returns>
	public List<ServiceUserItemData> GetMissingItemsForRankUp()
	{
		var rank = Managers.Card.GetRankCost(this.Rank + 1);
		if (rank == null)
			return null;
		var missingItems = new List<ServiceUserItemData>();
		// The shard shortfall becomes its own entry. An empty list means nothing is missing, while
		// null means there is no next rank.
		if (this.Shards < rank.Shards)
		{
			missingItems.Add(new ServiceUserItemData(4, (long)(rank.Shards - this.Shards)));
		}
		foreach (var item in rank.Items)
		{
			var userItem = Managers.Inventory.GetUserItem(item.ItemID);
			if (userItem.Quantity < item.Quantity)
				missingItems.Add(new ServiceUserItemData(item.ItemID, item.Quantity - userItem.Quantity));
		}
		return missingItems;
	}

	public virtual void MasteryUp()
	{
		this._mastery += 1;
	}

	public virtual void AddXP(int xp)
	{
		// At or above the max hero level, XP is held at zero. Otherwise, level 2 with 90 XP
		// gaining 30 against a requirement of 100 ends at level 3 with 20 XP.
		if (this._level >= Managers.User.GetMaxHeroLevel())
			this._xp = 0;
		else
			this._xp += xp;
		var req = Managers.Card.GetXPReqForLevel(this.Level);
		// Each level gained spends the requirement of the level just finished.
		while (this._xp >= req)
		{
			this.LevelUp();
			if (this._level >= Managers.User.GetMaxHeroLevel())
				this._xp = 0;
			else
				this._xp -= req;
			req = Managers.Card.GetXPReqForLevel(this.Level);
		}
	}
	public virtual void AddShards(int shards)
	{
		this._shards += shards;
	}
	public virtual float GetValueWithCardMods(float value)
	{
		// Treats power as a percentage: power 144 and value 10 give 14.4, which rounds to 14.
		return Mathf.Round(((float)this.Power * value) / 100.0f);
	}
	public virtual int GetValueWithCardMods(int value)
	{
		// The product is divided as integers before rounding, so the fraction is dropped: power
		// 150 and value 5 give 750 / 100 = 7.
		return Mathf.RoundToInt((float)(this.Power * value / 100));
	}
	public virtual int GetNextValueWithCardMods(int value)
	{
		return Mathf.RoundToInt((float)(this.PowerNext * value / 100));
	}
	public string GetSkillText(bool includeRegularSkills = true, bool includeTeamUps = true, bool includeKeywordHints = true, int multiplier = 1)
	{
		var text = string.Empty;
		// Keywords come first, one per line. Definition skills follow, filtered by trigger:
		// team-up skills depend on includeTeamUps and all other skills on includeRegularSkills.
		if (includeRegularSkills)
		{
			if (Keywords.Count > 0)
			{
				string keywordText = string.Empty;
				foreach (var keyword in Keywords)
				{
					if (keywordText.Length > 0)
						keywordText += "\n";
					keywordText += keyword.GetFormattedDescription(includeKeywordHints);
				}
				text += keywordText;
			}
		}

		foreach (var skill in Definition.Skills)
		{
			if (skill.Trigger == CardSkillTrigger.TeamUp && !includeTeamUps)
				continue;
			if (skill.Trigger != CardSkillTrigger.TeamUp && !includeRegularSkills)
				continue;
			if (text.Length > 0)
				text += "\n";

			text += skill.GetFormattedDescription(this, multiplier);
		}

		return text;
	}
	public bool HasTeamUpSkill()
	{
		foreach (var skill in Definition.Skills)
		{
			if (skill.Trigger == CardSkillTrigger.TeamUp)
				return true;
		}
		return false;
	}
	public string GetTooltipDescription(bool showStats, bool showTeamUp)
	{
		var text = string.Empty;
		if (showStats)
		{
			text += "Attack: " + GetValueWithCardMods(Definition.Attack);
			text += "\n";
			text += "Health: " + GetValueWithCardMods(Definition.Health);
			text += "\n";
			// Speed is listed only when the definition's speed is positive; the stat block ends
			// with a blank line.
			if (Definition.Speed > 0)
			{
				text += "Speed: " + GetValueWithCardMods(Definition.Speed);
				text += "\n";
			}
			text += "\n";
		}

		// showStats also decides whether keywords and regular skills appear, so a tooltip without
		// stats lists only team-up skills, and only when showTeamUp is set.
		text += GetSkillText(showStats, showTeamUp);

		return text;
	}
}
