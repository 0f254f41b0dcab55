using DorvaDex.Data;

/// <summary>
/// One mail message as the server sends it in "user_mail". A mail is known by its ID and type
/// together. Only status changes on the client (read, claimed).
/// </summary>
public class ServiceMailData : ServiceData
{
	public readonly int mailID = 0;
	public readonly int type = 0;
	public MailboxManager.ReadStatusMode status = MailboxManager.ReadStatusMode.Unread;
	public readonly string title = null;
	public readonly string body = null;
	public readonly string sender = null;
	/// <summary>
	/// Send time in GameTime seconds.
	/// </summary>
	public readonly long time = 0L;
	/// <summary>
	/// Null when the mail carries no reward.
	/// </summary>
	public readonly ServiceRewardSetData reward = null;
	/// <summary>
	/// The ship battle this mail reports; empty when there is none.
	/// </summary>
	public readonly string battleID = null;
	public readonly Link link = Link.None;

	public ServiceMailData()
	{
	}

	public ServiceMailData(JSONObject json)
	{
		json.FieldValue("mail_id", out mailID, 0);
		json.FieldValue("mail_type", out type, 0);
		json.FieldValueEnum("status", ref status, MailboxManager.ReadStatusMode.Unread);
		json.FieldValue("title", out title, string.Empty);
		json.FieldValue("body", out body, string.Empty);
		json.FieldValue("sender", out sender, string.Empty);
		json.FieldValue("time", out time, 0L);
		json.FieldValue("reward", out reward);
		json.FieldValue("battle_id", out battleID, string.Empty);
		json.FieldValueEnum("link", ref link, Link.None);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceMailData(json);
	}

	public bool HasReward
	{
		get { return reward && !reward.IsEmpty; }
	}
}
