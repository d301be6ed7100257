/// <summary>
/// NONE (0) is the default; the four other values name ways of leaving.
/// </summary>
public enum RetiredState
{
    NONE,
    OLD_AGE,
    LEFT_GUILD_GOOD_TERMS,
    LEFT_GUILD_BAD_TERMS,
    RETIRE
}
