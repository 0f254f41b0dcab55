using DorvaDex.AbstractManagers;
using UnityEngine;

/// <summary>
/// The mailbox's reading pane: the selected mail's title, sender, age and text, and the buttons
/// that apply to it (claim while an unclaimed reward is attached, view when it reports a battle,
/// go to when it has a link). With no mail everything is hidden.
/// </summary>
public class MailContentDetail : MonoBehaviour
{
	[SerializeField] GameObject Content = null;
	[SerializeField] SynTextMeshPro TitleLabel = null;
	[SerializeField] SynTextMeshPro SenderLabel = null;
	[SerializeField] SynTextMeshPro TimeLabel = null;
	[SerializeField] SynTextMeshPro BodyLabel = null;
	[SerializeField] GameObject ClaimButton = null;
	[SerializeField] GameObject ClaimedMark = null;
	[SerializeField] GameObject ViewButton = null;
	[SerializeField] GameObject GoToButton = null;

	public ServiceMailData Mail { get; private set; }

	public void Populate(ServiceMailData mail)
	{
		Mail = mail;
		Content.SetActive(mail != null);
		if (mail == null)
		{
			return;
		}

		TitleLabel.text = mail.title;
		SenderLabel.text = mail.sender;
		TimeLabel.text = Localization.FormatLookup(LocalizationKeys.FMT_time_AGO, FormatUtils.TimeConcise(GameTime.seconds - mail.time, 2));
		BodyLabel.text = mail.body;

		ClaimButton.SetActive(mail.HasReward && mail.status != MailboxManager.ReadStatusMode.Claimed);
		ClaimedMark.SetActive(mail.HasReward && mail.status == MailboxManager.ReadStatusMode.Claimed);
		ViewButton.SetActive(!string.IsNullOrEmpty(mail.battleID));
		GoToButton.SetActive(mail.link != Link.None);
	}
}
