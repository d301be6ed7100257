/*
 * Offhand equipment carries a type and a defense value. Copying gives a new unique id and a
 * separate durability object, and DEF sub-stat queries are answered from Def. The details text
 * lists Def, evasion, movement and speed, then any resist, immunity and vulnerability lists. Save
 * and load append Def and the type after the base record.
 */
using System.Collections.Generic;
using I2.Loc;

public class OffhandEquipment : Equipment
{
    public OffhandTypeEnum OffhandType;
    public float Def = 0.0f;
    public OffhandEquipment()
    {
    }

    public OffhandEquipment(string name, string desc, string iconName, List<ItemAttribute> itemAttributes, string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isStealable)
        : base(name, desc, iconName, ItemType.OffHand, itemAttributes, uId, rare, tags, chanceToLootFromSpecialEnemy, isStealable)
    {
    }

    public override Item getCopy()
    {
        // Shallow clone: reference members stay shared with the original, except the id and
        // durability, which are replaced.
        OffhandEquipment armor = (OffhandEquipment)this.MemberwiseClone();
        armor.generatedUniqueId = ShortGuid.NewGuid();

        armor.Durability = new DurabilityOnItem();
        armor.Durability.SetBaseDurability(Durability.GetBaseDurability());
        return armor;
    }

    public override int GetSubStatModifier(CharacterEnums.CharacterSubStats subStat)
    {
        switch (subStat)
        {
            case CharacterEnums.CharacterSubStats.DEF:
                return Utility.RoundToInt(this.Def);
            default:
                {
                    return base.GetSubStatModifier(subStat);
                }
        }
    }

    public override string GetFormattedDetailsText(Equipment comparison)
    {
        // comparison is only passed on to the base; the lines added here are the same whatever it
        // is. Signs follow the value: Def 4 shows "Def : +4", -2 shows "Def : -2" and 0 shows "Def
        // : 0".
        string txt = base.GetFormattedDetailsText(comparison);
        // Def
        txt += Utility.BulletPointIcon + " Def : " + (Def > 0 ? "+" : "") + this.Def;
        txt += "\n";
        // Eva
        txt += Utility.BulletPointIcon + " Evasion : " + (EvasionMod > 0 ? "+" : "") + this.EvasionMod;
        txt += "\n";
        // Movement
        txt += Utility.BulletPointIcon + " Movement : " + (MoveMod > 0 ? "+" : "") + this.MoveMod;
        txt += "\n";
        // Speed
        txt += Utility.BulletPointIcon + " Speed : " + (Speed > 0 ? "+" : "") + this.Speed;
        // Resists...
        if (this.Resists.Count > 0)
        {
            // Reached only when the list is non-empty. The newline ends the Speed line, which is
            // written without one.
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
        // Def is written before OffhandType, the reverse of the armor class's order. LoadData
        // mirrors this order and must keep doing so.
        writer.Write<float>(Def);
        writer.Write<OffhandTypeEnum>(OffhandType);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        Def = reader.Read<float>();
        this.OffhandType = reader.Read<OffhandTypeEnum>();
    }
}
