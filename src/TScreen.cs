/// <summary>
/// Screens, each numbered explicitly, from None at 0 through Intro at 11.
/// </summary>
public enum TScreen 
{
    None = 0,
    Combat = 1,
    Hideout = 2,
    InvasionCutscene = 3,
    VictoryCutscene = 4,
    VehicleCombatCutscene = 5,
    WorldMap = 6,
    MapSelection = 7,
    RiftMap = 8,
    PlayerBase = 9,
    VehicleCombat = 10,
    Intro = 11
}
