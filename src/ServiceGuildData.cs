/*
 * Defines read-only records for a guild, its bonus, its members and its feed messages, each built
 * from a server JSONObject by its JSON constructor or through its Create override.
 * ServiceGuildData reads its scalar fields with defaults, then reads the member, invite and
 * activity lists and sorts each one: members by office and then name, invites by name, and feed
 * entries newest first. A feed message builds its display text by looking up its rank in
 * Managers.Guild.Ranks and formatting either a localization key or its own message, wrapped in
 * colour tags.
 */
using DorvaDex;
using DorvaDex.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServiceGuildData : DorvaDex.Data.ServiceData
{
    public readonly string GuildID = null;
    public readonly string Name = null;
    public readonly string LeaderID = null;
    public readonly string LeaderName = null;
    public readonly string Message = null;
    public readonly int NumMembers = 0;
    public readonly int MaxMembers = 0;
    public readonly int ActiveMembers = 0;
    public readonly int Rank = 0;
    public readonly int TotalRating = 0;
    public readonly int GuildPoints = 0;
    public readonly int MinRating = 0;
    public readonly int MinStrength = 0;
    public readonly string ChatRoomID = null;

    public readonly GuildManager.RecruitmentStatus RecruitmentStatus = GuildManager.RecruitmentStatus.Open;

    public readonly List<ServiceGuildMemberData> Members = new List<ServiceGuildMemberData>();
    public readonly List<ServiceGuildMemberData> Invites = new List<ServiceGuildMemberData>();
    public readonly List<ServiceGuildFeedMessageData> FeedMessages = new List<ServiceGuildFeedMessageData>();
    public readonly ServiceGuildBonusData GuildBonus = null;

    /// <summary>
    /// The only writable field; GuildManager.GetGuildData stamps it in GameTime seconds to age its
    /// cache.
    /// </summary>
    public long lastRecievedUpdateTime = 0;

    public ServiceGuildData()
    {
    }

    public ServiceGuildData(JSONObject json)
    {
        // Fresh lists are created before the ref reads below, so each parsed instance fills its
        // own lists.
        Members = new List<ServiceGuildMemberData>();
        Invites = new List<ServiceGuildMemberData>();
        FeedMessages = new List<ServiceGuildFeedMessageData>();

        // A missing string key yields string.Empty, whereas the parameterless constructor leaves
        // these fields null.
        json.FieldValue("guild_id", out GuildID, string.Empty);
        json.FieldValue("name", out Name, string.Empty);
        json.FieldValue("leader_id", out LeaderID, string.Empty);
        json.FieldValue("leader_name", out LeaderName, string.Empty);
        json.FieldValue("message", out Message, string.Empty);
        json.FieldValue("num_members", out NumMembers, 0);
        json.FieldValue("max_members", out MaxMembers, 0);
        json.FieldValue("active_members", out ActiveMembers, 0);
        json.FieldValue("rank", out Rank, 0);
        json.FieldValue("total_rating", out TotalRating, 0);
        json.FieldValue("guild_points", out GuildPoints,  0);
        json.FieldValue("min_rating", out MinRating, 0);
        json.FieldValue("min_strength", out MinStrength, 0);
        json.FieldValue("chat_room_id", out ChatRoomID, string.Empty);
        json.FieldValueEnum("recruitment_status", ref RecruitmentStatus, GuildManager.RecruitmentStatus.Open);

        json.FieldValue("guild_bonuses", out GuildBonus);

        json.FieldValue<ServiceGuildMemberData>("members", ref Members);
        // Orders members by CompareMembers: highest office first, then by name.
        Members.Sort(new Comparison<ServiceGuildMemberData>(CompareMembers));

        json.FieldValue<ServiceGuildMemberData>("invites", ref Invites);
        // Invites are ordered by name with culture-sensitive string comparison; names default to
        // empty, not null.
        Invites.Sort( (a, b) => a.Name.CompareTo(b.Name) );

        json.FieldValue<ServiceGuildFeedMessageData>("guild_activity", ref FeedMessages);
        // y is compared to x, so feed messages are in descending time order with the newest first.
        FeedMessages.Sort((x, y) => y.FeedTime.CompareTo(x.FeedTime));
    }

    /// <summary>
    /// Returns a negative value when a should come first. Different offices compare b against a, so
    /// Officer (5) precedes Member (0); equal offices fall back to string.Compare on names.
    /// </summary>
    private static int CompareMembers( ServiceGuildMemberData a, ServiceGuildMemberData b )
    {
        if( a.Office != b.Office )
        {
            return ((int)b.Office).CompareTo((int)a.Office);
        }
        return string.Compare(a.Name, b.Name);
    }

    /// <summary>
    /// Factory through IServiceData, so a generic loader can build this type from an instance.
    /// </summary>
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGuildData(json);
    }
}

public class ServiceGuildBonusData : DorvaDex.Data.ServiceData
{
    public readonly int level = 0;
    public readonly int numActiveMembers = 0;
    public readonly bool isActive = false;
    public readonly int? commanderHealth = null;
    public readonly float? goldBonus = null;
    public readonly float? upgradeTime = null;
    public readonly float? researchTime = null;

