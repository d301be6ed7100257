/*
 * Thirteen character sub-stats from HP to FOCUS; NUM_STATS equals 13, their count.
 */
namespace CharacterEnums
{
    public enum CharacterSubStats
    {
        HP,
        DEF,
        ATK,
        SPD,
        PER,
        SPIRIT,
        ACCURACY,
        CRIT_CHANCE,
        CRIT_DAMAGE,
        MOV,
        SPRINT,
        EVA,
        FOCUS,
        NUM_STATS
    }
}
