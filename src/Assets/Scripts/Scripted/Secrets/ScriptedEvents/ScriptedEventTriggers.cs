public enum ScriptedEventTriggers
{
    //If you need to add more of these, make sure to set up the mechanics OnXXX function in ScriptedEventManager (see ScriptedEventManager.TestOnWorldMapLoad for example)
    ENTER_TOWN_HUB,
    ENTER_INN,
    TRAVELING_ON_WORLD_MAP,
    ON_WORLD_MAP_LOAD,
    ON_DUNGEON_LOAD,
    /// <summary>
    /// NONE is 5, not 0, so an unset trigger reads as ENTER_TOWN_HUB rather than NONE.
    /// </summary>
    NONE,
    ON_COMPANY_MOMENT,
    ON_QUEST_DESTINATION_ARRIVAL,
    ON_SCOURGE_START,
    AFTER_DRAGON_ATTACK,
    ENCOUNTER_ON_WORLD_MAP,
    ON_RETIREMENT,
    ON_LEAVE_BAD_TERMS,
    ON_LEAVE_GOOD_TERMS,
    LEAVING_FACTION_REGION,
    ENTER_OLD_BATTLEFIELD,
    ENTER_VANGUARD,
    ON_WORLDMAP_LOSE_BATTLE,
    ON_ALLY_DEATH,
    GAME_OVER,
    ON_LEAVE_LOW_REP,
    /// <summary>
    /// COUNT is 21 and includes NONE in its tally.
    /// </summary>
    COUNT
}
