/*
 * Resist holds a ResistType and offers static lookups that turn a type into a display name, a
 * rich-text sprite tag, or a color. Name and LargeIconPrefab are parallel arrays indexed by the
 * enum's integer value.
 */
using System;
using UnityEngine;

public class Resist {
    public Resist(ResistType type) {
        this.Type = type;
    }

    /// <summary>
    /// Leaves Type at ResistType's zero value.
    /// </summary>
    public Resist() {
    }

    public static string GetNameFromEnum(ResistType resistType) {
        // No bounds check is made here, so a type whose integer value is past the end of the array
        // throws IndexOutOfRangeException.
        return Resist.Name[(int)resistType];
    }

    /// <summary>
    /// Builds a sprite tag that is closed with a quote and bracket on return. SPIRIT alone replaces
    /// the opening with one that also adds vertical offset and size tags. Types not listed in the
    /// switch get nothing between the quotes.
    /// </summary>
    public static string GetResistIconText(ResistType resist) {
        string text = "<sprite name=\"";
        switch (resist) {
        case ResistType.SPIRIT:
            text = "<voffset=1em><size=64><sprite name=\"";
            text += "spiritIcon";
            break;
        case ResistType.PIERCING:
            text += "";
            break;
        case ResistType.SLASHING:
            text += "";
            break;
        case ResistType.FORCE:
            text += "";
            break;
        case ResistType.EARTH:
            text += "";
            break;
        case ResistType.FROST:
            text += "";
            break;
        case ResistType.FIRE:
            text += "";
            break;
        case ResistType.LIGHTNING:
            text += "";
            break;
        case ResistType.DARK:
            text += "";
            break;
        case ResistType.HOLY:
            text += "";
            break;
        case ResistType.CRUSHING:
            text += "";
            break;
        case ResistType.NECROTIC:
            text += "";
            break;
        }
        return text + "\">";
    }

    /// <summary>
    /// SPIRIT, and any other type without a case here, falls back to the global main color.
    /// </summary>
    public static Color GetResistColor(ResistType resist) {
        switch (resist) {
        case ResistType.PIERCING:
            return Utility.HexToColor(8950839);
        case ResistType.SLASHING:
            return Utility.HexToColor(6699313);
        case ResistType.FORCE:
            return Utility.HexToColor(13360124);
        case ResistType.EARTH:
            return Utility.HexToColor(4942127);
        case ResistType.FROST:
            return Utility.HexToColor(6278628);
        case ResistType.FIRE:
            return Utility.HexToColor(14640936);
        case ResistType.LIGHTNING:
            return Utility.HexToColor(5992161);
        case ResistType.DARK:
            return Utility.HexToColor(7750272);
        case ResistType.HOLY:
            return Utility.HexToColor(16768805);
        case ResistType.CRUSHING:
            return Utility.HexToColor(13016459);
        case ResistType.NECROTIC:
            return Utility.HexToColor(6284457);
        default:
            return Globals.GlobalStyles.MainColor;
        }
    }

    /// <summary>
    /// Order must match ResistType's declared order, because lookups index this array by (int)type.
    /// </summary>
    private static string[] Name = new string[] {
        "Holy",
        "Dark",
        "Lightning",
        "Fire",
        "Frost",
        "Earth",
        "Force",
        "Slashing",
        "Piercing",
        "Crushing",
        "Bleed",
        "Poison",
        "Stun",
        "Charm",
        "Sleep",
        "Freeze",
        "Burn",
        "Silence",
        "Blind",
        "Fear",
        "Restrain",
        "Taunt",
        "Morale",
        "Necrotic",
        "Flanked",
        "Slow",
        "Decay",
        "Overshield",
        "Staggered",
        "Marked",
        "Downed",
        "Wet",
        "Knockback"
    };

    /// <summary>
    /// Same order and length as Name, so it is indexed by the same enum value.
    /// </summary>
    public static string[] LargeIconPrefab = new string[] {
        "holyDamage",
        "darkDamage",
        "lightningDamage",
        "fireDamage",
        "frostDamage",
        "earthDamage",
        "forceDamage",
        "slashingDamage",
        "piercingDamage",
        "crushingDamage",
        "bleeding",
        "poisoned",
        "stunned",
        "charmed",
        "sleeping",
        "frozen",
        "burning",
        "silenced",
        "blinded",
        "feared",
        "rooted",
        "taunted",
        "",
        "",
        "flanked",
        "slowed",
        "genericDebuff",
        "damageShield",
        "staggered",
        "marked",
        "downed",
        "wet",
        "pushPull"
    };

    public ResistType Type;
}
