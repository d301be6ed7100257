/*
 * Armor equipment adds an armor type and a defense value to Equipment. getCopy makes a shallow
 * clone with a fresh unique id and its own durability object. GetSubStatModifier answers DEF from
 * Def and passes other sub-stats to the base. GetFormattedDetailsText appends evasion, move and
 * speed lines, coloured against a compared item when one is given, then the resist lists. SaveData
 * and LoadData extend the base record with the type and Def in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class ArmorEquipment : Equipment
{
    public ArmorTypeEnum ArmorType;
    public float Def = 0.0f;

    public ArmorEquipment()
    {
    }

    public ArmorEquipment(string name, string desc, string iconName, List<ItemAttribute> itemAttributes, string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isStealable)
        : base(name, desc, iconName, ItemType.Armor, itemAttributes, uId, rare, tags, chanceToLootFromSpecialEnemy, isStealable)
    {
    }

    public override Item getCopy()
    {
        // MemberwiseClone copies fields shallowly, so reference-type members of the copy point at
        // the same objects as the original's. The id and durability are replaced below.
        ArmorEquipment armor = (ArmorEquipment)this.MemberwiseClone();
        armor.generatedUniqueId = ShortGuid.NewGuid();

        // A new DurabilityOnItem, seeded with the original's base durability, keeps the two items
        // from sharing one durability object.
        armor.Durability = new DurabilityOnItem();
        armor.Durability.SetBaseDurability(Durability.GetBaseDurability());
        return armor;
    }

    public string GetArmorTypeDisplay()
    {
        switch (ArmorType)
        {
            // Types outside these three fall through to the empty string.
            case ArmorTypeEnum.heavy:
                return I2.Loc.ScriptLocalization.tio_HeavyArmor;
            case ArmorTypeEnum.medium:
                return I2.Loc.ScriptLocalization.tio_MediumArmor;
            case ArmorTypeEnum.light:
                return I2.Loc.ScriptLocalization.tio_LightArmor;
            default:
                break;
        }
        return "";
    }

    public override int GetSubStatModifier(CharacterEnums.CharacterSubStats subStat)
    {
        switch (subStat)
        {
            case CharacterEnums.CharacterSubStats.DEF:
                // Def is a float, and the sub-stat is reported as an int through
                // Utility.RoundToInt.
                return Utility.RoundToInt(this.Def);
            default:
                {
                    return base.GetSubStatModifier(subStat);
                }
        }
    }

    public override string GetFormattedDetailsText(Equipment comparison)
    {
        string txt = base.GetFormattedDetailsText(comparison);
        //only one armor equipped so no need to do comparisons between two items
        if (comparison == null)
        {
            // Positive values get an explicit "+", negatives carry their own "-" from the number,
            // and zero shows bare. For example, EvasionMod 5 gives "+5% Evasion", -3 gives "-3%
            // Evasion" and 0 gives "0% Evasion".
            txt += Utility.BulletPointIcon + " " + (EvasionMod > 0 ? "+" : "") + this.EvasionMod + "% Evasion";
            txt += "\n";
            txt += Utility.BulletPointIcon + " " + (MoveMod > 0 ? "+" : "") + this.MoveMod + " Move";
            txt += "\n";
            txt += Utility.BulletPointIcon + " " + (Speed > 0 ? "+" : "") + this.Speed + " Speed";
        }
        else
        {
            // The cast uses as, so comparison must be an ArmorEquipment. Any other Equipment gives
            // null, and the member reads below throw.
            var otherArmor = comparison as ArmorEquipment;
            // Each stat uses Utility.BetterGearColor when this item's value is higher than the
            // compared one, #cc0000 when lower, and no colour when equal. For example, Move 2
            // against 1 shows "+2" in the better colour.
            if (this.EvasionMod > otherArmor.EvasionMod) txt += Utility.BulletPointIcon + " <color=#" + Utility.BetterGearColor + ">" + (EvasionMod > 0 ? "+" : "") + this.EvasionMod + "%</color> Evasion\n";
            else if (this.EvasionMod < otherArmor.EvasionMod) txt += Utility.BulletPointIcon + " <color=#cc0000>" + (EvasionMod > 0 ? "+" : "") + this.EvasionMod + "%</color> Evasion\n";
            else txt += Utility.BulletPointIcon + " " + (EvasionMod > 0 ? "+" : "") + this.EvasionMod + "% Evasion\n";

            if (this.MoveMod > otherArmor.MoveMod) txt += Utility.BulletPointIcon + " <color=#" + Utility.BetterGearColor + ">" + (MoveMod > 0 ? "+" : "") + this.MoveMod + "</color> Move\n";
            else if (this.MoveMod < otherArmor.MoveMod) txt += Utility.BulletPointIcon + " <color=#cc0000>" + (MoveMod > 0 ? "+" : "") + this.MoveMod + "</color> Move\n";
            else txt += Utility.BulletPointIcon + " " + (MoveMod > 0 ? "+" : "") + this.MoveMod + " Move\n";

            if (this.Speed > otherArmor.Speed) txt += Utility.BulletPointIcon + " <color=#" + Utility.BetterGearColor + ">" + (Speed > 0 ? "+" : "") + this.Speed + "</color> Speed\n";
            else if (this.Speed < otherArmor.Speed) txt += Utility.BulletPointIcon + " <color=#cc0000>" + (Speed > 0 ? "+" : "") + this.Speed + "</color> Speed\n";
            else txt += Utility.BulletPointIcon + " " + (Speed > 0 ? "+" : "") + this.Speed + " Speed";
        }
        // Each list section starts with a newline and joins names from Resist.GetNameFromEnum with
        // ", ", leaving no trailing comma. An empty list adds nothing.
        if (this.Resists.Count > 0)
        {
            txt += "\n";
            txt += Utility.BulletPointIcon + " Resists : ";
            for (int i = 0; i < this.Resists.Count; i++)
            {
                txt += Resist.GetNameFromEnum(this.Resists[i]);
                if (i < this.Resists.Count - 1) txt += ", ";
            }
        }
        if (this.Immunities.Count > 0)
        {
            txt += "\n";
            txt += Utility.BulletPointIcon + " Immune : ";
            for (int i = 0; i < this.Immunities.Count; i++)
            {
                txt += Resist.GetNameFromEnum(this.Immunities[i]);
                if (i < this.Immunities.Count - 1) txt += ", ";
            }
        }
        if (this.Vulnerabilities.Count > 0)
        {
            txt += "\n";
            txt += Utility.BulletPointIcon + " Vulnerabilities : ";
            for (int i = 0; i < this.Vulnerabilities.Count; i++)
            {
                txt += Resist.GetNameFromEnum(this.Vulnerabilities[i]);
                if (i < this.Vulnerabilities.Count - 1) txt += ", ";
            }
        }

        return txt;
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        // LoadData reads ArmorType and then Def, so this write order must stay in step with it.
        writer.Write<ArmorTypeEnum>(ArmorType);
        writer.Write<float>(Def);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        ArmorType = reader.Read<ArmorTypeEnum>();
        Def = reader.Read<float>();
    }
}
