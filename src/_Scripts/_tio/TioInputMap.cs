/// <summary>
/// Names of input actions kept as string constants, so code can name an action through a field
/// instead of repeating its text. Each value is the exact action text, and the texts mix spaced
/// words such as "Show Map" with joined ones such as "SpeedUp", so any new or changed value must
/// match the text it stands for character for character. A field name and its value can differ, as
/// OPEN_GUILD_MANAGEMENT holds "Open Company Management"; the value is what gets matched.
/// </summary>
public static class TioInputAction
{
	public const string OPEN_GUILD_MANAGEMENT = "Open Company Management";

	public const string SPEED_UP = "SpeedUp";

	public const string SHOW_QUEST_JOURNAL = "Open Quest Journal";

	public const string SHOW_MAP = "Show Map";

	public const string SCROLL_WHEEL = "ScrollWheel";

	public const string OPEN_CODEX = "OpenCodex";

	public const string CONFIRM = "Confirm";

	public const string ALT_CONFIRM = "AltConfirm";

	public const string STOP_SIM = "StopSim";

	public const string CANCEL = "Cancel";

	public const string ZOOM = "Zoom";

	public const string MOVE_CAMERA = "Move Camera";

	public const string MOVE = "Move";

	public const string MOVE_ALT = "MoveAlt";

	public const string AUGMENT_BUTTON = "AugmentButton";

	public const string HOTBAR_LEFT = "HotbarLeft";

	public const string HOTBAR_RIGHT = "HotbarRight";

	public const string HOTBAR_UP = "HotbarUp";

	public const string HOTBAR_DOWN = "HotbarDown";

	/// <summary>
	/// SHORTCUT_1 to SHORTCUT_11 hold named actions, from "BasicAttack" through "Wait"; a field's
	/// number tells nothing of its action.
	/// </summary>
	public const string SHORTCUT_1 = "BasicAttack";

	public const string SHORTCUT_2 = "Ability 1";

	public const string SHORTCUT_3 = "Ability 2";

	public const string SHORTCUT_4 = "Ability 3";

	public const string SHORTCUT_5 = "Ability 4";

	public const string SHORTCUT_6 = "MoveAbility";

	public const string SHORTCUT_7 = "UndoMovement";

	public const string SHORTCUT_8 = "Open Item In Combat";

	public const string SHORTCUT_9 = "Escape From Combat";

	public const string SHORTCUT_10 = "Guard Ability";

	public const string SHORTCUT_11 = "Wait";

	/// <summary>
	/// SHORTCUT_12 to SHORTCUT_14 hold generic texts that only repeat the field's own number, as
	/// "ShortCut_12".
	/// </summary>
	public const string SHORTCUT_12 = "ShortCut_12";

	public const string SHORTCUT_13 = "ShortCut_13";

	public const string SHORTCUT_14 = "ShortCut_14";

	public const string SCOUT_DUNGEON = "ScoutDungeon";

	public const string SORT = "Sort";

	public const string PREV_CHAR = "PrevCharacter";

	public const string NEXT_CHAR = "NextCharacter";

	public const string REPAIR_ITEM = "Repair Item";

	public const string REPAIR_ITEM_WITH_COIN = "Repair With Coin";

	public const string PREV_TAB = "PrevTab";

	public const string NEXT_TAB = "NextTab";

	public const string SCROLL_LIST_VERT = "ScrollListVert";

	public const string PREV_GUILD_CATEGORY = "PrevGuildCategory";

	public const string NEXT_GUILD_CATEGORY = "NextGuildCategory";

	public const string CUSTOMIZE = "Customize";

	public const string OPEN_INVENTORY = "Open Inventory";

	public const string START_CAMP = "Begin Camping";

	public const string TOGGLE_BORDERS = "ToggleBorders";

	public const string OPEN_MENU = "OpenMenu";

	/// <summary>
	/// START_CONTINUE holds "Confirm Action", a separate text from CONFIRM's "Confirm", so the two
	/// name separate actions.
	/// </summary>
	public const string START_CONTINUE = "Confirm Action";

	public const string DRAW_PATH = "Draw Movement Path";

	public const string DETAILS_BUTTON = "Details Button";

	public const string SHOW_LEGEND = "Show Legend";

	/// <summary>
	/// OPTION_1 to OPTION_5 name five numbered choices, "Option1" to "Option5".
	/// </summary>
	public const string OPTION_1 = "Option1";

	public const string OPTION_2 = "Option2";

	public const string OPTION_3 = "Option3";

	public const string OPTION_4 = "Option4";

	public const string OPTION_5 = "Option5";

	public const string CLICK = "Click";

	public const string MOVE_VERT = "MoveVert";

	public const string MOVE_HORIZ = "MoveHoriz";
}
