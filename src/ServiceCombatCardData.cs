/*
 * Card data for one unit in a combat, identified by CombatUID, with shards zeroed and an optional
 * combat power that replaces the card's own power scaling. Each scaled value is multiplied by one
 * plus the team-up modifier for each TeamUp call, then truncated to an int.
 */
using Newtonsoft.Json;
using DorvaDex.Data;
using System;
using UnityEngine;

public class ServiceCombatCardData : ServiceCardData
{
	private readonly float? _combatPower;
	[SerializeField] public readonly int CombatUID;
	public readonly string SpawnGroup;
	private int TeamUpCount;
	bool _isAttacker;
	public bool isAttacker { get { return _isAttacker; } }

	public ServiceCombatCardData() : base() { }

	public ServiceCombatCardData(int combatUID, ServiceCardData data) : base(data.UnitID, data.Level, data.Rank, data.Mastery, data.XP, 0)
	{
		this.CombatUID = combatUID;
	}

	[Obsolete]
	public ServiceCombatCardData(int cardID, int combatUID) : base(cardID, 1, 1, 0, 0, 0)
	{
		this.CombatUID = combatUID;
	}

	public ServiceCombatCardData(ServiceMissionCardData cardData, int combatUID) : base(cardData.UnitID, 1, 1, 0, 0, 0)
	{
		this.CombatUID = combatUID;
		// Mission power is a percentage, so 150 is stored as 1.5.
		this._combatPower = cardData.Power / 100f;
	}

	public ServiceCombatCardData(JSONObject json) : base(json)
	{
		json.FieldValue("uid", out CombatUID);
		json.FieldValue("start_position", out SpawnGroup, "1");
		json.FieldValue("is_attacker", ref _isAttacker, _isAttacker);
		// Only a power field present in the JSON sets combat power; without one, the inherited
		// power scaling is used.
		if (json.HasField("power"))
		{
			this._combatPower = json.ToJSONInt("power", (int)(100.0f)) / 100f;
		}
	}

	public override float GetValueWithCardMods(float value)
	{
		// With two team-ups and a modifier of 0.1, the factor is 1.2; a combat power of 1.5 and
		// value 10 then give 15 × 1.2 = 18.
		float mod = TeamUpCount * Managers.Card.GetTeamUpModifier() + 1f;
		if (_combatPower != null)
			mod *= _combatPower.Value * value;
		else
			mod *= base.GetValueWithCardMods(value);
		return (int)mod;
	}
	public override int GetValueWithCardMods(int value)
	{
		float mod = TeamUpCount * Managers.Card.GetTeamUpModifier() + 1f;
		if (_combatPower != null)
			mod *= _combatPower.Value * value;
		else
			mod *= base.GetValueWithCardMods(value);
		return (int)mod;
	}
	public void TeamUp()
	{
		this.TeamUpCount++;
	}
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceCombatCardData(json);
	}
}
