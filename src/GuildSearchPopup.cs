using DorvaDex.AbstractManagers;
using UnityEngine;

/// <summary>
/// Guild finder for a player without a guild: the guilds that invited the player (accept or
/// decline), the recruiting guilds (all, or those matching a name), a guild's view, and the way to
/// create a guild. Showing the invites counts them as seen for the guild badge.
/// </summary>
public class GuildSearchPopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Guild Search Popup"; } }

	public const string InvitesSeenKey = "guild_membership_invite_count";

	[SerializeField] DataList Invites = null;
	[SerializeField] GameObject InvitesHeader = null;
	[SerializeField] DataList Guilds = null;
	[SerializeField] SynTextMeshPro ResultLabel = null;

	string searchName;

	void OnEnable()
	{
		Populate();
	}

	/// <summary>
	/// Shows the invites at once and asks the server for the recruiting guilds.
	/// </summary>
	public void Populate()
	{
		searchName = null;
		ShowInvites();
		ShowLoading();
		Managers.Guild.RequestGuilds(ShowGuilds);
	}

	/// <summary>
	/// Blank input clears the name filter.
	/// </summary>
	public void OnSearchNameUpdated(string name)
	{
		searchName = string.IsNullOrWhiteSpace(name) ? null : name.Trim();
	}

	public void OnSearch()
	{
		ShowLoading();
		if (searchName == null)
		{
			Managers.Guild.RequestGuilds(ShowGuilds);
		}
		else
		{
			Managers.Guild.RequestGuilds(searchName, new Vector2Int(0, Managers.Guild.MaxMembers), new Vector2Int(0, int.MaxValue), false, ShowGuilds);
		}
	}

	public void OnViewGuild(GuildElement element)
	{
		Managers.Guild.GetGuildData(element.GuildData.GuildID, guild =>
		{
			GuildPopup popup = ResourcePopup.StaticLoadAndOpenPopup<GuildPopup>();
			if (popup != null && guild != null)
			{
				popup.Populate(guild);
			}
		});
	}

	/// <summary>
	/// When the reply makes the player a member, the popups close and the new guild shows.
	/// </summary>
	public void OnAcceptInvite(GuildElement element)
	{
		Managers.Guild.AcceptGuildInvite(element.GuildData.GuildID, () =>
		{
			if (!Managers.Guild.IsInGuild)
			{
				ShowInvites();
				return;
			}
			Popup.CloseAllPopups();
			GuildPopup popup = ResourcePopup.StaticLoadAndOpenPopup<GuildPopup>();
			if (popup != null)
			{
				popup.Populate(Managers.Guild.GuildData);
			}
		});
	}

	/// <summary>
	/// The row hides at once; the list is redrawn from the reply's invites.
	/// </summary>
	public void OnDeclineInvite(GuildElement element)
	{
		element.gameObject.SetActive(false);
		Managers.Guild.DeleteGuildInvite(element.GuildData.GuildID, ShowInvites);
	}

	public void OnCreateGuild()
	{
		ResourcePopup.StaticLoadAndOpenPopup<GuildCreationPopup>();
	}

	void ShowInvites()
	{
		Invites.Populate(Managers.Guild.GuildInvites);
		InvitesHeader.SetActive(Managers.Guild.GuildInvites.Count > 0);
		PlayerPrefs.SetInt(InvitesSeenKey, Managers.Guild.GuildInvites.Count);
		PlayerPrefs.Save();
	}

	void ShowLoading()
	{
		ResultLabel.LocalizationKey = LocalizationKeys.LOADING;
		ResultLabel.gameObject.SetActive(true);
	}

	/// <summary>
	/// The reply may bring new invites as well.
	/// </summary>
	void ShowGuilds()
	{
		ShowInvites();
		Guilds.Populate(Managers.Guild.RecruitingGuilds);
		ResultLabel.LocalizationKey = LocalizationKeys.NO_RESULTS;
		ResultLabel.gameObject.SetActive(Managers.Guild.RecruitingGuilds.Count == 0);
	}
}
