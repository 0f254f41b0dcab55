/*
 * Holds the client's guild state and wraps the guild server calls. OnAPIResponse copies the member
 * cap, recruiting guilds, invites, the player's own guild and membership bonuses out of server
 * JSON replies, and it clears the cached player rank whenever a guild is read. Most request
 * methods start a ServerAPI coroutine and just call the caller's callback when it answers, so
 * callers read the shared fields again afterwards. GetGuildData keeps a per-guild cache that
 * expires after a time limit. The rank, activity icon and activity text helpers derive display
 * values from GuildData and GameTime.seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DorvaDex.Data;
using DorvaDex;

public class GuildManager : AbstractManager
{
    /// <summary>
    /// The numbers order the offices; ServiceGuildData sorts members by these values in descending
    /// order, so Leader (10) comes before Member (0).
    /// </summary>
    public enum GuildOffice
    {
        NonMember = -1,
        Member = 0,
        Veteran = 3,
        Officer = 5,
        General = 8,
        Leader = 10,
    }

    /// <summary>
    /// MODULUS is not a real status: it is the count of statuses (3) and is used to wrap the status
    /// when cycling.
    /// </summary>
    public enum RecruitmentStatus
    {
        Open,  //everyone can join
        Invite,  //Look and invite
        Closed,//Nobody can join
        MODULUS,
    }

    /// <summary>
    /// Display data for each office, read by PlayersGuildRankData and by feed messages. Each
    /// entry's first constructor argument equals its key, and only NonMember has no icon asset.
    /// </summary>
    public Dictionary<GuildOffice, ServiceGuildRankData> Ranks = new Dictionary<GuildOffice, ServiceGuildRankData>()
    {
        { GuildOffice.NonMember,        new ServiceGuildRankData(GuildOffice.NonMember, GuildOffice.NonMember,  GuildOffice.NonMember,  GuildOffice.NonMember, Color.grey,    null, null) },
        { GuildOffice.Member,           new ServiceGuildRankData(GuildOffice.Member,    GuildOffice.Veteran,    GuildOffice.NonMember,  GuildOffice.Member,    Color.white,   new ServiceAssetPrefabData("guild_rank_1", 100), null) },
        { GuildOffice.Veteran,          new ServiceGuildRankData(GuildOffice.Veteran,   GuildOffice.Officer,    GuildOffice.Member,     GuildOffice.Member,    Color.cyan,    new ServiceAssetPrefabData("guild_rank_2", 100), null) },
        { GuildOffice.Officer,          new ServiceGuildRankData(GuildOffice.Officer,   GuildOffice.General,    GuildOffice.Veteran,    GuildOffice.Officer,   Color.blue,    new ServiceAssetPrefabData("guild_rank_3", 100), null) },
        { GuildOffice.General,          new ServiceGuildRankData(GuildOffice.General,   GuildOffice.Leader,     GuildOffice.Officer,    GuildOffice.Officer,   Color.green,   new ServiceAssetPrefabData("guild_rank_4", 100), null) },
        { GuildOffice.Leader,           new ServiceGuildRankData(GuildOffice.Leader,    GuildOffice.Leader,     GuildOffice.Officer,    GuildOffice.Leader,    Color.yellow,  new ServiceAssetPrefabData("guild_rank_5", 100), null) }
    };
    /// <summary>
    /// Default cap on members; OnAPIResponse replaces it when a reply carries max_members.
    /// </summary>
    int maxMembers = 20;
    int maxGuildNameLength = 24;

    public List<ServiceGuildData> RecruitingGuilds = new List<ServiceGuildData>();
    public List<ServiceGuildData> GuildInvites = new List<ServiceGuildData>();
    public Dictionary<string, ServiceGuildData> GuildLookup = new Dictionary<string, ServiceGuildData>();
    public ServiceGuildData GuildData = null;
    /// <summary>
    /// Lazily filled by PlayersGuildRankData, and reset to null whenever GuildData is replaced or
    /// cleared.
    /// </summary>
    ServiceGuildRankData playersGuildRankData;   //stored info. can be null. need to compare against id
    /// <summary>
    /// Compared in seconds against GameTime.seconds by GetGuildData.
    /// </summary>
    long maxGuildDataCachetime = 60; //1 minute age tolerance

    public List<ServiceGuildBonusData> MembershipBonusList = new List<ServiceGuildBonusData>();

    long activeDuration = 300;    //more than 5 mins seems ok
    /// <summary>
    /// Upper bound, in seconds of elapsed time, for the recent activity icon; anything older gets
    /// the inactive icon.
    /// </summary>
    long recentDuration = 604800;

    ServiceAssetPrefabData activeIconAsset = new ServiceAssetPrefabData("guild_activity_active", 100);
    ServiceAssetPrefabData recentIconAsset = new ServiceAssetPrefabData("guild_activity_recent", 100);
    ServiceAssetPrefabData inactiveIconAsset = new ServiceAssetPrefabData("guild_activity_inactive", 100);

    public int MaxMembers
    {
        get
        {
            return maxMembers;
        }
    }

    public int MaxGuildNameLength
    {
        get
        {
            return maxGuildNameLength;
        }
    }

    /// <summary>
    /// Without a guild this returns the NonMember entry and drops the cache. Otherwise it finds the
    /// player's UserID in Members once, falling back to NonMember when the player is absent, and
    /// reuses that entry until the cache is reset.
    /// </summary>
    public ServiceGuildRankData PlayersGuildRankData
    {
        get
        {
            if (GuildData == null)
            {
                playersGuildRankData = null;
                return Ranks[GuildOffice.NonMember];
            }
            if (playersGuildRankData == null)
            {
                ServiceGuildMemberData player = GuildData.Members.Find( member => member.UserID == AbstractManagers.UserID);
                playersGuildRankData = Ranks[player == null ? GuildOffice.NonMember : player.Office];
            }
            return playersGuildRankData;
        }
    }

    /// <summary>
    /// Uses the cache when the entry was received no more than 60 seconds ago: an entry received at
    /// 1000 is reused at 1060 but refetched at 1061. A fetch stamps the time, stores the data,
    /// broadcasts UPDATED_DATA_GUILD and then calls back, so the callback runs at once on a hit and
    /// later on a fetch.
    /// </summary>
    public void GetGuildData( string guildID, Action<ServiceGuildData> callback )
    {
        if( GuildLookup.ContainsKey( guildID ) && GuildLookup[ guildID ].lastRecievedUpdateTime >=  AbstractManagers.GameTime.seconds - maxGuildDataCachetime )
        {
            callback(GuildLookup[guildID]);
            return;
        }

        StartCoroutine(ServerAPI.GetGuild(guildID, new APICallback((response) =>
        {
            ServiceGuildData newGuildData;

            response.FieldValue("guild_data", out newGuildData);
            newGuildData.lastRecievedUpdateTime = AbstractManagers.GameTime.seconds;
            GuildLookup[guildID] = newGuildData;

            Messenger<ServiceGuildData>.Broadcast("UPDATED_DATA_GUILD", newGuildData);

            callback(newGuildData);
        })));
    }

    /// <summary>
    /// A guild ID of "0" counts as no guild, the same as a null or blank ID.
    /// </summary>
    public bool IsInGuild
    {
        get
        {
            return GuildData != null
                && !string.IsNullOrWhiteSpace(GuildData.GuildID)
                && GuildData.GuildID != "0";
        }
    }

    public override void PreInit()
    {
    }
    /// <summary>
    /// Startup does no asynchronous work; it only marks the manager as started.
    /// </summary>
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
        base.OnAPIResponse(json);

        // Each read passes the current value as its default, so a reply without that key leaves
        // the field as it was.
        json.FieldValue("max_members", out maxMembers, maxMembers);

        json.FieldValue("recruiting_guilds", ref RecruitingGuilds);
        json.FieldValue("guild_invites", ref GuildInvites);
        // Only when a guild is read is the cached rank cleared and the new guild broadcast.
        if(json.FieldValue("guild", ref GuildData, GuildData)) { playersGuildRankData = null; Messenger<ServiceGuildData>.Broadcast("UPDATED_DATA_GUILD", GuildData); }

        json.FieldValue("membership_bonus", ref MembershipBonusList);
    }

    #region Guild API Calls

    public void MakeMemberLeader(string userID, Action callback)
    {
        StartCoroutine(ServerAPI.AssignLeader(userID, new APICallback((json) =>
        {
            callback();
        })));
    }

    public void PromoteMember(string userID, Action callback)
    {
        StartCoroutine(ServerAPI.PromoteMember(userID, new APICallback((json) =>
        {
            callback();
        })));
    }

    public void DemoteMember(string userID, Action callback)
    {
        StartCoroutine(ServerAPI.DemoteMember(userID, new APICallback((json) =>
        {
            callback();
        })));
    }

    public void KickMember(string userID, Action callback)
    {
        StartCoroutine(ServerAPI.KickPlayer(userID, new APICallback((json) =>
        {
            callback();
        })));
    }


    public void LeaveGuild()
    {
        // State is cleared before the request is sent, so IsInGuild is false at once; the
        // broadcast after the reply carries the null GuildData.
        GuildData = null;
        playersGuildRankData = null;

        StartCoroutine(ServerAPI.LeaveGuild(new APICallback(resp =>
        {
            Messenger<ServiceGuildData>.Broadcast("UPDATED_DATA_GUILD", GuildData);
            })));
    }

    public void JoinGuild(string guildID, Action callback)
    {
        StartCoroutine(ServerAPI.JoinGuild(guildID, new APICallback((json) =>
        {
            callback();
        })));
    }

    public void AcceptGuildInvite(string guildID, Action callback)
    {
        StartCoroutine(ServerAPI.AcceptGuildInvite(guildID, new APICallback((json) =>
        {
            callback();
        })));
    }

    public void DeleteGuildInvite(string guildID, Action callback)
    {
        StartCoroutine(ServerAPI.DeclineGuildInvite(guildID, new APICallback((json) =>
        {
            callback();
        })));
    }

    public void GetPlayerDeck(string userID, Action<ServiceDeckData> callback)
    {
        StartCoroutine(ServerAPI.RequestProfileData(userID, new APICallback((JSONObject json) => 
        {
            ServiceDeckData deckData;

            json.FieldValue("member_deck", out deckData);

            callback(deckData);
        })));
    }

    public void CreateGuild(string guildName)
    {
        StartCoroutine(ServerAPI.CreateGuild(guildName, new APICallback((json) =>
        {
            // Reads GuildData at reply time; if nothing has set it by then, no popup opens.
            if (GuildData != null)
            {
                AbstractManagers.Popup.CloseAllPopups();
                var guildResourcePopup = ResourcePopup.StaticLoadAndOpenPopup<GuildPopup>();
                if (guildResourcePopup == null)
                    return;
                
                guildResourcePopup.Populate(Managers.Guild.GuildData);
            }
        })));
    }

    /// <summary>
    /// Neither overload reads the reply here; the callback only signals that the request has
    /// finished.
    /// </summary>
    public void RequestGuilds(Action callback)
    {
        StartCoroutine(ServerAPI.RequestRecruitingGuilds(new APICallback((json) =>
        {
            callback();
        })));
    }

    public void RequestGuilds(string name, Vector2Int members, Vector2Int rating, bool hasBonus, Action callback)
    {
        StartCoroutine(ServerAPI.RequestRecruitingGuilds(members, rating, hasBonus, name,new APICallback((json) =>
        {
            callback();
        })));
    }

    /// <summary>
    /// Parses the user_lfg array into a fresh list and hands that list to the caller.
    /// </summary>
    public void RequestRecruits(string name, Action<List<ServiceGuildMemberData>> callback)
    {
        StartCoroutine(ServerAPI.RequestRecruits(name, new APICallback((JSONObject json) =>
        {
            var List = new List<ServiceGuildMemberData>();
            json.FieldValue("user_lfg", ref List);
            callback(List);
        })));
    }

    public void SaveGuildSettings(string message, int minRating, int minStrength, int status, Action callback)
    {
        // ServerAPI takes status before the two minimums, so the order here differs from this
        // method's own parameter order.
        StartCoroutine(ServerAPI.SetGuildSettings(message, status, minRating, minStrength, new APICallback((json)=>
        {
            callback();
        })));
    }

    public void RevokeInvite(string userID, Action callback)
    {
        StartCoroutine(ServerAPI.RevokeGuildInvite(userID, new APICallback((json) =>
        {
            callback();
        })));
    }

    public void SendInvite(string userID, Action callback)
    {
        StartCoroutine(ServerAPI.InvitePlayer(userID, new APICallback((json) =>
        {
            callback();
        })));
    }
    #endregion

    /// <summary>
    /// Returns true when there are more invites than the count stored in PlayerPrefs, which is 0
    /// when the key is absent: a stored 2 with 3 invites gives true.
    /// </summary>
    public bool HasInvites()
    {
        int inviteCount = PlayerPrefs.GetInt("guild_membership_invite_count");
        return inviteCount < GuildInvites.Count;
    }

    /// <summary>
    /// The elapsed time picks the icon: under activeDuration (300) gives active, under
    /// recentDuration gives recent, otherwise inactive; 120 seconds ago therefore gives active.
    /// </summary>
    public ServiceAssetPrefabData GetActivityIconAsset( long lastUpdateTime )
    {
        if( AbstractManagers.GameTime.seconds - lastUpdateTime < activeDuration )
        {
            return activeIconAsset;
        }
        if (AbstractManagers.GameTime.seconds - lastUpdateTime < recentDuration)
        {
            return recentIconAsset;
        }
        return inactiveIconAsset;
    }

    /// <summary>
    /// Below activeDuration this shows the online text; otherwise it formats the elapsed seconds
    /// with TimeConcise at two units.
    /// </summary>
    public string GetActivityString(long lastUpdateTime)
    {
        if (AbstractManagers.GameTime.seconds - lastUpdateTime < activeDuration)
        {
            return AbstractManagers.Localization.Lookup(LocalizationKeys.ONLINE );
        }
        return AbstractManagers.Localization.FormatLookup(LocalizationKeys.FMT_time_AGO, FormatUtils.TimeConcise(AbstractManagers.GameTime.seconds - lastUpdateTime, 2));
    }
}
