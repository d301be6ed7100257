/// <summary>
/// Five ruler attributes, Diplomacy (0) to Devotion (4); Total equals 5.
/// </summary>
public enum RulerAttribute
{
    Diplomacy,
    Governance,
    Warfare,
    Scheming,
    Devotion,
    Total
}
