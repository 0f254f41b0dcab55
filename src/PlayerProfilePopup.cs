/*
 * Populate fills the labels and the office buttons from the member and the guild's rank for their
 * office. It fetches the squad only when a different member is shown, and ShowDeck fills it in
 * when the reply arrives. Promote, demote and leadership replies come back through Refresh, which
 * re-reads the member from the guild data and populates again. Kick closes the popup instead.
 */
using DorvaDex.AbstractManagers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A guild member's profile: name, level, office, activity and squad (fetched from the server),
/// with the office actions the viewing player may take on a fellow member. An officer or above may
/// promote (never to their own office or higher), demote and kick members below their own office;
/// only the leader may hand over the leadership, after a confirmation.
/// </summary>
public class PlayerProfilePopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Player Profile Popup"; } }

	[SerializeField] SynTextMeshPro NameLabel = null;
	[SerializeField] SynTextMeshPro LevelLabel = null;
	[SerializeField] SynTextMeshPro RankLabel = null;
	[SerializeField] Image RankIcon = null;
	[SerializeField] SynTextMeshPro ActivityLabel = null;
	[SerializeField] SynTextMeshPro SquadStrengthLabel = null;
	[SerializeField] DataList Squad = null;
	[SerializeField] GameObject PromoteButton = null;
	[SerializeField] GameObject DemoteButton = null;
	[SerializeField] GameObject KickButton = null;
	[SerializeField] GameObject MakeLeaderButton = null;

	ServiceGuildMemberData member;

	public ServiceGuildMemberData Member { get { return member; } }

	public void Populate(ServiceGuildMemberData member)
	{
		// True for the first member shown or a different user id, so a Refresh of the same member
		// keeps the squad already shown and does not fetch it again.
		bool newMember = this.member == null || this.member.UserID != member.UserID;
		this.member = member;

		NameLabel.text = member.Name;
		LevelLabel.text = Localization.FormatLookup(LocalizationKeys.FMT_LEVEL_VAL, member.Level);
		ActivityLabel.text = Managers.Guild.GetActivityString(member.LastUpdateTime);

		ServiceGuildRankData rank = Managers.Guild.Ranks[member.Office];
		RankLabel.text = rank.Name;
		RankLabel.color = rank.Color;
		RankIcon.gameObject.SetActive(rank.Icon != null);
		if (rank.Icon != null)
		{
			AssetUtils.Load<Sprite>(rank.Icon, sprite => RankIcon.sprite = sprite);
		}

		RefreshActions(rank);

		if (newMember)
		{
			// The member data's strength shows until ShowDeck replaces it with the power computed
			// from the fetched units.
			SquadStrengthLabel.text = Localization.FormatLookup(LocalizationKeys.FMT_SQUAD_STRENGTH, member.TotalSquadPower);
			Managers.Guild.GetPlayerDeck(member.UserID, ShowDeck);
		}
	}

	void RefreshActions(ServiceGuildRankData rank)
	{
		ServiceGuildRankData player = Managers.Guild.PlayersGuildRankData;
		bool fellowMember = Managers.Guild.IsInGuild && member.UserID != AbstractManagers.UserID
			&& Managers.Guild.GuildData.Members.Exists(m => m.UserID == member.UserID);
		// The viewer must outrank the member: an officer with PowerID 3 manages a member with
		// PowerID 2 but not one with 3.
		bool manages = fellowMember && player.Tier >= GuildManager.GuildOffice.Officer && player.PowerID > rank.PowerID;

		// PromoteTo must stay below the viewer's PowerID, so a member is never raised to the
		// viewer's office or above.
		PromoteButton.SetActive(manages && rank.CanPromote && rank.PromoteTo < player.PowerID);
		DemoteButton.SetActive(manages && rank.CanDemote);
		KickButton.SetActive(manages);
		// Needs no outranking, only that the viewer is leader and the member belongs to the same
		// guild.
		MakeLeaderButton.SetActive(fellowMember && player.PowerID == GuildManager.GuildOffice.Leader);
	}

	void ShowDeck(ServiceDeckData deck)
	{
		// The reply may come after the popup was destroyed (!this) or without a deck; nothing is
		// shown then.
		if (deck == null || !this || member == null)
		{
			return;
		}
		Squad.Populate(deck.Units);
		SquadStrengthLabel.text = Localization.FormatLookup(LocalizationKeys.FMT_SQUAD_STRENGTH, Managers.Deck.GetDeckPower(deck.Units));
	}

	public void OnPromote()
	{
		Managers.Guild.PromoteMember(member.UserID, Refresh);
	}

	public void OnDemote()
	{
		Managers.Guild.DemoteMember(member.UserID, Refresh);
	}

	public void OnKick()
	{
		// A kicked member leaves the guild, so the popup closes rather than refreshing.
		Managers.Guild.KickMember(member.UserID, Close);
	}

	public void OnMakeLeader()
	{
		ConfirmPopup confirmPopup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
		if (confirmPopup == null)
		{
			return;
		}
		// The leadership is handed over only if the player accepts the confirmation.
		confirmPopup.PopulateConfirmation(Localization.FormatLookup(LocalizationKeys.CONFIRM_PROMOTE_TO_LEADER, member.Name), () =>
		{
			Managers.Guild.MakeMemberLeader(member.UserID, Refresh);
		}, false, null);
	}

	/// <summary>
	/// Shows the member as the guild data of the reply has them.
	/// </summary>
	void Refresh()
	{
		if (!this)
		{
			return;
		}
		// When the member is no longer found, the old data is shown again, which still recomputes
		// the buttons.
		ServiceGuildMemberData updated = Managers.Guild.IsInGuild ? Managers.Guild.GuildData.Members.Find(m => m.UserID == member.UserID) : null;
		Populate(updated ?? member);
	}

	public void Close()
	{
		SynapsePopup popup = GetComponent<SynapsePopup>();
		if (popup)
		{
			popup.TriggerClosePopup();
		}
	}
}
