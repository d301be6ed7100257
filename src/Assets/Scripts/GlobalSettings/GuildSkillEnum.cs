/*
 * Guild skills, each tagged with a display name through a Description attribute.
 */
using System.ComponentModel;

public enum GuildSkillEnum
{
    [Description("Guild Council")]
    GuildCouncil
}
