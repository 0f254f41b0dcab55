/// <summary>
/// Link targets, with None as 0 and Guild as 1.
/// </summary>
public enum Link
{
	None = 0,
	Guild = 1
}
