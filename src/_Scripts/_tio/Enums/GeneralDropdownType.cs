/// <summary>
/// Indexes of the options screen's "when" selectors that the code tests by name (PanToOnTurn: 0 Enabled,
/// 1 Ally turn only, 2 Enemy turn only, 3 Disabled).
/// </summary>
public enum GeneralDropdownType
{
    COMBAT_ONLY = 1,
    NEVER = 3
}
