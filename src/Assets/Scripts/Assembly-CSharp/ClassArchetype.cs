/// <summary>
/// Class archetype: NONE, or one of OFFENSE, SUPPORT, TANK.
/// </summary>
public enum ClassArchetype
{
    NONE,
    OFFENSE,
    SUPPORT,
    TANK,
}
