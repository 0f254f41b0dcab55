/// <summary>
/// Hideout space kinds; the values skip 3, so Booster is 4.
/// </summary>
public enum HideoutSpaceType
{
	EMPTY = 0,
	Room = 1,
	Generator = 2,
	Booster = 4,
}
