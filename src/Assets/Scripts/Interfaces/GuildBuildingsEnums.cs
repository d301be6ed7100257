/*
 * Two separate guild building enums, and only GuildBuildingsType carries display names through
 * Description attributes.
 */
using System.ComponentModel;

public enum GuildBuildingsType
{
    [Description("Wall")]
    GUILD_WALL,
    [Description("Stables")]
    GUILD_STABLES,
    [Description("Moat")]
    GUILD_MOAT,
    [Description("Treasure Room")]
    GUILD_TREASURE_ROOM,
    [Description("Church")]
    GUILD_CHURCH,
    [Description("Market")]
    GUILD_MARKET,
    [Description("Drawbridge")]
    GUILD_DRAWBRIDGE,
    [Description("Infirmary")]
    GUILD_INFIRMARY,
    [Description("Main Hall")]
    GUILD_MAIN_HALL
}

/// <summary>
/// This is a different set of buildings from GuildBuildingsType above.
/// </summary>
public enum GuildBuildingsEnum
{
    INFIRMARY,
    MARKET,
    STABLE,
    FORGE,
    BARRACKS,
    /// <summary>
    /// Equals 5, the number of buildings listed before it.
    /// </summary>
    COUNT
}
