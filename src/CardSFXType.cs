/// <summary>
/// THe card sfx type. Each card will play a sound based on the type given.
/// </summary>
public enum CardSFXType
{
    /// <summary>
    /// Implicit values: Play 0, Death 1, Damaged 2; inserting a member shifts later ones.
    /// </summary>
    Play,
    Death,
    Damaged
}
