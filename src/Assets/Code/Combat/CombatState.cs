public enum CombatState
{
    WAITING,
    CHOOSE_ACTION,
    CHOOSE_TARGET,
    // the skill bar's hotkeys act while a turn's action is chosen (SkillbarUI.Update); the engine says CHOOSE_ACTION
    PLAYER_TURN = CHOOSE_ACTION
}
