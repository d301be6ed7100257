/*
 * A character's stat block: a boss flag, names, primary and secondary stats, base attributes,
 * drops, a default weapon, and resistance data kept both as strings and as ResistType lists.
 */
using System.Collections.Generic;

public class CharacterConfigJson
{
    public bool IsBoss = false;
    public string Primary;
    public string Secondary;
    public string Name;
    public CharacterEnums.CharacterStats PrimaryStat;
    public CharacterEnums.CharacterStats SecondaryStat;
    /// <summary>
    /// Every attribute from here to HP starts at 1 when it is not set.
    /// </summary>
    public int STR = 1;
    public int DEX = 1;
    public int INT = 1;
    public int CHA = 1;
    public int CON = 1;
    public int WIS = 1;
    public int SPD = 1;
    public int Move = 1;
    public int ACCURACY = 1;
    public int ATK = 1;
    public int CRIT_CHANCE = 1;
    public int CRIT_DAMAGE = 1;
    public int DEF = 1;
    public int EVA = 1;
    public int PER = 1;
    public int HP = 1;
    /// <summary>
    /// These arrays default to empty, so an absent entry iterates as nothing instead of being null.
    /// </summary>
    public string[] ResourceDrop = new string[0];
    public string DefaultWeapon = "";
    /// <summary>
    /// Unlike the arrays above, these three have no default and stay null when absent.
    /// </summary>
    public string[] Resists;
    public string[] Immunities;
    public string[] Vulnerabilities;
    public string[] PortraitApparel = new string[0];
    public string[] PortraitFace = new string[0];
    public string[] PortraitHead = new string[0];
    /// <summary>
    /// These start empty, and nothing in this class converts the string arrays above into them.
    /// </summary>
    public List<ResistType> ResistEnums = new List<ResistType>();
    public List<ResistType> ImmunitieEnums = new List<ResistType>();
    public List<ResistType> VulnerabilitiesEnums = new List<ResistType>();
}
