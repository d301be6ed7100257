/*
 * Lists the game's top-level modes, from menus and inventory to combat and deployment.
 */
using UnityEngine;

public enum GameState
{
    PlayerControl,
    MainMenu,
    Inventory,
    ViewMap,
    ViewQuestJournal,
    ViewOptionsMenu,
    ChangingOptions,
    PreparingForDungeon,
    VisitingTown,
    Combat,
    WorldEvent,
    EndOfQuestResults,
    RestingInDungeon,
    ShuttingDown,
    ChangingPartyOrder,
    InTransitionTonNewArea,
    ScriptedEvent,
    EndOfCombat,
    UsingItem,
    DungeonTileView,
    Deployment,
    /// <summary>
    /// Equals the number of states above it, so it serves as a count rather than a real state.
    /// </summary>
    NUM_STATES
}
