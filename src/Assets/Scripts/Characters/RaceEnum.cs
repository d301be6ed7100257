/// <summary>
/// Holds a single race value, SOMETHING, which is also the default 0.
/// </summary>
public enum RaceEnum
{
    SOMETHING
}
