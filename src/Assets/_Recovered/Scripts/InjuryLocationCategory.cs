/// <summary>
/// Coarse injury locations; arms and legs are not split by side.
/// </summary>
public enum InjuryLocationCategory
{
    head,
    torso,
    arm,
    leg,
}