    public ServiceGuildBonusData()
    {
    }

    public ServiceGuildBonusData(JSONObject json)
    {
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGuildBonusData(json);
    }
}

public class ServiceGuildMemberData : DorvaDex.Data.ServiceData
{
    public readonly string UserID = null;
    public readonly string Name = null;
    public readonly bool IsLeader = false;
    public readonly bool IsInvited = false;
    public readonly int Level = 0;
    public readonly int TotalSquadPower = 0;
    public readonly int ArenaRating = 0;
    public readonly int CitadelLevel = 0;
    public readonly long LastUpdateTime = 0;

    /// <summary>
    /// Stays NonMember when member_role is missing.
    /// </summary>
    public readonly GuildManager.GuildOffice Office = GuildManager.GuildOffice.NonMember;

    public ServiceGuildMemberData()
    {
    }

    public ServiceGuildMemberData(JSONObject json)
    {
        json.FieldValue("user_id", out UserID, string.Empty);
        json.FieldValue("name", out Name, string.Empty);
        // IsLeader and the office are read from separate keys, and nothing here keeps the two
        // consistent.
        json.FieldValue("is_leader", ref IsLeader, false);
        json.FieldValue("is_invited", ref IsInvited, false);
        json.FieldValue("level", out Level, 0);
        json.FieldValue("arena_rating", out ArenaRating, 0);
        json.FieldValue("citadel_level", out CitadelLevel, 0);
        json.FieldValue("total_squad_power", out TotalSquadPower, 0);
        json.FieldValue("last_update_time",ref LastUpdateTime, 0L);
        json.FieldValueEnum("member_role", ref Office, GuildManager.GuildOffice.NonMember);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGuildMemberData(json);
    }
}

public class ServiceGuildFeedMessageData : DorvaDex.Data.ServiceData
{
    public readonly string UserID = null;
    public readonly string UserName = null;
    public readonly string TargetID = null;
    public readonly string TargetName = null;
    public readonly string Message = null;
    public readonly long FeedTime = 0L;

    /// <summary>
    /// Defaults to Member when the rank key is missing, so the Ranks lookup in GetMessage uses that
    /// entry.
    /// </summary>
    public readonly GuildManager.GuildOffice Rank = GuildManager.GuildOffice.Member;

    /// <summary>
    /// The numeric values are appended to the GUILD_FEED_ localization key, so Kicked looks up
    /// GUILD_FEED_ followed by "2".
    /// </summary>
    public enum GuildFeedMessageType
    {
        UNKNOWN = 0,
        Joined = 1,
        Kicked = 2,
        Left = 3,
        Promoted = 4,
        Demoted = 5,
        General = 8,
    }
    public readonly GuildFeedMessageType FeedType = GuildFeedMessageType.UNKNOWN;

    public ServiceGuildFeedMessageData()
    {
    }

    public ServiceGuildFeedMessageData(JSONObject json)
    {
        json.FieldValue("user_id", out UserID, string.Empty);
        json.FieldValue("user_name", out UserName, string.Empty);
        
        json.FieldValue("target_id", out TargetID, string.Empty);
        json.FieldValue("target_user_name", out TargetName, string.Empty);
        
        json.FieldValue("message", out Message, string.Empty);
        json.FieldValue("time", ref FeedTime, 0L);
        
        json.FieldValueEnum("rank", ref Rank, GuildManager.GuildOffice.Member);
        json.FieldValueEnum("type", ref FeedType, GuildFeedMessageType.UNKNOWN);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGuildFeedMessageData(json);
    }

    /// <summary>
    /// Returns the opening colour tag for the five event types, and an empty string for General,
    /// UNKNOWN or any other value.
    /// </summary>
    string GetMessageColor()
    {
        switch (FeedType)
        {
            case GuildFeedMessageType.Joined:
                return "<color=#99FF66FF>";
            case GuildFeedMessageType.Kicked:
                return "<color=#FF6666FF>";
            case GuildFeedMessageType.Left:
                return "<color=#FF9966FF>";
            case GuildFeedMessageType.Promoted:
                return "<color=#FF66FFFF>";
            case GuildFeedMessageType.Demoted:
                return "<color=#666666FF>";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The five event types format a localization key built from the type; any other type uses
    /// Message itself as the format key. Arguments go in a fixed order: user name, target name,
    /// rank name, opening tag and closing tag, which the closing tag is passed even when the
    /// opening tag is empty.
    /// </summary>
    public string GetMessage()
    {
        ServiceGuildRankData rank = null;
        Managers.Guild.Ranks.TryGetValue(Rank, out rank);

        switch (FeedType)
        {
            case GuildFeedMessageType.Joined:
            case GuildFeedMessageType.Kicked:
            case GuildFeedMessageType.Left:
            case GuildFeedMessageType.Promoted:
            case GuildFeedMessageType.Demoted:
                return AbstractManagers.Localization.FormatLookup(LocalizationKeys.GUILD_FEED_ + (int)FeedType, UserName, TargetName, rank.Name, GetMessageColor(), ("</color>"));
            default:
                return AbstractManagers.Localization.FormatLookup(Message, UserName, TargetName, rank.Name, GetMessageColor(), ("</color>"));
        }
    }
}
