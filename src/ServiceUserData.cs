/*
 * Holds a player's profile and settings as read from server JSON. ServiceUserFlagData keeps audio,
 * tutorial, autopilot, speed and notification settings with fixed defaults. ServiceUserData reads
 * identity, level, XP bounds, hero limits, power and resource capacities, and the flags nested
 * under "flags".
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Service user flag data.
/// Holds the flag settings
/// </summary>
public class ServiceUserFlagData : ServiceData
{
    /// <summary>
    /// Only Music and Sound get their default of 100 here. Every other flag keeps the type default:
    /// 0, or false for AllowNotifications.
    /// </summary>
    public ServiceUserFlagData() {
        Music = 100;
        Sound = 100;
    }
    /// <summary>
    /// Notifications arrive as an integer, and any value above 0 means enabled; a missing field
    /// defaults to 1, i.e. enabled. ShowFilters and ShowMissions are not read from JSON.
    /// </summary>
    public ServiceUserFlagData(JSONObject json) {
        Music = JSONUtils.ToJSONInt(json, "music", 100);
        Sound = JSONUtils.ToJSONInt(json, "sound", 100);
        Tutorial = JSONUtils.ToJSONInt(json, "tutorial", 0);
        AutoPilotOn = JSONUtils.ToJSONBool(json, "autopilot", false);
        Speed = JSONUtils.ToJSONInt(json, "speed", 0);
        AllowNotifications = JSONUtils.ToJSONInt(json, "notifications", 1) > 0;
    }
    public int Music { get; set; }
    public int Sound { get; set; }
    public int Tutorial { get; set; }
    public bool AutoPilotOn { get; set; }
    public int Speed { get; set; }
    public bool ShowFilters { get; set; }
    public bool ShowMissions { get; set; }
    public bool AllowNotifications { get; set; }

    public override IServiceData Create(JSONObject json) {
        return new ServiceUserFlagData(json);
    }
}

public class ServiceUserData : ServiceData
{
	public readonly string UserID;
	public readonly string Name;
	// User-facing Level! (the server _data refers to Level, so calling it '_Level')
	public readonly int _Level;
	public readonly int ActiveDeck;
	public readonly long LastUpdateTime;
	public readonly DateTime InstallDate;
	public readonly ServiceUserFlagData Flags;
	public readonly string KongID;

	public int MaxHeroLevel;
	public int MaxHeroMastery;
	public int MaxHeroPower;
	public int MaxPlayerLevel;
	public long PowerUsage;
	public long PowerCapacity;
	public long ChargeCapacity;
	public List<ServiceUserItemData> ResourceCapacity;
	/// <summary>
	/// XP
	/// </summary>
	public double XP;
	/// <summary>
	/// XP base for curretn level
	/// </summary>
	public double PrevLevelXP;
	/// <summary>
	/// XP base for the next level
	/// </summary>
	public double NextLevelXP;
	/// <summary>
	/// User Level (same as _Level, but cached separately for convenience.
	/// </summary>
	public int Level;

	public ServiceUserData() 
	{
        // Readonly fields can only be set in constructors. With no JSON, only Flags is created and
        // every other field keeps its type default.
        Flags = new ServiceUserFlagData();
    }

	public ServiceUserData(JSONObject json) 
	{
		json.FieldValue( "flags", out Flags );
		json.FieldValue( "user_id", out UserID, string.Empty);
		// UserID must be read first, because the default name is "Player" followed by that ID.
		json.FieldValue( "name", out Name, "Player" + UserID);
		// With the default "00:00:00", DateTime.Parse sees only a time, so the result is the
		// current date at midnight.
		InstallDate = DateTime.Parse( JSONUtils.ToJSONString(json, "install_date", "00:00:00") );
		json.FieldValue( "last_update_time", ref LastUpdateTime, 0L );
		// _Level and Level both come from "level" but have different defaults: 1 here and 0 below.
		json.FieldValue( "level", out _Level, 1);
		json.FieldValue( "kong_id", out KongID, string.Empty );
		json.FieldValue( "active_deck", out ActiveDeck, 0);
		json.FieldValue( "hero_max_level", out MaxHeroLevel, 0);
		json.FieldValue( "hero_max_mastery", out MaxHeroMastery, 0);
		json.FieldValue( "power_usage", ref PowerUsage, 0L );
		json.FieldValue( "power_capacity", ref PowerCapacity, 0L);
		json.FieldValue( "charge_cap", ref ChargeCapacity, 0L );
		json.FieldValue( "resource_capacity", ref ResourceCapacity );
		json.FieldValue( "level", out Level, 0 );
		json.FieldValue( "xp", ref XP, 0d );
		json.FieldValue( "base_xp", ref PrevLevelXP, 0d );
		json.FieldValue( "next_xp", ref NextLevelXP, 0d );
		// When these limits are missing, the defaults 210600 and 50 are used.
		json.FieldValue( "max_hero_power", out MaxHeroPower, 210600);
		json.FieldValue( "max_player_level", out MaxPlayerLevel, 50);
	}

	public override IServiceData Create(JSONObject json) 
	{
		return new ServiceUserData(json);
	}

	public override string ToString ()
	{
		return string.Format ("[ServiceUserData: UserID-{0}, Name-{1}, KongID-{2}]", UserID, Name, KongID);
	}
}
