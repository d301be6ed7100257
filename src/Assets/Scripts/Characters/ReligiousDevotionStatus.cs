/// <summary>
/// Devotion levels ordered LOW (0) through ZEALOT (3), so comparisons follow that order.
/// </summary>
public enum ReligiousDevotionStatus
{
    LOW,
    MEDIUM,
    HIGH,
    ZEALOT
}
