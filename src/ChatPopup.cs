/*
 * Popup that shows one chat room in the shared chat view, preferring the guild room when asked and
 * otherwise the global room. Enabling it marks the view active and populates it, disabling marks
 * it inactive, and both pass the same close callback. If no room can be chosen the view is
 * switched off again, and Close hands off to the popup component on the same object.
 */
using System;
using ELVONO.Events;
using UnityEngine;

public class ChatPopup : MonoBehaviour 
{
    [SerializeField]
    private RectTransform container;

    public static string ResourcePath
    {
        get
        {
            return "Chat Popup";
        }
    }

    private ELVONO.Models.ELVONORoom room;
    private System.Action action;
    private bool guildChat = true;

    private string roomID
    {
        get
        {
            return room != null ? room.RoomId : string.Empty;
        }
    }

    public void Awake()
    {
        // Created once so the identical delegate reference reaches SetChatViewActive on enable and
        // on disable.
        this.action = delegate
        {
            this.Close();
        };
    }

    public void OnEnable()
    {
        Managers.Chat.SetChatViewActive(true, action);
        this.Populate();
    }

    public void OnDisable()
    {
        Managers.Chat.SetChatViewActive(false, action);
    }

    public void Populate(bool showGuildChat = false)
    {
        this.guildChat = showGuildChat;
        
        // A missing guild room falls back to global and clears guildChat; if both rooms are null,
        // room keeps its previous value.
        if (guildChat && Managers.Chat.GuildRoom != null)
        {
            this.room = Managers.Chat.GuildRoom;
        }
        else if(Managers.Chat.GlobalRoom != null)
        {
            this.room = Managers.Chat.GlobalRoom;
            this.guildChat = false;
        }

        if (this.room != null)
        {
            Managers.Chat.SetRoomData(this.room);
        }
        else
        {
            Managers.Chat.SetChatViewActive(false, this.action);
        }
    }

    public void Close()
    {
        var closePops = GetComponent<DorvaDex.SynapsePopup>();

        if(closePops)
        {
            closePops.TriggerClosePopup();
        }
    }
}
