/*
 * The six base character stats; NUM_STATS equals 6, their count.
 */
namespace CharacterEnums
{
    public enum CharacterStats
    {
        STR,
        DEX,
        INT,
        CHA,
        CON,
        WIS,
        NUM_STATS
    }
}
