/// <summary>
/// Six HUD entries, HUD_INVENTORY (0) through HUD_EXIT_DUNGEON (5).
/// </summary>
public enum SystemHudItem
{
    HUD_INVENTORY,
    HUD_SHEET,
    HUD_JOURNAL,
    HUD_OPTIONS,
    HUD_GUILD,
    HUD_EXIT_DUNGEON
}
