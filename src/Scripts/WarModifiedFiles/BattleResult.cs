/// <summary>
/// A battle's state: none, active, either team winning, tie, or war ended.
/// </summary>
public enum BattleResult
{
    NONE,
    ACTIVE,
    HOME_TEAM_WIN,
    AWAY_TEAM_WIN,
    TIE,
    WAR_ENDED
}
