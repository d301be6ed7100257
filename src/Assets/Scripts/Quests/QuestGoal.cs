/// <summary>
/// Six quest goal kinds, from KILL_BOSS (0) through COMPANY_TIER5 (5).
/// </summary>
public enum QuestGoal
{
    KILL_BOSS,
    SINGLE_FIGHT,
    CLEAR_COMBAT,
    OPEN,
    CITY_HIGH_REP,
    COMPANY_TIER5
}
