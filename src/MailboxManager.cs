using System.Collections.Generic;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Holds the player's mail, read from the "user_mail" list of any reply and kept oldest first, and
/// sends the mail calls. Reading and deleting change the local copy at once; a claim marks the mail
/// claimed when the server answers. A mail keeps its object across replies.
/// </summary>
public class MailboxManager : AbstractManager
{
	/// <summary>
	/// The values of MailStatus, as the server sends them in a mail's "status".
	/// </summary>
	public enum ReadStatusMode
	{
		Unread = MailStatus.Unread,
		Read = MailStatus.Read,
		Claimed = MailStatus.Claimed,
	}

	public const string SYN_MSG_UPDATE_DATA = "UPDATED_DATA_MAIL";

	List<ServiceMailData> mail = new List<ServiceMailData>();

	public bool HasUnreadMail
	{
		get { return mail.Exists(m => m.status == ReadStatusMode.Unread); }
	}

	public override void PreInit()
	{
	}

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
		List<ServiceMailData> fresh = null;
		if (json.FieldValue("user_mail", ref fresh))
		{
			// A mail already held keeps its object, which an open mailbox shows, and a status the
			// client has moved it to (read, claimed) is not taken back by a reply sent before that.
			for (int i = 0; i < fresh.Count; i++)
			{
				ServiceMailData held = GetMail(fresh[i].mailID, fresh[i].type);
				if (held != null)
				{
					if (fresh[i].status > held.status)
					{
						held.status = fresh[i].status;
					}
					fresh[i] = held;
				}
			}
			// A stable sort by send time, so mail sent together keeps the server's order.
			List<ServiceMailData> sorted = new List<ServiceMailData>(fresh);
			sorted.Sort((a, b) => a.time != b.time ? a.time.CompareTo(b.time) : fresh.IndexOf(a).CompareTo(fresh.IndexOf(b)));
			mail = sorted;
			Messenger.Broadcast(SYN_MSG_UPDATE_DATA);
		}
	}

	public int UnreadMailCount()
	{
		return mail.FindAll(m => m.status == ReadStatusMode.Unread).Count;
	}

	/// <summary>
	/// A copy of the mail list, oldest first; empty when there is none.
	/// </summary>
	public List<ServiceMailData> GetAllMail()
	{
		return new List<ServiceMailData>(mail);
	}

	public ServiceMailData GetMail(int mailID, int type)
	{
		return mail.Find(m => m.mailID == mailID && m.type == type);
	}

	public void GetMailMessages()
	{
		StartCoroutine(ServerAPI.GetMailMessages());
	}

	public void MarkMessageRead(int mailID, int type)
	{
		ServiceMailData message = GetMail(mailID, type);
		if (message != null && message.status == ReadStatusMode.Unread)
		{
			message.status = ReadStatusMode.Read;
		}
		StartCoroutine(ServerAPI.MarkMessageRead(mailID, type));
	}

	public void DeleteMessage(int mailID, int type)
	{
		mail.RemoveAll(m => m.mailID == mailID && m.type == type);
		StartCoroutine(ServerAPI.DeleteMessage(mailID, type));
	}

	/// <summary>
	/// An already claimed mail is not claimed again. The callback runs once the server has answered.
	/// </summary>
	public void ClaimMessageRewards(int mailID, int type, APICallback callback)
	{
		ServiceMailData message = GetMail(mailID, type);
		if (message != null && message.status == ReadStatusMode.Claimed)
		{
			return;
		}
		StartCoroutine(ServerAPI.ClaimMessageRewards(mailID, type, json =>
		{
			ServiceMailData claimed = GetMail(mailID, type);
			if (claimed != null)
			{
				claimed.status = ReadStatusMode.Claimed;
			}
			if (callback != null)
			{
				callback(json);
			}
			Messenger.Broadcast(SYN_MSG_UPDATE_DATA);
		}));
	}

	/// <summary>
	/// Closes the open popups and shows what the mail links to: for Guild, the player's guild, or
	/// the guild search when the player has none.
	/// </summary>
	public void GoToMailLink(ServiceMailData message)
	{
		if (message == null || message.link == Link.None)
		{
			return;
		}
		Popup.CloseAllPopups();
		switch (message.link)
		{
			case Link.Guild:
				if (Managers.Guild.IsInGuild)
				{
					GuildPopup guildPopup = ResourcePopup.StaticLoadAndOpenPopup<GuildPopup>();
					if (guildPopup != null)
					{
						guildPopup.Populate(Managers.Guild.GuildData);
					}
				}
				else
				{
					GuildSearchPopup searchPopup = ResourcePopup.StaticLoadAndOpenPopup<GuildSearchPopup>();
					if (searchPopup != null)
					{
						searchPopup.Populate();
					}
				}
				break;
		}
	}
}
