/// <summary>
/// Two boost kinds, with number as 0 and maxNumber as 1.
/// </summary>
public enum BoostType
{
	number,
	maxNumber
}
