/// <summary>
/// Navigation destinations, numbered implicitly from Building at 0 to Quests at 8.
/// </summary>
public enum NavigationType
{
    Building,
    Hero,
    Misc,
    FirstNewMission,
    LatestCompleteMission,
    Arena,
    WorldMap,
    Rift,
    Quests
}
