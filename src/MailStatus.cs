/// <summary>
/// Mail states in order: Unread is 0, Read is 1 and Claimed is 2.
/// </summary>
public enum MailStatus
{
	Unread = 0,
	Read = 1,
	Claimed = 2
}
