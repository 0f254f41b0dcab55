/*
 * Builds the guild, chat, profile and mailbox UI in code. DeclareSocial registers one setup
 * callback per popup type through Popup<T>, and each callback adds the named parts, list row
 * templates and button or field handlers that the popup's fields expect. Handlers are bound by
 * method-name strings, so renaming a popup method is not caught at compile time. DeclareChatCells
 * registers the chat row prefabs under their type names, each built on demand by ChatCell.
 * BuildChatPanel adds the chat panel to whatever HUD object it is given.
 */
using System;
using ELVONO.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host {
	/// <summary>
	/// The guild, chat and mailbox: what their popups' prefabs hold (list templates with the buttons of each row,
	/// input fields and sliders wired to their handlers), the chat SDK's row prefabs and the HUD's chat panel.
	/// </summary>
	public static partial class GameHost {
		static partial void DeclareSocial() {
			Popup<GuildSearchPopup>(popup => {
				// The invite row template is kept in a local because three of its row buttons
				// (View, Accept, Decline) are wired to separate popup handlers.
				GameObject invite = List(popup, "Invites", typeof(GuildElement));
				TapCalls(invite, popup, "OnViewGuild", typeof(GuildElement), "View");
				TapCalls(invite, popup, "OnAcceptInvite", typeof(GuildElement), "Accept");
				TapCalls(invite, popup, "OnDeclineInvite", typeof(GuildElement), "Decline");
				// Rows in the Guilds list use the same GuildElement type but get only the View
				// button.
				TapCalls(List(popup, "Guilds", typeof(GuildElement)), popup, "OnViewGuild", typeof(GuildElement), "View");
				InputField(popup.gameObject, "SearchField", popup, "OnSearchNameUpdated");
			});
			Popup<GuildCreationPopup>(popup => {
				InputField(popup.gameObject, "NameField", popup, "OnGuildNameSet");
				// Void mode means the click passes no argument to CreateGuild. The name reaches
				// the popup only through the NameField handler above.
				Part<Button>(popup, "CreateGroup").onClick.AddPersistentListener(popup, "CreateGuild", PersistentListenerMode.Void);
			});
			Popup<GuildPopup>(popup => {
				TapCalls(List(popup, "Membership", typeof(GuildMemberElement)), popup, "OnViewMember", typeof(GuildMemberElement), "View");
				// No buttons are wired on the activity feed's rows here.
				List(popup, "ActivityFeed", typeof(GuildActivityElement));
			});
			Popup<GuildManagementPopup>(popup => {
				// InputField returns the component it creates, so these fields are also stored on
				// the popup's members of the same names.
				EngineLoop.SetField(popup, "SearchField", InputField(popup.gameObject, "SearchField", popup, "OnPlayerSearchNameUpdated"));
				EngineLoop.SetField(popup, "MessageField", InputField(popup.gameObject, "MessageField", popup, "OnGuildMessageUpdated"));
				Part<SynSlider>(popup, "MinimumLevel").onValueChanged.AddPersistentListener(popup, "OnMinimumLevelSliderChanged");
				Part<SynSlider>(popup, "MinimumStrength").onValueChanged.AddPersistentListener(popup, "OnMinimumStrengthSliderChanged");
				GameObject invite = List(popup, "Invites", typeof(GuildMemberElement));
				TapCalls(invite, popup, "OnViewMember", typeof(GuildMemberElement), "View");
				TapCalls(invite, popup, "OnRevokeInvite", typeof(GuildMemberElement), "Revoke");
				// Like Invites, this list uses GuildMemberElement rows, but its second button is
				// Invite instead of Revoke.
				GameObject result = List(popup, "SearchResults", typeof(GuildMemberElement));
				TapCalls(result, popup, "OnViewMember", typeof(GuildMemberElement), "View");
				TapCalls(result, popup, "OnSendInvite", typeof(GuildMemberElement), "Invite");
			});
			Popup<PlayerProfilePopup>(popup => {
				// The Squad row template is itself a CardContainer. Its cards go directly under
				// its own transform (CardSlot), use the shared CardPrefab from Resources, and have
				// ShowTask off.
				CardContainer squad = List(popup, "Squad", typeof(CardContainer)).GetComponent<CardContainer>();
				EngineLoop.SetField(squad, "ShowTask", false);
				EngineLoop.SetField(squad, "CardSlot", squad.transform);
				EngineLoop.SetField(squad, "CardPrefab", Resources.Load<CardUI>(CardPrefab));
			});
			Popup<MailboxPopup>(popup => {
				List(popup, "MailList", typeof(MailElement));
				MailContentDetail detail = Part<MailContentDetail>(popup, "ContentPanel");
				// The labels and buttons are parented to this Content child rather than to the
				// panel, and the child is stored in the detail's Content field.
				GameObject content = Child(detail.gameObject, "Content", typeof(RectTransform));
				EngineLoop.SetField(detail, "Content", content);
				foreach (string label in new[] { "TitleLabel", "SenderLabel", "TimeLabel", "BodyLabel" }) {
					Part<SynTextMeshPro>(detail, label, content.transform);
				}
				// Each name, including ClaimedMark, becomes an empty RectTransform child stored as
				// a GameObject in the detail field of the same name.
				foreach (string button in new[] { "ClaimButton", "ClaimedMark", "ViewButton", "GoToButton" }) {
					EngineLoop.SetField(detail, button, Child(content, button, typeof(RectTransform)));
				}
			});
			DeclareChatCells();
		}

		/// <summary>The HUD's chat panel: a room's messages, the room switch and the button that opens the full chat.</summary>
		static void BuildChatPanel(GameObject hud) {
			// Resulting nesting: Chat > container > contentScrollRect > contentText, with chatType
			// > chatImage also under container.
			GameObject panel = Child(hud, "Chat", typeof(RectTransform), typeof(ChatScrollView));
			ChatScrollView view = panel.GetComponent<ChatScrollView>();
			GameObject container = Child(panel, "container", typeof(RectTransform));
			EngineLoop.SetField(view, "container", container);
			Part<SynTextMeshPro>(view, "contentText", Part<ScrollRect>(view, "contentScrollRect", container.transform).transform);
			Button chatType = Part<Button>(view, "chatType", container.transform);
			chatType.onClick.AddPersistentListener(view, "OnChatTypeButtonPress", PersistentListenerMode.Void);
			Part<Image>(view, "chatImage", chatType.transform);
			// The container is passed with no element type, so its ChatButton calls
			// OnMainButtonPress on the view.
			TapCalls(container, view, "OnMainButtonPress", null, "ChatButton");
		}

		/// <summary>The chat SDK's row prefabs, which its chat view loads by name.</summary>
		static void DeclareChatCells() {
			// Only this left text cell gets translate parts. The toggle and the button each sit
			// inside their own RectTransform node, and the button's label is a legacy Text.
			EngineLoop.DeclareAsset("UILeftChatCellView", () => {
				GameObject cell = ChatCell("UILeftChatCellView", typeof(UILeftChatCellView), true);
				UILeftChatCellView view = cell.GetComponent<UILeftChatCellView>();
				Part<Button>(view, "translateToggle", Part<RectTransform>(view, "translateToggleNode"));
				Button button = Part<Button>(view, "translateButton", Part<RectTransform>(view, "translateButtonNode"));
				Part<Text>(view, "translateButtonText", button.transform);
				return cell;
			});
			// Of the sticker cells, only the left single sticker has an avatar. The repeat and
			// right-side cells pass false.
			EngineLoop.DeclareAsset("UILeftStickerCellView", () => ChatCell("UILeftStickerCellView", typeof(UILeftStickerCellView), true));
			EngineLoop.DeclareAsset("UILeftRepeatStickerCellView", () => ChatCell("UILeftRepeatStickerCellView", typeof(UILeftRepeatStickerCellView), false));
			EngineLoop.DeclareAsset("UIRightStickerCellView", () => ChatCell("UIRightStickerCellView", typeof(UIRightStickerCellView), false));
			EngineLoop.DeclareAsset("UIRightRepeatStickerCellView", () => ChatCell("UIRightRepeatStickerCellView", typeof(UIRightRepeatStickerCellView), false));
		}

		/// <summary>A chat row; a row with an avatar holds it in a button (a tap opens the sender's profile).</summary>
		static GameObject ChatCell(string name, Type view, bool avatar) {
			GameObject cell = new GameObject(name, typeof(RectTransform));
			// The view is returned as a Component, and Part uses it as the owner whose avatar
			// field receives the UIAvatar.
			Component component = cell.AddComponent(view);
			if (avatar) {
				// No click handler is attached to AvatarButton here.
				GameObject button = Child(cell, "AvatarButton", typeof(RectTransform), typeof(Button));
				Part<UIAvatar>(component, "avatar", button.transform);
			}
			return cell;
		}

		/// <summary>An input field whose typed text goes to the popup's handler.</summary>
		static TMP_InputField InputField(GameObject parent, string name, Component popup, string handler) {
			TMP_InputField field = Child(parent, name, typeof(RectTransform), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
			// Every edit sends the field's current text to the named handler on the popup.
			field.onValueChanged.AddPersistentListener(popup, handler);
			return field;
		}
	}
}
