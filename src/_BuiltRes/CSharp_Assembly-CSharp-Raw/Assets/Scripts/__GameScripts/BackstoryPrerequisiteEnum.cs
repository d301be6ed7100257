/// <summary>
/// DuringWar is the only declared member and also the default value.
/// </summary>
public enum BackstoryPrerequisiteEnum
{
    DuringWar,
}
