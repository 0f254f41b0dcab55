/// <summary>
/// Type of building.
/// </summary>
public enum BuildingSizeCategory
{
	/// <summary>
	/// None is 0, the default for an unset value; Resource is 3.
	/// </summary>
	None,
	Citadel,
	Major,
	Resource,
}
