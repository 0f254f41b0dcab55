/*
 * Exercises guild, chat and mailbox flows end to end. Each test boots to the hideout, drives the
 * UI with Do commands and Run or RunUntil waits, then checks both what was sent to Server and what
 * the screens show. Server replies are edited with Reply and SetReply, before booting or during a
 * test, to shape a scenario. Private helpers bundle repeated navigation such as opening the guild
 * screen or joining Iron Fists. A wait must follow most actions because popups and requests settle
 * over frames.
 */
using System.Linq;
using ELVONO;
using ELVONO.Actions;
using ELVONO.ELVONOEnum;
using ELVONO.UI.Components;
using ELVONO.UI.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	public class SocialTests : GameSession {
		/// <summary>
		/// xUnit builds a new instance for each test, so calling the static ELVONOStandIn.Reset
		/// here keeps rooms and messages posted by one test out of the next.
		/// </summary>
		public SocialTests() {
			ELVONOStandIn.Reset();
		}

		/// <summary>
		/// Reads one field of a sent request's arguments as text, so a numeric id such as 701
		/// compares equal to the string "701".
		/// </summary>
		static string Arg(JObject args, string name) {
			return args[name].ToString();
		}

		/// <summary>
		/// Waits for the getRecruitingGuilds request, after which the search popup has guild rows
		/// to tap.
		/// </summary>
		void OpenGuild() {
			Do("HideoutController.GoToGuildScreen");
			RunUntilCalled("getRecruitingGuilds");
		}

		/// <summary>
		/// Joins guild 701 through the search list; the trailing half second lets the popup redraw
		/// with the member's buttons before callers check them.
		/// </summary>
		void JoinIronFists() {
			OpenGuild();
			Do("tap GuildElement:Iron Fists/View");
			RunUntil(() => Object.FindObjectOfType<GuildPopup>() != null);
			Do("GuildPopup.OnJoin");
			RunUntil(() => Managers.Guild.IsInGuild);
			Run(0.5f);
		}

		/// <summary>
		/// Leaves the new guild's GuildPopup open, with the player as its leader, for the leader
		/// tests that follow.
		/// </summary>
		void CreateGuild(string name) {
			OpenGuild();
			Do("GuildSearchPopup.OnCreateGuild");
			Run(0.5f);
			Do("type @NameField " + name);
			Do("tap CreateGroup");
			Open<GuildPopup>();
		}

		[Fact]
		public void APlayerFindsAGuildViewsItAndJoinsAsAMemberWhoCannotEditIt() {
			BootToHideout();
			OpenGuild();
			string search = Do("show");
			Assert.Contains("Night Owls", search);
			Assert.Contains("Sky Raiders", search);

			// Viewing the guild sends getGuildData with its id before the Join button is checked.
			Do("tap GuildElement:Iron Fists/View");
			GuildPopup popup = Open<GuildPopup>();
			Assert.Equal("701", Arg(Sent("getGuildData"), "guild_id"));
			Assert.True(Shown(popup, "JoinButton"));
			Assert.Contains("Fight hard, rest well.", Do("show"));

			Do("GuildPopup.OnJoin");
			RunUntil(() => Managers.Guild.IsInGuild);
			Run(0.5f);

			// Joining sends the same guild id; afterwards the popup lists the player and swaps
			// Join for Leave, with no Edit for a plain member.
			Assert.Equal("701", Arg(Sent("joinGuild"), "guild_id"));
			Assert.Contains("Player", Do("show"));
			Assert.False(Shown(popup, "JoinButton"));
			Assert.True(Shown(popup, "LeaveButton"));
			Assert.False(Shown(popup, "EditButton"));

			// Another guild, viewed from the search behind, offers no Leave that would leave this one.
			JObject other = Server.Reply("getGuildData");
			// The stored reply is reused with a new id and name, so the next getGuildData
			// describes guild 704, which the player has not joined.
			other["guild_data"]["guild_id"] = "704";
			other["guild_data"]["name"] = "Sky Raiders";
			Server.SetReply("getGuildData", other);
			PressBackKey();
			Do("tap GuildElement:Sky Raiders/View");
			// The first popup can still be live behind the new one, so the wait is for a second
			// GuildPopup rather than for any.
			RunUntil(() => Live<GuildPopup>() != null && Live<GuildPopup>() != popup);
			Run(0.5f);
			Assert.False(Shown(Live<GuildPopup>(), "LeaveButton"));
			Assert.False(Shown(Live<GuildPopup>(), "EditButton"));
		}

		[Fact]
		public void AnInviteIsBadgedUntilSeenAndDecliningItSendsTheGuildsIdWhileAcceptingJoins() {
			BootToHideout();
			HideoutController hud = Object.FindObjectOfType<HideoutController>();
			Run(0.5f);
			// The init data carries guild_invites, so the hideout badge shows until the guild
			// screen is opened.
			Assert.True(Shown(hud, "GuildNotification"));
			OpenGuild();
			Assert.False(Shown(hud, "GuildNotification"));
			Do("tap GuildElement:Night Owls/Decline");
			RunUntilCalled("declineGuildInvite");
			Assert.Equal("702", Arg(Sent("declineGuildInvite"), "guild_id"));
			// Declining must go out as declineGuildInvite and never as revokeGuildInvite.
			Assert.Equal(0, CallCount("revokeGuildInvite"));
			Assert.DoesNotContain("Night Owls", Do("show"));

			// The next recruiting list holds only the init invites, so Night Owls comes back as an
			// invite row with an Accept to tap.
			Server.SetReply("getRecruitingGuilds", new JObject { ["guild_invites"] = Server.Reply("init")["guild_invites"] });
			Do("SynapsePopup.RequestClose");
			Run(0.5f);
			OpenGuild();
			Do("tap GuildElement:Night Owls/Accept");
			RunUntil(() => Managers.Guild.IsInGuild);
			Run(0.5f);

			Assert.Equal("702", Arg(Sent("acceptGuildInvite"), "guild_id"));
			// Accepting joins guild 702, closes the search popup and shows the joined guild's
			// description.
			Assert.Null(Object.FindObjectOfType<GuildSearchPopup>());
			Assert.Contains("We play at night.", Do("show"));
		}

		[Fact]
		public void ABlankGuildNameIsRefusedAndANamedGuildIsCreatedWithThePlayerAsLeader() {
			BootToHideout();
			OpenGuild();
			Do("GuildSearchPopup.OnCreateGuild");
			Run(0.5f);
			// Four spaces count as a blank name, so the create button stays disabled.
			Do("type @NameField    ");
			Assert.False(Object.FindObjectOfType<GuildCreationPopup>().CreateGroup.interactable);
			// Calling the handler directly checks that CreateGuild itself refuses the blank name,
			// not only the disabled button.
			Do("GuildCreationPopup.CreateGuild");
			Run(0.5f);
			Assert.Equal(0, CallCount("createGuild"));

			Do("type @NameField Dawn Patrol");
			Do("tap CreateGroup");
			GuildPopup popup = Open<GuildPopup>();

			Assert.Equal("Dawn Patrol", Arg(Sent("createGuild"), "guild_name"));
			Assert.Null(Object.FindObjectOfType<GuildSearchPopup>());
			Assert.True(Shown(popup, "EditButton"));
			// The creator's rank data is Leader, and the popup offers Edit.
			Assert.Equal(GuildManager.GuildOffice.Leader, Managers.Guild.PlayersGuildRankData.PowerID);
		}

		[Fact]
		public void LeavingAGuildAsksFirstThenOpensTheGuildSearch() {
			BootToHideout();
			JoinIronFists();
			Do("GuildPopup.OnLeave");
			Run(0.5f);
			// Leave first opens a confirmation naming the guild; leaveGuild is sent only after
			// Confirm.
			Assert.Contains("Iron Fists", Do("show"));
			Do("ConfirmPopup.Confirm");
			RunUntilCalled("leaveGuild");

			Assert.False(Managers.Guild.IsInGuild);
			Assert.Null(Object.FindObjectOfType<GuildPopup>());
			Assert.NotNull(Object.FindObjectOfType<GuildSearchPopup>());
		}

		[Fact]
		public void ALeaderSavesTheGuildsSettingsWithItsOwnStrengthThreshold() {
			BootToHideout();
			CreateGuild("Dawn Patrol");
			Do("GuildPopup.OnEdit");
			Run(0.5f);
			Do("type @MessageField All welcome");
			Do("SynSlider:MinimumLevel.set_value 20");
			Do("SynSlider:MinimumStrength.set_value 1500");
			// One step of the recruitment-status selector makes recruitment_status "1" in the
			// saved settings.
			Do("GuildManagementPopup.OnRecuitmentStatusNext");
			Do("GuildManagementPopup.OnSaveSettings");
			RunUntil(() => CallCount("setAllGuildSettings") == 1);

			JObject args = Sent("setAllGuildSettings");
			Assert.Equal("All welcome", Arg(args, "text"));
			Assert.Equal("1", Arg(args, "recruitment_status"));
			Assert.Equal("20", Arg(args, "min_rating"));
			Assert.Equal("1500", Arg(args, "min_strength"));
		}

		[Fact]
		public void ALeaderFindsPlayersInvitesOneAndRevokesTheInvite() {
			BootToHideout();
			CreateGuild("Dawn Patrol");
			Do("GuildPopup.OnEdit");
			Run(0.5f);
			// A whitespace-only search is dropped without any getUsersLFG call.
			Do("type @SearchField   ");
			Do("GuildManagementPopup.OnSearch");
			Run(0.5f);
			Assert.Equal(0, CallCount("getUsersLFG"));

			Do("type @SearchField Max");
			Do("GuildManagementPopup.OnSearch");
			RunUntilCalled("getUsersLFG");
			Assert.Equal("Max", Arg(Sent("getUsersLFG"), "name"));
			// The result list can hold players other than the searched name, here Zoe.
			Assert.Contains("Zoe", Do("show"));

			Do("tap GuildMemberElement:Max/Invite");
			RunUntilCalled("sendGuildInvite");
			// Max's row invites user 731.
			Assert.Equal("731", Arg(Sent("sendGuildInvite"), "target_user_id"));
			GuildManagementPopup popup = Object.FindObjectOfType<GuildManagementPopup>();
			// The Invites list is kept so its count can be read after both the invite and the
			// revoke.
			DataList invites = popup.GetComponentsInChildren<DataList>().First(l => l.name == "Invites");
			Assert.Equal(1, invites.Count);

			Do("tap GuildMemberElement:Max/Revoke");
			RunUntilCalled("revokeGuildInvite");
			Assert.Equal("731", Arg(Sent("revokeGuildInvite"), "target_user_id"));
			Assert.Equal(0, invites.Count);
		}

		[Fact]
		public void AnOfficerViewsAMembersProfileAndSquadAndPromotesThem() {
			// Both replies are edited before boot: joining gives user 1001 member_role 8, and the
			// promote reply also sets user 713 to role 3, which the profile then reads as Veteran.
			JObject join = Server.Reply("joinGuild");
			join["guild"]["members"].First(m => (string)m["user_id"] == "1001")["member_role"] = 8;
			Server.SetReply("joinGuild", join);
			JObject promoted = Server.Reply("joinGuild");
			promoted["guild"]["members"].First(m => (string)m["user_id"] == "1001")["member_role"] = 8;
			promoted["guild"]["members"].First(m => (string)m["user_id"] == "713")["member_role"] = 3;
			Server.SetReply("promoteMember", promoted);
			BootToHideout();
			JoinIronFists();

			Do("tap GuildMemberElement:Rita/View");
			PlayerProfilePopup profile = Open<PlayerProfilePopup>();
			// Rita's profile offers this player neither promote nor kick.
			Assert.False(Shown(profile, "PromoteButton"));
			Assert.False(Shown(profile, "KickButton"));
			Do("PlayerProfilePopup.Close");
			Run(0.5f);

			Do("tap GuildMemberElement:Kim/View");
			// Rita's view made the first getGuildMemberDeck call, so the wait is for the second,
			// made for Kim.
			RunUntilCalled("getGuildMemberDeck", 2);
			profile = Object.FindObjectOfType<PlayerProfilePopup>();
			Assert.Equal("713", Arg(Sent("getGuildMemberDeck"), "target_user_id"));
			// Kim's squad from the deck reply fills two rows.
			Assert.Equal(2, profile.GetComponentsInChildren<DataList>().First(l => l.name == "Squad").Count);
			Assert.True(Shown(profile, "PromoteButton"));
			Assert.False(Shown(profile, "DemoteButton"));
			Assert.True(Shown(profile, "KickButton"));
			Assert.False(Shown(profile, "MakeLeaderButton"));

			Do("PlayerProfilePopup.OnPromote");
			RunUntilCalled("promoteMember");
			Assert.Equal("713", Arg(Sent("promoteMember"), "target_user_id"));
			Assert.Equal(GuildManager.GuildOffice.Veteran, profile.Member.Office);
			// After the promote the same profile offers Demote.
			Assert.True(Shown(profile, "DemoteButton"));
		}

		[Fact]
		public void ALeaderWhoHandsOverTheLeadershipLosesTheLeadersActions() {
			BootToHideout();
			CreateGuild("Dawn Patrol");

			Do("tap GuildMemberElement:Ned/View");
			PlayerProfilePopup profile = Open<PlayerProfilePopup>();
			Assert.True(Shown(profile, "MakeLeaderButton"));
			Do("PlayerProfilePopup.OnMakeLeader");
			Run(0.5f);
			// Make-leader asks for confirmation naming Ned before assignGuildLeader is sent.
			Assert.Contains("Make Ned the guild's leader?", Do("show"));
			Do("ConfirmPopup.Confirm");
			RunUntilCalled("assignGuildLeader");

			Assert.Equal("742", Arg(Sent("assignGuildLeader"), "target_user_id"));
			// Handing over drops the player's own rank to Officer, and the open profile loses the
			// leader-only buttons.
			Assert.Equal(GuildManager.GuildOffice.Officer, Managers.Guild.PlayersGuildRankData.PowerID);
			Assert.False(Shown(profile, "MakeLeaderButton"));
			Assert.False(Shown(profile, "PromoteButton"));
		}

		[Fact]
		public void ALeaderDemotesAnOfficer() {
			BootToHideout();
			CreateGuild("Dawn Patrol");
			Do("tap GuildMemberElement:Ned/View");
			PlayerProfilePopup profile = Open<PlayerProfilePopup>();
			Assert.True(Shown(profile, "DemoteButton"));

			Do("PlayerProfilePopup.OnDemote");
			RunUntilCalled("demoteMember");

			Assert.Equal("742", Arg(Sent("demoteMember"), "target_user_id"));
			// Demoting Ned sends user 742, lowers him to Veteran and shows a demoted message.
			Assert.Equal(GuildManager.GuildOffice.Veteran, profile.Member.Office);
			Assert.Contains("demoted", Do("show"));
		}

		[Fact]
		public void ALeaderKicksAMemberOutOfTheGuild() {
			BootToHideout();
			CreateGuild("Dawn Patrol");
			// The new guild's Membership list starts at three; kicking Jo sends user 741, closes
			// the profile and leaves two.
			DataList members = Live<GuildPopup>().GetComponentsInChildren<DataList>().First(l => l.name == "Membership");
			Assert.Equal(3, members.Count);
			Do("tap GuildMemberElement:Jo/View");
			Open<PlayerProfilePopup>();

			Do("PlayerProfilePopup.OnKick");
			RunUntilCalled("kickGuildMember");

			Assert.Equal("741", Arg(Sent("kickGuildMember"), "target_user_id"));
			Assert.Null(Live<PlayerProfilePopup>());
			Assert.Equal(2, members.Count);
		}

		/// <summary>
		/// Tests wait here for the global room before posting or reading chat.
		/// </summary>
		void ChatReady() {
			RunUntil(() => Managers.Chat.GlobalRoom != null);
		}

		/// <summary>
		/// Looked up on each call, so an assertion reads the HUD label as it is now.
		/// </summary>
		SynTextMeshPro HudChatText() {
			return Object.FindObjectOfType<ChatScrollView>().GetComponentsInChildren<SynTextMeshPro>().First(l => l.name == "contentText");
		}

		[Fact]
		public void TheHudChatShowsTheGlobalRoomAndItsNewMessages() {
			BootToHideout();
			ChatReady();
			Run(0.5f);
			// An empty global room shows the placeholder text.
			Assert.Contains("No Messages Found.", HudChatText().text);

			// A message from another user reaches the HUD after a short run.
			ELVONOStandIn.PostChatMessage(ELVONOStandIn.GlobalRoomId, "u2", "Ana", "hello base");
			Run(0.5f);

			Assert.Contains("Ana: hello base", HudChatText().text);
		}

		[Fact]
		public void AMessageSentFromTheFullChatReachesTheRoomAndTheHud() {
			BootToHideout();
			ChatReady();
			Do("ChatScrollView.OnMainButtonPress");
			Run(0.5f);
			Assert.NotNull(Object.FindObjectOfType<ChatPopup>());
			// The full chat opens on the same global room the chat manager holds.
			Assert.Same(Managers.Chat.GlobalRoom, FIZZUISDK.Instance.GameChatView.Room);

			Do("type @ChatInput good morning");
			Do("UIGameChatView.Send");
			Run(0.5f);

			// The sent message is the last action in the room and carries the player's nick.
			IFIZZChatMessageAction sent = (IFIZZChatMessageAction)ELVONOStandIn.GetRoom(ELVONOStandIn.GlobalRoomId).ActionList.Last();
			Assert.Equal("good morning", sent.Message);
			Assert.Equal("Player", sent.Nick);
			// The message shows as a left chat cell whose model is the sent action.
			Assert.Contains(FIZZUISDK.Instance.GameChatView.Cells, c => c is UILeftChatCellView && c.Model == sent);
			Assert.Contains("Player: good morning", HudChatText().text);

			// One sticker from the player and one from Ana must produce both a right and a left
			// sticker cell.
			Do("UIGameChatView.SendSticker wave");
			ELVONOStandIn.PostSticker(ELVONOStandIn.GlobalRoomId, "u2", "Ana", "smile");
			Run(0.5f);
			Assert.Contains(FIZZUISDK.Instance.GameChatView.Cells, c => c is UIRightStickerCellView);
			Assert.Contains(FIZZUISDK.Instance.GameChatView.Cells, c => c is UILeftStickerCellView);

			Do("ChatPopup.Close");
			Run(0.5f);
			Assert.Null(Object.FindObjectOfType<ChatPopup>());
			// Closing the popup deactivates the chat view's GameObject rather than leaving it
			// shown.
			Assert.False(FIZZUISDK.Instance.GameChatView.gameObject.activeSelf);
		}

		[Fact]
		public void AnotherPlayersMessageCanBeTranslatedAndTheirProfileOpened() {
			BootToHideout();
			ChatReady();
			ELVONOStandIn.PostChatMessage(ELVONOStandIn.GlobalRoomId, "u2", "Ana", "bonjour");
			Do("ChatScrollView.OnMainButtonPress");
			Run(0.5f);

			// Ana's message is the only cell, so Single fails if anything else is listed.
			UILeftChatCellView row = (UILeftChatCellView)FIZZUISDK.Instance.GameChatView.Cells.Single();
			Assert.True(Shown(row, "translateButton"));
			Do("tap translateButton");
			Run(0.1f);
			// A tenth of a second is enough for the translation to finish; the row then swaps its
			// translate button for the toggle.
			Assert.Equal(ELVONOChatMessageTranslationState.ChatMessageTranslationStateTranslated, ((IFIZZChatMessageAction)row.Model).TranslationState);
			Assert.True(Shown(row, "translateToggle"));
			Assert.False(Shown(row, "translateButtonNode"));

			Do("tap AvatarButton");
			// The avatar opens the chat profile view for the message's author.
			Assert.True(FIZZUISDK.Instance.ProfileView.gameObject.activeSelf);
			Assert.Equal("Ana", FIZZUISDK.Instance.ProfileView.Profile.Nick);
		}

		[Fact]
		public void AGuildMemberChatsInTheGuildRoomAndLeavesItWithTheGuild() {
			BootToHideout();
			ChatReady();
			JoinIronFists();
			RunUntil(() => Managers.Chat.GuildRoom != null);
			// The guild room's id is SynRoom followed by guild id 701.
			Assert.Equal("SynRoom701", Managers.Chat.GuildRoom.RoomId);
			Do("SynapsePopup.RequestClose");
			Run(0.5f);

			ELVONOStandIn.PostChatMessage("SynRoom701", "711", "Rita", "welcome aboard");
			// Switching the HUD to the guild channel shows Rita's message without another run.
			Do("ChatScrollView.OnChatTypeButtonPress");
			Assert.Contains("Rita: welcome aboard", HudChatText().text);

			Do("ChatScrollView.OnMainButtonPress");
			Run(0.5f);
			Assert.Same(Managers.Chat.GuildRoom, FIZZUISDK.Instance.GameChatView.Room);

			// Passing room 0 to the chat manager must leave the open chat view on the guild room.
			Managers.Chat.SetRoomData(ELVONOStandIn.GetRoom("0") ?? new ELVONO.Models.ELVONORoom("0", ELVONORoomType.RoomTypeTransientRoom));
			Assert.Equal("SynRoom701", FIZZUISDK.Instance.GameChatView.Room.RoomId);
			Do("ChatPopup.Close");
			Run(0.5f);

			Do("HideoutController.GoToGuildScreen");
			Run(0.5f);
			Do("GuildPopup.OnLeave");
			Run(0.5f);
			Do("ConfirmPopup.Confirm");
			RunUntil(() => Managers.Chat.GuildRoom == null);
			// After leaving, the guild room holds no message from user 1001 and still holds Rita's
			// one message.
			Assert.DoesNotContain(ELVONOStandIn.GetRoom("SynRoom701").ActionList.OfType<IFIZZChatMessageAction>(), a => a.UserId == "1001");
			Assert.Contains("welcome aboard", ELVONOStandIn.GetRoom("SynRoom701").ActionList.OfType<IFIZZChatMessageAction>().Single().Message);
		}

		MailContentDetail Detail() {
			return Object.FindObjectOfType<MailContentDetail>();
		}

		[Fact]
		public void TheMailboxShowsTheNewestMailMarksItReadAndFollowsALink() {
			BootToHideout();
			Run(1f);
			// Unread mail badges the settings button; two mails start unread.
			Assert.True(Shown(Object.FindObjectOfType<HideoutController>(), "SettingsNotification"));
			Assert.Equal(2, Managers.Mailbox.UnreadMailCount());
			OpenMailbox();

			// Opening the mailbox selects mail 703 and marks it read with type 3, which drops the
			// unread count to one.
			Assert.Equal(703, Detail().Mail.mailID);
			JObject read = Sent("markMessageAsRead");
			Assert.Equal("703", Arg(read, "mail_id"));
			Assert.Equal("3", Arg(read, "mail_type"));
			Assert.Equal(1, Managers.Mailbox.UnreadMailCount());
			Assert.Contains("Gold for your first days.", Do("show"));

			Do("MailElement:Guilds.OnTap");
			Run(0.5f);
			Assert.Equal(702, Detail().Mail.mailID);
			// Reading mail 702 leaves no unread mail, so the settings badge clears; this mail
			// offers a link, not a claim.
			Assert.Equal(0, Managers.Mailbox.UnreadMailCount());
			Assert.False(Shown(Object.FindObjectOfType<HideoutController>(), "SettingsNotification"));
			Assert.True(Shown(Detail(), "GoToButton"));
			Assert.False(Shown(Detail(), "ClaimButton"));

			// The link closes the mailbox and opens the guild search.
			Do("MailboxPopup.OnGoToButtonPressed");
			Run(0.5f);
			Assert.Null(Object.FindObjectOfType<MailboxPopup>());
			Assert.NotNull(Object.FindObjectOfType<GuildSearchPopup>());
		}

		[Fact]
		public void AMailsRewardIsClaimedOnceAndShown() {
			BootToHideout();
			OpenMailbox();
			Assert.True(Shown(Detail(), "ClaimButton"));

			Do("MailboxPopup.OnClaimButtonPressed");
			RunUntil(() => Object.FindObjectOfType<RewardsPopup>() != null);
			// Claiming sends mail 703, sets its status to Claimed and swaps the claim button for
			// the claimed mark.
			Assert.Equal("703", Arg(Sent("claimMessageRewards"), "mail_id"));
			Assert.Equal(MailboxManager.ReadStatusMode.Claimed, Managers.Mailbox.GetMail(703, 3).status);
			Assert.True(Shown(Detail(), "ClaimedMark"));
			Assert.False(Shown(Detail(), "ClaimButton"));

			// A second press on the claimed mail must send no second claimMessageRewards.
			Do("MailboxPopup.OnClaimButtonPressed");
			Run(0.5f);
			Assert.Equal(1, CallCount("claimMessageRewards"));
		}

		[Fact]
		public void DeletingAMailSelectsTheNewestLeft() {
			// A type-4 mail 704 is put at the head of the list; the mailbox still opens on 703,
			// and deleting it removes 703 and moves the selection to 702.
			JObject mail = Server.Reply("getMailMessages");
			((JArray)mail["user_mail"]).Insert(0, new JObject { ["mail_id"] = 704, ["mail_type"] = 4, ["status"] = 1, ["title"] = "Ship battle", ["time"] = 1600000000, ["battle_id"] = "b-42" });
			Server.SetReply("getMailMessages", mail);
			BootToHideout();
			OpenMailbox();

			Do("MailboxPopup.OnDeleteButtonPressed");
			RunUntilCalled("deleteMessage");
			Assert.Equal("703", Arg(Sent("deleteMessage"), "mail_id"));
			Assert.Null(Managers.Mailbox.GetMail(703, 3));
			Assert.Equal(702, Detail().Mail.mailID);
		}
	}
}
