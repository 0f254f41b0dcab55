/// <summary>
/// Elements of this type display card stats for the user interface.
/// </summary>
public interface IHandleCardStatDisplay
{
	/// <summary>
	/// Current and maximum health are read separately, so a display can show both.
	/// </summary>
	int GetHealth();

	int GetMaxHealth();
}
