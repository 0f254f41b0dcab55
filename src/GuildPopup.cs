/*
 * Shows one guild's details in a popup: member and activity lists, text labels, two membership
 * fill bars, and which of the edit, leave and join buttons appear. Populate fills all of these
 * from a ServiceGuildData and keeps it in guildData. The "UPDATED_DATA_GUILD" message, subscribed
 * in Start and removed in OnDestroy, calls Populate again with fresh data. The join and leave
 * handlers read the stored guildData, so Populate must have run before they are used.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex.AbstractManagers;
using TMPro;
using SynUtils;


public class GuildPopup : MonoBehaviour{
    [SerializeField] private DataList Membership = default;
    [SerializeField] private DataList ActivityFeed = default;
    [SerializeField] private SynTextMeshPro NameLabel = default;
    [SerializeField] private SynTextMeshPro DescriptionLabel = default;
    [SerializeField] private SynTextMeshPro MinimumLevelLabel = default;
    [SerializeField] private SynTextMeshPro GuildStrengthLabel = default;
    [SerializeField] private SynTextMeshPro MembershipLabel = default;
    [SerializeField] private Image InactiveMembersBar = default;
    [SerializeField] private Image ActiveMembersBar = default;
    [SerializeField] private GameObject EditButton = default;
    [SerializeField] private GameObject LeaveButton = default;
    [SerializeField] private GameObject JoinButton = default;

    public static string ResourcePath => "Guild Popup";

    private ServiceGuildData guildData;

    private void Start() {
        Messenger<ServiceGuildData>.AddListener("UPDATED_DATA_GUILD", UpdatedDataForGuild);
    }

    private void OnDestroy() {
        Messenger<ServiceGuildData>.RemoveListener("UPDATED_DATA_GUILD", UpdatedDataForGuild);
    }

    public void UpdatedDataForGuild(ServiceGuildData data) {
        if (data != null) {
            // When no guild is shown yet, any data is accepted; after that, only data with the
            // same GuildID refreshes the view, so updates about other guilds leave it unchanged.
            if (guildData == null || guildData.GuildID == data.GuildID) {
                Populate(data);
            }
        }
    }

    public void Populate(ServiceGuildData guildData) {
        this.guildData = guildData;
        Membership.Populate(guildData.Members);
        ActivityFeed.Populate(guildData.FeedMessages);

        NameLabel.text = guildData.Name;
        DescriptionLabel.text = guildData.Message;
        MinimumLevelLabel.text = guildData.MinRating.ToString();
        GuildStrengthLabel.text = guildData.TotalRating.ToString();
        MembershipLabel.text = Localization.FormatLookup(LocalizationKeys.FMT_val_OF_cap, guildData.NumMembers, Managers.Guild.MaxMembers);
        // Both bars are fractions of MaxMembers: with 12 members, 5 of them active, and a maximum
        // of 30, this bar fills to 0.4 and the active bar to about 0.17.
        InactiveMembersBar.fillAmount = (float)guildData.NumMembers / Managers.Guild.MaxMembers;
        ActiveMembersBar.fillAmount = (float)guildData.ActiveMembers / Managers.Guild.MaxMembers;

        var player = Managers.Guild.PlayersGuildRankData;
        var ownGuild = Managers.Guild.GuildData;
        bool isOwnGuild = ownGuild != null && ownGuild.GuildID == guildData.GuildID;

        // PowerID is compared as an int rank, so on the player's own guild edit appears only at
        // rank value 5 or above and leave at any non-negative rank.
        EditButton.SetActive(isOwnGuild && player != null && (int)player.PowerID >= 5);
        LeaveButton.SetActive(isOwnGuild && player != null && (int)player.PowerID >= 0);
        // Unlike edit and leave, join does not depend on whether this is the player's own guild.
        JoinButton.SetActive(player == null || player.PowerID == GuildManager.GuildOffice.NonMember);
    }

    public void OnJoin() {
        // Once the join completes, the popup is refilled from the manager's record of the player's
        // guild rather than the data shown before.
        Managers.Guild.JoinGuild(guildData.GuildID, ()=> Populate(Managers.Guild.GuildData));
    }

    public void OnLeave() {
        ConfirmPopup confirmPopup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
        // If the confirmation popup cannot be loaded, the leave request is dropped.
        if (confirmPopup == null) {
            return;
        }

        confirmPopup.PopulateConfirmation(Localization.FormatLookup(LocalizationKeys.FMT_CONFIRM_LEAVE_GUILD, guildData.Name), () => {
            // Every open popup, this one included, is closed before leaving, and the guild search
            // popup is opened afterwards.
            Popup.CloseAllPopups();

            Managers.Guild.LeaveGuild();

            ResourcePopup.StaticLoadAndOpenPopup<GuildSearchPopup>();
        }, false, null);
    }

    public void OnEdit() {
        ResourcePopup.StaticLoadAndOpenPopup<GuildManagementPopup>();
    }

    public void OnViewMember(GuildMemberElement element) {
        var popup = ResourcePopup.StaticLoadAndOpenPopup<PlayerProfilePopup>();
        if (popup == null) {
            return;
        }

        popup.Populate(element.GuildMemberData);
    }
}
