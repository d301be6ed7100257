/// <summary>
/// Six temperaments with NORMAL as the default 0; NUM equals 6.
/// </summary>
public enum Temperment
{
    NORMAL,
    SCARED,
    SAD,
    HAPPY,
    ENERGIZED,
    HEROIC,
    NUM
}
