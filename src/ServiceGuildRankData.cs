using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// A guild office as the client defines it (GuildManager.Ranks): the offices one step above and
/// below it, its tier (the office whose rights it shares: Member, Officer or Leader), its colour and
/// icon. Names come from the localization key GUILD_RANK_ plus the office in capitals, or the
/// office's own name when the key has no text.
/// </summary>
public class ServiceGuildRankData : DataObject
{
	public readonly GuildManager.GuildOffice PowerID;
	public readonly GuildManager.GuildOffice PromoteTo;
	public readonly GuildManager.GuildOffice DemoteTo;
	public readonly GuildManager.GuildOffice Tier;
	public readonly Color Color;
	public readonly ServiceAssetPrefabData Icon;
	readonly string name;

	public ServiceGuildRankData(GuildManager.GuildOffice powerID, GuildManager.GuildOffice promoteTo, GuildManager.GuildOffice demoteTo,
		GuildManager.GuildOffice tier, Color color, ServiceAssetPrefabData icon, string name)
	{
		PowerID = powerID;
		PromoteTo = promoteTo;
		DemoteTo = demoteTo;
		Tier = tier;
		Color = color;
		Icon = icon;
		this.name = name;
	}

	public string Name
	{
		get
		{
			if (!string.IsNullOrEmpty(name))
			{
				return name;
			}
			string key = "GUILD_RANK_" + PowerID.ToString().ToUpperInvariant();
			string text = Localization.Lookup(key);
			return text == key ? PowerID.ToString() : text;
		}
	}

	public bool CanPromote
	{
		get { return PromoteTo != PowerID; }
	}

	public bool CanDemote
	{
		get { return DemoteTo != GuildManager.GuildOffice.NonMember && DemoteTo != PowerID; }
	}
}
