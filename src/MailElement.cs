using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// A row of the mailbox list. Tapping it selects the mail (broadcast as "SELECTED_MAIL"), marks it
/// read and redraws the mailbox; the row of the selected mail is highlighted.
/// </summary>
public class MailElement : MonoBehaviour, IDataElement
{
	[SerializeField] SynTextMeshPro TitleLabel = null;
	[SerializeField] SynTextMeshPro SenderLabel = null;
	[SerializeField] GameObject UnreadMark = null;
	[SerializeField] GameObject RewardMark = null;
	[SerializeField] GameObject Highlight = null;

	public ServiceMailData MailData { get; private set; }

	void OnEnable()
	{
		Messenger<ServiceMailData>.AddListener("SELECTED_MAIL", OnMailSelected);
	}

	void OnDisable()
	{
		Messenger<ServiceMailData>.RemoveListener("SELECTED_MAIL", OnMailSelected);
	}

	public void Populate(DataObject data)
	{
		MailData = data as ServiceMailData;

		TitleLabel.text = MailData.title;
		SenderLabel.text = MailData.sender;
		UnreadMark.SetActive(MailData.status == MailboxManager.ReadStatusMode.Unread);
		RewardMark.SetActive(MailData.HasReward && MailData.status != MailboxManager.ReadStatusMode.Claimed);
	}

	public void OnTap()
	{
		Messenger<ServiceMailData>.Broadcast("SELECTED_MAIL", MailData);
		if (MailData.status == MailboxManager.ReadStatusMode.Unread)
		{
			Managers.Mailbox.MarkMessageRead(MailData.mailID, MailData.type);
		}
		Messenger.Broadcast(MailboxManager.SYN_MSG_UPDATE_DATA);
	}

	void OnMailSelected(ServiceMailData selected)
	{
		Highlight.SetActive(selected != null && MailData != null
			&& selected.mailID == MailData.mailID && selected.type == MailData.type);
	}

	GameObject IDataElement.gameObject { get { return gameObject; } }
}
