using System;
using ELVONO.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host {
	/// <summary>
	/// The guild, chat and mailbox: what their popups' prefabs hold (list templates with the buttons of each row,
	/// input fields wired to their handlers), the chat SDK's row prefabs, chat switched on in the first scene and the
	/// HUD's chat panel.
	/// </summary>
	public static partial class GameHost {
		static partial void DeclareSocial() {
			EngineLoop.DeclareScene(FirstScene, () => {
				BuildFirstScene();
				EngineLoop.SetField(UnityEngine.Object.FindObjectOfType<ChatManager>(), "usingChat", true);
			});
			EngineLoop.DeclareScene("BaseControlScene", () => {
				BuildBaseControlScene();
				BuildChatPanel(Root("Chat HUD", typeof(Canvas)));
			});

			Popup<GuildSearchPopup>(popup => {
				GameObject invite = List(popup, "Invites", typeof(GuildElement));
				RowButton(invite, "View", popup, "OnViewGuild");
				RowButton(invite, "Accept", popup, "OnAcceptInvite");
				RowButton(invite, "Decline", popup, "OnDeclineInvite");
				RowButton(List(popup, "Guilds", typeof(GuildElement)), "View", popup, "OnViewGuild");
				InputField(popup.gameObject, "SearchField", popup, "OnSearchNameUpdated");
			});
			Popup<GuildCreationPopup>(popup => {
				InputField(popup.gameObject, "NameField", popup, "OnGuildNameSet");
				popup.CreateGroup = Child(popup.gameObject, "CreateGroup", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
				popup.CreateGroup.onClick.AddPersistentListener(popup, "CreateGuild", PersistentListenerMode.Void);
			});
			Popup<GuildPopup>(popup => {
				RowButton(List(popup, "Membership", typeof(GuildMemberElement)), "View", popup, "OnViewMember");
				List(popup, "ActivityFeed", typeof(GuildActivityElement));
			});
			Popup<GuildManagementPopup>(popup => {
				EngineLoop.SetField(popup, "SearchField", InputField(popup.gameObject, "SearchField", popup, "OnPlayerSearchNameUpdated"));
				EngineLoop.SetField(popup, "MessageField", InputField(popup.gameObject, "MessageField", popup, "OnGuildMessageUpdated"));
				GameObject invite = List(popup, "Invites", typeof(GuildMemberElement));
				RowButton(invite, "View", popup, "OnViewMember");
				RowButton(invite, "Revoke", popup, "OnRevokeInvite");
				GameObject result = List(popup, "SearchResults", typeof(GuildMemberElement));
				RowButton(result, "View", popup, "OnViewMember");
				RowButton(result, "Invite", popup, "OnSendInvite");
			});
			Popup<PlayerProfilePopup>(popup => {
				CardContainer squad = List(popup, "Squad", typeof(CardContainer)).GetComponent<CardContainer>();
				EngineLoop.SetField(squad, "ShowTask", false);
				EngineLoop.SetField(squad, "CardSlot", squad.transform);
				EngineLoop.SetField(squad, "CardPrefab", Resources.Load<CardUI>(CardPrefab));
			});
			Popup<MailboxPopup>(popup => {
				List(popup, "MailList", typeof(MailElement));
				MailContentDetail detail = Child(popup.gameObject, "ContentPanel", typeof(RectTransform), typeof(MailContentDetail)).GetComponent<MailContentDetail>();
				EngineLoop.SetField(popup, "ContentPanel", detail);
				GameObject content = Child(detail.gameObject, "Content", typeof(RectTransform));
				EngineLoop.SetField(detail, "Content", content);
				foreach (string label in new[] { "TitleLabel", "SenderLabel", "TimeLabel", "BodyLabel" }) {
					EngineLoop.SetField(detail, label, Child(content, label, typeof(RectTransform), typeof(SynTextMeshPro)).GetComponent<SynTextMeshPro>());
				}
				foreach (string button in new[] { "ClaimButton", "ClaimedMark", "ViewButton", "GoToButton" }) {
					EngineLoop.SetField(detail, button, Child(content, button, typeof(RectTransform)));
				}
			});
			DeclareChatCells();
		}

		/// <summary>The HUD's chat panel: a room's messages, the room switch and the button that opens the full chat.</summary>
		static void BuildChatPanel(GameObject hud) {
			GameObject panel = Child(hud, "Chat", typeof(RectTransform), typeof(ChatScrollView));
			ChatScrollView view = panel.GetComponent<ChatScrollView>();
			GameObject container = Child(panel, "container", typeof(RectTransform));
			EngineLoop.SetField(view, "container", container);
			ScrollRect scroll = Child(container, "contentScrollRect", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
			EngineLoop.SetField(view, "contentScrollRect", scroll);
			EngineLoop.SetField(view, "contentText", Child(scroll.gameObject, "contentText", typeof(RectTransform), typeof(SynTextMeshPro)).GetComponent<SynTextMeshPro>());
			Button chatType = Child(container, "chatType", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
			chatType.onClick.AddPersistentListener(view, "OnChatTypeButtonPress", PersistentListenerMode.Void);
			EngineLoop.SetField(view, "chatType", chatType);
			EngineLoop.SetField(view, "chatImage", Child(chatType.gameObject, "chatImage", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
			Child(container, "ChatButton", typeof(RectTransform), typeof(Button)).GetComponent<Button>()
				.onClick.AddPersistentListener(view, "OnMainButtonPress", PersistentListenerMode.Void);
		}

		/// <summary>The chat SDK's row prefabs, which its chat view loads by name.</summary>
		static void DeclareChatCells() {
			EngineLoop.DeclareAsset("UILeftChatCellView", () => {
				GameObject cell = ChatCell("UILeftChatCellView", typeof(UILeftChatCellView), true);
				GameObject toggleNode = Child(cell, "translateToggleNode", typeof(RectTransform));
				EngineLoop.SetField(cell.GetComponent<UILeftChatCellView>(), "translateToggleNode", toggleNode.transform);
				EngineLoop.SetField(cell.GetComponent<UILeftChatCellView>(), "translateToggle", Child(toggleNode, "translateToggle", typeof(RectTransform), typeof(Button)).GetComponent<Button>());
				GameObject buttonNode = Child(cell, "translateButtonNode", typeof(RectTransform));
				EngineLoop.SetField(cell.GetComponent<UILeftChatCellView>(), "translateButtonNode", buttonNode.transform);
				GameObject button = Child(buttonNode, "translateButton", typeof(RectTransform), typeof(Button));
				EngineLoop.SetField(cell.GetComponent<UILeftChatCellView>(), "translateButton", button.GetComponent<Button>());
				EngineLoop.SetField(cell.GetComponent<UILeftChatCellView>(), "translateButtonText", Child(button, "translateButtonText", typeof(RectTransform), typeof(Text)).GetComponent<Text>());
				return cell;
			});
			EngineLoop.DeclareAsset("UILeftStickerCellView", () => ChatCell("UILeftStickerCellView", typeof(UILeftStickerCellView), true));
			EngineLoop.DeclareAsset("UILeftRepeatStickerCellView", () => ChatCell("UILeftRepeatStickerCellView", typeof(UILeftRepeatStickerCellView), false));
			EngineLoop.DeclareAsset("UIRightStickerCellView", () => ChatCell("UIRightStickerCellView", typeof(UIRightStickerCellView), false));
			EngineLoop.DeclareAsset("UIRightRepeatStickerCellView", () => ChatCell("UIRightRepeatStickerCellView", typeof(UIRightRepeatStickerCellView), false));
		}

		/// <summary>A chat row; a row with an avatar holds it in a button (a tap opens the sender's profile).</summary>
		static GameObject ChatCell(string name, Type view, bool avatar) {
			GameObject cell = new GameObject(name, typeof(RectTransform));
			Component component = cell.AddComponent(view);
			if (avatar) {
				GameObject button = Child(cell, "AvatarButton", typeof(RectTransform), typeof(Button));
				EngineLoop.SetField(component, "avatar", Child(button, "avatar", typeof(RectTransform), typeof(UIAvatar)).GetComponent<UIAvatar>());
			}
			return cell;
		}

		/// <summary>A button of a list row whose tap passes the row to the popup's handler.</summary>
		static void RowButton(GameObject row, string name, Component popup, string handler) {
			Button button = Child(row, name, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
			button.onClick.AddPersistentListener(popup, handler, PersistentListenerMode.Object, row.GetComponent<IDataElement>() as Component);
		}

		/// <summary>An input field whose typed text goes to the popup's handler.</summary>
		static TMP_InputField InputField(GameObject parent, string name, Component popup, string handler) {
			TMP_InputField field = Child(parent, name, typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
			field.onValueChanged.AddPersistentListener(popup, handler);
			return field;
		}
	}
}
