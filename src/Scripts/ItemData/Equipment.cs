/*
 * A gear item. It adds stat modifiers, resist, immunity and vulnerability lists, class limits,
 * repair costs and a nested durability tracker to Item. Durability stores a base value and the
 * damage taken, and derives current and percent values scaled by a guild upgrade multiplier; a
 * base of -1 marks gear that never breaks. Sell cost, repair price and EquippedGear's
 * zero-durability checks all read those derived values. Save and load handle the fields in one
 * fixed order, and older saves fill the repair fields from the item library.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class Equipment : Item
{
    public float EvasionMod;
    public float MoveMod;
    public float Speed;
    public float FittingCost;

    /// <summary>
    /// Each instance owns its own tracker; getCopy and LoadData replace it instead of sharing it.
    /// </summary>
    public DurabilityOnItem Durability = new DurabilityOnItem();

    public List<ResistType> Resists = new List<ResistType>();
    public List<ResistType> Immunities = new List<ResistType>();
    public List<ResistType> Vulnerabilities = new List<ResistType>();
    
    /// <summary>
    /// the gear will replace itself when any durability is taken
    /// </summary>
    public string TurnIntoThisWhenBroken = "";

    // If empty, anyone can use!
    public List<string> ClassRequirement = new List<string>();

    //what do you need to repair this?
    public string RepairMat = "";

    //how much does the item need repaired?
    public int RepairScrapCount = 0;
    public int RepairMatCount = 0;
    /// <summary>
    /// Coin price of a full repair before rounding and the regional multiplier; see
    /// GetCostOfRepair.
    /// </summary>
    public int RepairCoin = 100;

    public Equipment()
    {
        CanDiscard = true;
    }

    public int GetCostOfRepair()
    {
        // The missing share of durability times RepairCoin is rounded up, scaled by the regional
        // event multiplier, then rounded up again. For example, a percent of 0.25 with RepairCoin
        // 100 gives ceil(75) = 75, times 1.1 = 82.5, giving 83. Unbreakable gear reports a percent
        // of 1 and costs 0.
        return (int) Mathf.Ceil((int) Mathf.Ceil((1.0f - Durability.DurabilityPercent) * RepairCoin) * GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum.GearRepairCostChange));
    }
    
    public void ForceZeroDurability()
    {
        if (Durability.CanBreak)
        {
            // Sets damage to the current scaled Durability, so CurrentDurability becomes 0. If the
            // upgrade multiplier later grows, say from 100 to 120, 20 points come back. Gear that
            // can't break is left untouched.
            Durability.DurabilityDmgTracker = Durability.Durability;
        }
    }

    public override int GetCost(bool showSellPrice, bool checkWorldEvents)
    {
        float cost = base.GetCost(showSellPrice, checkWorldEvents);

        if (this != null)
        {
            Equipment eq = this as Equipment;
            // The price scales with remaining durability, e.g. a base of 200 at a percent of 0.4
            // gives 80; unbreakable gear keeps its full price.
            cost *= eq.Durability.DurabilityPercent;
        }

        return Utility.RoundToInt(cost);
    }

    public Equipment(string name, string desc, string iconName, ItemType type, List<ItemAttribute> itemAttributes,
        string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isStealable) 
        : base(name, desc, iconName, 1, type, itemAttributes, uId, rare, tags, chanceToLootFromSpecialEnemy, isStealable)
    {
        CanDiscard = true;
    }

    public bool HasResist(ResistType resist)
    {
        return Resists.Contains(resist);
    }

    public bool HasVulnerability(ResistType resist)
    {
        return Vulnerabilities.Contains(resist);
    }

    public bool HasImmunity(ResistType resist)
    {
        return Immunities.Contains(resist);
    }

    public void RepairItem()
    {
        // Only clears the damage taken; the base value is kept and no cost is charged here.
        Durability.DurabilityDmgTracker = 0;
    }

    public override Item getCopy()
    {
        // MemberwiseClone keeps the same Resists, Immunities, Vulnerabilities and ClassRequirement
        // list objects in the copy. Only the generated id and the durability tracker are replaced,
        // and the new tracker has the same base and no damage.
        Equipment copy = (Equipment) MemberwiseClone();
        copy.generatedUniqueId = ShortGuid.NewGuid();
        copy.Durability = new DurabilityOnItem();
        copy.Durability.SetBaseDurability(Durability.GetBaseDurability());

        return copy;
    }

    public virtual int GetStatModifier(CharacterEnums.CharacterStats stat)
    {
        return 0;
    }

    /// <summary>
    /// Rounds the float modifier for MOV, SPD or EVA; any other sub-stat gives 0. Subclasses can
    /// override this.
    /// </summary>
    public virtual int GetSubStatModifier(CharacterEnums.CharacterSubStats subStat)
    {
        switch (subStat)
        {
            case CharacterEnums.CharacterSubStats.MOV:
                return Utility.RoundToInt(MoveMod);
            case CharacterEnums.CharacterSubStats.SPD:
                return Utility.RoundToInt(Speed);
            case CharacterEnums.CharacterSubStats.EVA:
                return Utility.RoundToInt(EvasionMod);
        }

        return 0;
    }

    public bool TakeDamage(float dmg)
    {
        // Damage keeps adding up past Durability; CurrentDurability clamps at 0, and RepairItem
        // resets it.
        Durability.DurabilityDmgTracker += dmg;

        return false;
    }

    public Item GetBrokenDownItemComponents()
    {
        int num = 1;
        string brokenComponents = TurnIntoThisWhenBroken;
        // TurnIntoThisWhenBroken may be "name:count", e.g. "ore:3" yields three of ore. Without a
        // colon the count is 1. Only the first two colon-separated parts are used, and int.Parse
        // throws if the count isn't a number.
        if (brokenComponents.Contains(":"))
        {
            String[] components = brokenComponents.Split(':');
            num = int.Parse(components[1]);
            brokenComponents = components[0];
        }

        Item brokenDownItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem(brokenComponents);
        brokenDownItem.itenCount = num;
        return brokenDownItem;
    }


    /// <summary>
    /// Takes the gear and puts it on the broken items array for PartyManager
    /// </summary>
    public void DestroyItem(BaseClass bc)
    {
        // if we're not in combat
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            // Broken gear is recorded only on the world map; in any other state nothing is added.
            PartyManager.BrokenGear newBrokenGear = new PartyManager.BrokenGear();
            newBrokenGear.BC = bc;
            newBrokenGear.Gear = this;
            PartyManager.Instance.BrokenItems.Add(newBrokenGear);
        }
    }

    /// <summary>
    /// Compares gear being evaluated with the character's equipped gear of same type. Shows change either positively or negatively.
    /// </summary>
    public virtual string GetFormattedDetailsText(Equipment comparison = null)
    {
        // Returns an empty string here; subclasses build the comparison text.
        return "";
    }

    public override void SaveData(ES2Writer writer)
    {
        // The base fields come first, then durability, the modifiers, each list preceded by its
        // count, the break-into id, class requirements, and repair fields. LoadData must read in
        // exactly this order.
        base.SaveData(writer);
        
        Durability.SaveData(writer);
        
        writer.Write(EvasionMod);
        writer.Write(MoveMod);
        writer.Write(Speed);
        writer.Write(FittingCost);

        writer.Write(Resists.Count);
        foreach(ResistType resist in Resists)
        {
            writer.Write(resist);
        }
        writer.Write(Immunities.Count);
        foreach(ResistType resist in Immunities)
        {
            writer.Write(resist);
        }
        writer.Write(Vulnerabilities.Count);
        foreach(ResistType resist in Vulnerabilities)
        {
            writer.Write(resist);
        }
        writer.Write(TurnIntoThisWhenBroken);

        writer.Write(ClassRequirement.Count);
        foreach (string classId in ClassRequirement)
        {
            writer.Write(classId);
        }

        writer.Write(RepairMat);
        writer.Write(RepairMatCount);
        writer.Write(RepairScrapCount);
        writer.Write(RepairCoin);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        
        // A fresh tracker is created so a loaded item never shares one with another instance.
        Durability = new DurabilityOnItem();
        Durability.LoadData(reader);
        
        EvasionMod = reader.Read<float>();
        MoveMod = reader.Read<float>();
        Speed = reader.Read<float>();
        FittingCost = reader.Read<float>();

        Resists = new List<ResistType>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            Resists.Add(reader.Read<ResistType>());
        }
        Immunities = new List<ResistType>();
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            Immunities.Add(reader.Read<ResistType>());
        }
        Vulnerabilities = new List<ResistType>();
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            Vulnerabilities.Add(reader.Read<ResistType>());
        }

        TurnIntoThisWhenBroken = reader.Read<string>();
        
        ClassRequirement = new List<string>();
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            ClassRequirement.Add(reader.Read<string>());
        }

        // Older saves lack the four repair fields, so the version check keeps the reader aligned
        // with what was written.
        if (SaveLoadManager.Instance.CurSaveFileHeader.VersionNum >= Boot.AddedRepairItemsBuildNumber)
        {
            RepairMat = reader.Read<string>();
            RepairMatCount = reader.Read<int>();
            RepairScrapCount = reader.Read<int>();
            RepairCoin = reader.Read<int>();
        }
        else
        {
            //grab them from the master library
            Equipment itemBase = DynamicDataManager.Instance.LootManager.GetCopyOfItem(uniqueID) as Equipment;
            // Repair fields and mCost come from the library copy that matches uniqueID. Damage is
            // also cleared, so an item from an older save loads fully repaired.
            RepairMat = itemBase.RepairMat;
            RepairMatCount = itemBase.RepairMatCount;
            RepairScrapCount = itemBase.RepairScrapCount;
            RepairCoin = itemBase.RepairCoin;
            mCost = itemBase.mCost;
            Durability.DurabilityDmgTracker = 0;
        }
    }

    public class DurabilityOnItem
    {
        /// <summary>
        /// A value of -1 means the gear can't break; CanBreak checks for it.
        /// </summary>
        private float BaseDurability = 100;

        /// <summary>
        /// Total damage taken so far; it is compared against the scaled Durability, not the base.
        /// </summary>
        public float DurabilityDmgTracker = 0;

        public bool CanBreak => BaseDurability != -1;

        /// <summary>
        /// Base value times the guild upgrade multiplier, truncated to a whole number, e.g. 90 ×
        /// 1.15 = 103.5 gives 103.
        /// </summary>
        public float Durability => (int)(BaseDurability * GuildManager.Instance.Upgrades.GetDurabilityIncrease());

        public string DurabilityDisplay
        {
            get
            {
                // Unbreakable gear shows "---"; gear at 0 is wrapped in red rich-text tags.
                if (!CanBreak) // we never break
                {
                    return "---";
                }
                if (CurrentDurability > 0)
                {
                    return "" + CurrentDurability + "/" + Durability;
                }

                return "<color=red>" + CurrentDurability + "/" + Durability + "</color>";
            }
        }

        // our durabilityDmgTracker captures our recorded dmg
        public float CurrentDurability => !CanBreak ? 1 : Mathf.Round(Mathf.Max(0, Durability - DurabilityDmgTracker));
        /// <summary>
        /// Current over scaled maximum, e.g. Durability 125 with 50 damage gives 75 / 125 = 0.6;
        /// unbreakable gear reports 1.
        /// </summary>
        public float DurabilityPercent => !CanBreak ? 1 : CurrentDurability / Durability;
        /// <summary>
        /// Passing -1 makes the gear unbreakable.
        /// </summary>
        public void SetBaseDurability(float num)
        {
            BaseDurability = num;
        }

        public float GetBaseDurability()
        {
            return BaseDurability;
        }

        public void SaveData(ES2Writer writer)
        {
            // Base first, then damage; LoadData reads them back in the same order.
            writer.Write(BaseDurability);
            writer.Write(DurabilityDmgTracker);
        }

        public void LoadData(ES2Reader reader)
        {
            BaseDurability = reader.Read<float>();
            DurabilityDmgTracker = reader.Read<float>();
        }
    }
}
