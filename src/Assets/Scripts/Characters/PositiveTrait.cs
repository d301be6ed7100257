public enum PositiveTrait
{
    COURAGEOUS, //increases spirit by 5 against uncommon enemies, 10 against rare, 15 against elite, 20 against nemesis
    FEARLESS, //+1 to next ally spirit cost for using an ability at any point in combat, -15% to DOWNED rest duration
    LEADERSHIP, //+10% XP Gain
    /// <summary>
    /// COUNT is 3, one past the last trait, so new traits go above it.
    /// </summary>
    COUNT
}
