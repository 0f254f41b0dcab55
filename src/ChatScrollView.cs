/*
 * Compact chat panel that shows one room's messages as a single text block and can switch between
 * the global and guild rooms. On enable it hides itself when chat is off; otherwise it shows the
 * first available room and listens for room-info updates. ShowChatView does the first setup,
 * subscribing to message and history events, and later only refreshes. Incoming messages are
 * appended to the text and the scroll is pinned to the bottom on the next Update. The main button
 * opens the full ChatPopup on the same room type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELVONO.Events;
using ELVONO.Actions;

public class ChatScrollView : MonoBehaviour 
{
    [SerializeField]
    private GameObject container;

    [SerializeField]
    private SynTextMeshPro contentText;

    [SerializeField]
    private Image chatImage;

    [SerializeField]
    private Button chatType;

    [SerializeField]
    private ScrollRect contentScrollRect;

    private ELVONO.Models.ELVONORoom roomData;
    private bool usingGuildChat;
    /// <summary>
    /// True once the event handlers are subscribed and the container is shown; ShowChatView only
    /// subscribes while it is false.
    /// </summary>
    private bool viewOn = false;
    /// <summary>
    /// Set by AddChatMessageAction so the scroll reset is deferred to the next Update instead of
    /// happening while text is appended.
    /// </summary>
    private bool newMessage = false;
    private void OnEnable()
    {
        if(Managers.Chat.UsingChat)
        {
            if (Managers.Chat.GlobalRoom == null && Managers.Chat.GuildRoom == null)
            {
                this.container.SetActive(false);
            }
            else
            {
                this.ShowChatView();
            }

            // Added even when the container was hidden, so a room appearing later runs
            // ShowChatView again.
            Messenger.AddListener("CHAT_ROOM_INF_UPDATED", ShowChatView);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if(Managers.Chat.UsingChat)
        {
            // These run even if ShowChatView never subscribed; removing a handler that is not
            // attached is a no-op.
            ELVONOEvents.OnChatMessageAction -= OnChatMessageAction;
            ELVONOEvents.OnRoomHistoryUpdate -= OnRoomHistoryUpdate;
            Messenger.RemoveListener("CHAT_ROOM_INF_UPDATED", ShowChatView);
            viewOn = false;
        }
    }

    private void Update()
    {
        if (newMessage)
        {
            this.contentScrollRect.verticalNormalizedPosition = 0;
            newMessage = false;
        }
    }

    private void ShowChatView()
    {
        // After the first setup this only refreshes, falling back to global if the team room has
        // gone, and hiding the panel until a room comes back if no room is left.
        if(viewOn)
        {
            if (usingGuildChat && Managers.Chat.GuildRoom == null)
            {
                usingGuildChat = false;
                roomData = Managers.Chat.GlobalRoom;
            }
            if (roomData == null)
            {
                ELVONOEvents.OnChatMessageAction -= OnChatMessageAction;
                ELVONOEvents.OnRoomHistoryUpdate -= OnRoomHistoryUpdate;
                this.container.SetActive(false);
                viewOn = false;
                return;
            }
            this.Populate();
            return;
        }

        // First setup prefers global over guild when no room is chosen yet; a room kept from an
        // earlier enable is reused.
        if (roomData == null)
        {
            if (Managers.Chat.GlobalRoom != null)
            {
                usingGuildChat = false;
                this.roomData = Managers.Chat.GlobalRoom;
            }
            else if (Managers.Chat.GuildRoom != null)
            {
                usingGuildChat = true;
                this.roomData = Managers.Chat.GuildRoom;
            }
        }

        // With no room at all nothing subscribes and viewOn stays false, so the next room-info
        // update retries the setup.
        if(roomData != null)
        {
            ELVONOEvents.OnRoomHistoryUpdate += OnRoomHistoryUpdate;
            ELVONOEvents.OnChatMessageAction += OnChatMessageAction;

            this.Populate();

            this.container.SetActive(true);

            viewOn = true;
        }
    }

    private void Populate()
    {
        this.PopulateMessages();
        this.SetupChatTypeButton();
    }

    private void OnRoomHistoryUpdate(string roomId, ELVONO.Models.ELVONORoom room)
    {
        // Only history for the room currently shown rebuilds the text.
        if(roomId.Equals(roomData.RoomId))
        {
            this.PopulateMessages();
        }
    }

    private void OnChatMessageAction(ELVONO.Actions.IFIZZChatMessageAction action)
    {
        if(action.RoomId.Equals(roomData.RoomId))
        {
			this.AddChatMessageAction(action);
		}
    }

    /// <summary>
    /// Rebuilds the text from the room's action list, keeping only chat-message actions in list
    /// order; a null list or one without chat messages shows a grey localized placeholder instead.
    /// </summary>
    private void PopulateMessages()
    {
        List<ELVONO.Actions.IFIZZAction> actionList = this.roomData.ActionList;
        bool messageFound = false;

        if(actionList != null)
        {
            this.ClearMessages();

            for (int i = 0; i < actionList.Count; i++)
            {
                var action = actionList[i];

                if (action.ActionType == ELVONO.ELVONOEnum.ELVONOActionType.ActionChatMessage)
                {
                    messageFound = true;
                    this.AddChatMessageAction(action as ELVONO.Actions.IFIZZChatMessageAction);
                }
            }
        }

        if(actionList == null || messageFound == false)
        {
            this.ClearMessages(FormatUtils.FormatStringWithEmphasis(DorvaDex.AbstractManagers.Localization.Lookup("[No Messages Found.]"), "#8A8A8A", false));
        }

        this.contentScrollRect.verticalNormalizedPosition = 0;
    }

    private void ClearMessages(string s = "")
    {
        this.contentText.text = s;
    }

    private void AddChatMessageAction(ELVONO.Actions.IFIZZChatMessageAction action)
    {
        var content = string.Format("{0}: {1}", action.Nick, action.GetActiveMessage());
        // Each message is prefixed with a line break, so a rebuilt text starts with a blank line,
        // and messages arriving after the placeholder appear below it.
        contentText.text += "\n\r" + content;
        newMessage = true;
    }

    private void SetupChatTypeButton()
    {
        // The toggle is interactable only when both rooms exist; with one room the icon shows that
        // room and the button is disabled.
        if(Managers.Chat.GlobalRoom != null && Managers.Chat.GuildRoom != null)
        {
            if(usingGuildChat)
            {
                chatImage.sprite = Managers.Chat.GuildChatIcon;
            }
            else
            {
                chatImage.sprite = Managers.Chat.GlobalChatIcon;
            }

            if (chatType)
            {
                chatType.interactable = true;
            }
        }
        else
        {
            if (chatType)
            {
                chatType.interactable = false;
            }

            if (Managers.Chat.GuildRoom != null)
            {
                this.chatImage.sprite = Managers.Chat.GuildChatIcon;
            }
            else if (Managers.Chat.GlobalRoom != null)
            {
                this.chatImage.sprite = Managers.Chat.GlobalChatIcon;
            }
        }
    }

    public void OnChatTypeButtonPress()
    {
        // Switches to the other room only if it exists; otherwise the current room is kept and
        // just repopulated.
        if(usingGuildChat && Managers.Chat.GlobalRoom != null)
        {
            this.roomData = Managers.Chat.GlobalRoom;
            this.usingGuildChat = false;
        }
        else if(!usingGuildChat && Managers.Chat.GuildRoom != null)
        {
            this.roomData = Managers.Chat.GuildRoom;
            this.usingGuildChat = true;
        }

        this.Populate();
    }

    public void OnMainButtonPress()
    {
        // The popup receives the guild/global choice and falls back to global itself if the guild
        // room is gone.
        var popup = ResourcePopup.StaticLoadAndOpenPopup<ChatPopup>();
        
        if(popup)
        {
            popup.Populate(usingGuildChat);
        }
    }
}
