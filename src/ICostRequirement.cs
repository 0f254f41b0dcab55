/// <summary>
/// Single method that reports whether a cost requirement is currently met.
/// </summary>
public interface ICostRequirement
{
	bool IsRequirementMet();
}
