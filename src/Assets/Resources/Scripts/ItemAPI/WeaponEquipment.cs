/*
 * Weapon equipment adds a weapon type, attack power, accuracy, critical chance and damage, and a
 * two-handed flag to Equipment. getCopy makes a shallow clone with a new unique id and its own
 * durability. GetWeaponTypeDisplay maps the type to a localized label. GetFormattedDetailsText
 * appends accuracy, crit and speed lines, coloured when a compared weapon is given, and
 * GetSubStatModifier reports the combat stats as ints. SaveData and LoadData append the weapon
 * fields; the two-handed flag is read only from saves at or above a file version.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponEquipment : Equipment
{
    public WeaponTypeEnum WeaponType;
    /// <summary>
    /// Attack power starts at 100 unless set, so a weapon built without it reports ATK 100 from
    /// GetSubStatModifier.
    /// </summary>
    public float AtkPower = 100.0f;
    public float Acc = 0.0f;
    public float Crit = 0.0f;
    public float CritDamage = 0.0f;
    public bool IsTwoHanded = false;
    public WeaponEquipment()
    {
    }

    public WeaponEquipment(string name, string desc, string iconName, List<ItemAttribute> itemAttributes, string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isStealable)
        : base(name, desc, iconName, ItemType.Weapon, itemAttributes, uId, rare, tags, chanceToLootFromSpecialEnemy, isStealable)
    {
    }

    public override Item getCopy()
    {
        // MemberwiseClone shares reference-type members with the original; only the id and
        // durability are replaced below.
        WeaponEquipment weap = (WeaponEquipment)this.MemberwiseClone();
        weap.generatedUniqueId = ShortGuid.NewGuid();

        weap.Durability = new DurabilityOnItem();
        weap.Durability.SetBaseDurability(Durability.GetBaseDurability());
        return weap;
    }

    public string GetWeaponTypeDisplay()
    {
        switch (WeaponType)
        {
            // Each listed type maps to its localized label, and any other value returns an empty
            // string.
            case WeaponTypeEnum.bow:
                return I2.Loc.ScriptLocalization.tio_weaponTypeBow;
            case WeaponTypeEnum.fistWeapon:
                return I2.Loc.ScriptLocalization.tio_weaponTypeFist;
            case WeaponTypeEnum.lute:
                return I2.Loc.ScriptLocalization.tio_weaponTypeLute;
            case WeaponTypeEnum.polearm:
                return I2.Loc.ScriptLocalization.tio_weaponTypePolearm;
            case WeaponTypeEnum.staff:
                return I2.Loc.ScriptLocalization.tio_weaponTypeStaff;
            case WeaponTypeEnum.sword:
                return I2.Loc.ScriptLocalization.tio_weaponTypeSword;
            case WeaponTypeEnum.twoHandedSword:
                return I2.Loc.ScriptLocalization.tio_weaponType2hSword;
            case WeaponTypeEnum.wand:
                return I2.Loc.ScriptLocalization.tio_weaponTypeWand;
            default:
                break;
        }
        return "";
    }

    public override string GetFormattedDetailsText(Equipment comparison)
    {
        string txt = base.GetFormattedDetailsText(comparison);

        //only one weapon equipped so no need to do comparisons between two items
        if (comparison == null)
        {
            // Attack power is not listed, and every line ends in a newline. For example, Acc 10
            // gives "+10% Accuracy", Crit -5 gives "-5% Critical Chance" and CritDamage 0 gives
            // "0% Critical Damage".
            txt += Utility.BulletPointIcon + " " + (Acc > 0 ? "+" : "") + this.Acc + "% Accuracy\n";
            txt += Utility.BulletPointIcon + " " + (Crit > 0 ? "+" : "") + this.Crit + "% Critical Chance\n";
            txt += Utility.BulletPointIcon + " " + (CritDamage > 0 ? "+" : "") + this.CritDamage + "% Critical Damage\n";
            txt += Utility.BulletPointIcon + " " + (Speed > 0 ? "+" : "") + this.Speed + " Speed\n";
        }
        else
        {
            // comparison must be a WeaponEquipment. Any other Equipment makes otherWeap null, and
            // the reads below throw.
            var otherWeap = comparison as WeaponEquipment;
            // A value higher than the compared weapon's is wrapped in Utility.BetterGearColor, a
            // lower one in #cc0000, and an equal one gets no colour. For example, Crit 8 against
            // 12 shows "+8%" in #cc0000.
            if (this.Acc > otherWeap.Acc) txt += Utility.BulletPointIcon + " <color=#" + Utility.BetterGearColor + ">" + (Acc > 0 ? "+" : "") + this.Acc + "%</color> Accuracy\n";
            else if (this.Acc < otherWeap.Acc) txt += Utility.BulletPointIcon + " <color=#cc0000>" + (Acc > 0 ? "+" : "") + this.Acc + "%</color> Accuracy\n";
            else txt += Utility.BulletPointIcon + " " + (Acc > 0 ? "+" : "") + this.Acc + "% Accuracy\n";

            if (this.Crit > otherWeap.Crit) txt += Utility.BulletPointIcon + " <color=#" + Utility.BetterGearColor + ">" + (Crit > 0 ? "+" : "") + this.Crit + "%</color> Critical Chance\n";
            else if (this.Crit < otherWeap.Crit) txt += Utility.BulletPointIcon + " <color=#cc0000>" + (Crit > 0 ? "+" : "") + this.Crit + "%</color> Critical Chance\n";
            else txt += Utility.BulletPointIcon + " " + (Crit > 0 ? "+" : "") + this.Crit + "% Critical Chance\n";

            if (this.CritDamage > otherWeap.CritDamage) txt += Utility.BulletPointIcon + " <color=#" + Utility.BetterGearColor + ">" + (CritDamage > 0 ? "+" : "") + this.CritDamage + "%</color> Critical Damage\n";
            else if (this.CritDamage < otherWeap.CritDamage) txt += Utility.BulletPointIcon + " <color=#cc0000>" + (CritDamage > 0 ? "+" : "") + this.CritDamage + "%</color> Critical Damage\n";
            else txt += Utility.BulletPointIcon + " " + (CritDamage > 0 ? "+" : "") + this.CritDamage + "% Critical Damage\n";

            if (this.Speed > otherWeap.Speed) txt += Utility.BulletPointIcon + " <color=#" + Utility.BetterGearColor + ">" + (Speed > 0 ? "+" : "") + this.Speed + "</color> Speed\n";
            else if (this.Speed < otherWeap.Speed) txt += Utility.BulletPointIcon + " <color=#cc0000>" + (Speed > 0 ? "+" : "") + this.Speed + "</color> Speed\n";
            else txt += Utility.BulletPointIcon + " " + (Speed > 0 ? "+" : "") + this.Speed + " Speed\n";
        }

        return txt;
    }

    public override int GetSubStatModifier(CharacterEnums.CharacterSubStats subStat)
    {
        switch (subStat)
        {
            // Each stat is converted with Utility.RoundToInt. Sub-stats not handled here, DEF
            // among them, come from the base.
            case CharacterEnums.CharacterSubStats.ATK:
                return Utility.RoundToInt(this.AtkPower);
            case CharacterEnums.CharacterSubStats.ACCURACY:
                return Utility.RoundToInt(this.Acc);
            case CharacterEnums.CharacterSubStats.CRIT_CHANCE:
                return Utility.RoundToInt(this.Crit);
            case CharacterEnums.CharacterSubStats.CRIT_DAMAGE:
                return Utility.RoundToInt(this.CritDamage);
            default:
                {
                    return base.GetSubStatModifier(subStat);
                }
        }
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        // This order must match what LoadData reads: type, AtkPower, Acc, Crit, CritDamage, then
        // IsTwoHanded.
        writer.Write<WeaponTypeEnum>(WeaponType);
        writer.Write<float>(AtkPower);
        writer.Write<float>(Acc);
        writer.Write<float>(Crit);
        writer.Write<float>(CritDamage);
        writer.Write<bool>(IsTwoHanded);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        WeaponType = reader.Read<WeaponTypeEnum>();
        AtkPower = reader.Read<float>();
        Acc = reader.Read<float>();
        Crit = reader.Read<float>();
        CritDamage = reader.Read<float>();
        // Saves whose file version is below this threshold lack the flag. It is then not read, and
        // IsTwoHanded keeps the false from its initializer.
        if (SaveLoadManager.Instance.CUR_SAVE_FILE_LOADING_FILE_VERSION_INT >= 50000560)
        {
            IsTwoHanded = reader.Read<bool>();
        }
    }
}
