/// <summary>
/// Six roster sort orders; COUNT equals 6, one past Loyalty.
/// </summary>
public enum RosterSortEnum
{
    Available,
    Level,
	Age,
    CostHigh,
    CostLow,
    Loyalty,
    COUNT
}
