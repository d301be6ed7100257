/// <summary>
/// Seven kinds of timed action, from MoveTile (0) to ForceToNextMod (6).
/// </summary>
public enum TimeActionEnum
{
    MoveTile,
    Search,
    Trap,
    Combat,
    Event,
    Scouting,
    ForceToNextMod
}
