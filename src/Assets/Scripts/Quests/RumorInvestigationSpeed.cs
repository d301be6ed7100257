/// <summary>
/// Investigation speeds in rising order, from Slow (0) up to Fastest (3).
/// </summary>
public enum RumorInvestigationSpeed
{
    Slow,
    Medium,
    Faster,
    Fastest
}
