/// <summary>
/// Elements of this type provide a string value to describe themselves in a tool tip.
/// </summary>
public interface ITooltipInfoSource
{
	/// <summary>
	/// Title and description are fetched separately, each as its own string.
	/// </summary>
	string GetTitle();
	string GetDesc();
}
