public enum CombatState
{
    WAITING,
    CHOOSE_ACTION,
    CHOOSE_TARGET,
    PLAYER_TURN
}
