/*
 * Holds the guild perk tree and renown progression. LoadUpgradeData prepares the category lists
 * and starts _loadPerks, which waits for item art, turns each perks.json row into a
 * GuildPerkUpgrade, groups the rows into one GuildPerkData per perk type, and indexes them by id
 * and category. A perk's current tier is the run of unlocked entries at the start of its list.
 * Renown points map to levels through cumulative thresholds, and each level gained grants a perk
 * point that SpendPerkPoints consumes. The getters turn the current tier's modifier values into
 * gameplay numbers, with defaults when nothing is unlocked, and SaveData and LoadData persist
 * unlock flags, renown and points.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// One tier of a perk, built from one perks.json row. Cost, RequiredRenownLevel and PrerequisiteId
/// gate unlocking in UnlockNextTier, and ModifierValueA to C are the numbers the GuildUpgrades
/// getters read.
/// </summary>
[System.Serializable]
public class GuildPerkUpgrade
{
    public PerkUpgradeType Type;
    public string UniqueId;
    public string PrerequisiteId;
    public int RequiredRenownLevel;
    public float ModifierValueA;
    public float ModifierValueB;
    public float ModifierValueC;
    public string Label = "";
    public string Description = "";
    public int Cost = 1;
    public bool Active = true;
    public bool IsUnlocked;
    public int Tier;
}

/// <summary>
/// All tiers of one PerkUpgradeType, kept in file row order. The list index is the tier number used
/// by CurUpgradeNum; the Tier field plays no part here.
/// </summary>
[System.Serializable]
public class GuildPerkData
{
    public PerkCategory Category;
    public PerkUpgradeType Type;
    public List<GuildPerkUpgrade> Upgrades = new List<GuildPerkUpgrade>();

    /// <summary>
    /// Returns the tier after the current one. Example: with 3 tiers and the first two unlocked,
    /// CurUpgradeNum is 1, so this returns Upgrades[2]; with all three unlocked, 3 &gt;= 3 gives
    /// null.
    /// </summary>
    public GuildPerkUpgrade NextUpgrade
    {
        get
        {
            int newTier = CurUpgradeNum + 1;
            if (newTier >= Upgrades.Count)
            {
                return null;
            }

            return Upgrades[newTier];
        }
    }

    /// <summary>
    /// Returns null when no tier is unlocked, because CurUpgradeNum is then -1.
    /// </summary>
    public GuildPerkUpgrade CurUpgrade
    {
        get
        {
            int newTier = CurUpgradeNum;
            if (newTier != -1)
            {
                return Upgrades[newTier];
            }
            return null;
        }
    }

    /// <summary>
    /// Falls back to the first tier when nothing is unlocked. It needs at least one entry in
    /// Upgrades, otherwise the index throws.
    /// </summary>
    public GuildPerkUpgrade CurUpgradeMin0
    {
        get
        {
            if (CurUpgrade != null)
            {
                return CurUpgrade;
            }
            return Upgrades[0];
        }
    }

    /// <summary>
    /// Counts unlocked entries from the start and stops at the first locked one, so an unlocked
    /// tier after a gap is ignored. Example: flags [true, false, true] give 0; all locked, or an
    /// empty list, give -1.
    /// </summary>
    public int CurUpgradeNum
    {
        get
        {
            int num = -1;
            for (int i = 0; i < Upgrades.Count; i++)
            {
                if (!Upgrades[i].IsUnlocked)
                {
                    break;
                }
                num = i;
            }

            return num;
        }
    }

    public int MaxUpgrades
    {
        get
        {
            return Upgrades.Count;
        }
    }

    public void AddUpgrade(GuildPerkUpgrade upgrade)
    {
        Upgrades.Add(upgrade);
    }

    /// <summary>
    /// Checks four conditions on tier curTier + 1: the tier exists, enough perk points, the renown
    /// level is reached, and the prerequisite is met. It flips IsUnlocked but does not deduct
    /// points; SpendPerkPoints does that afterwards.
    /// </summary>
    public bool UnlockNextTier()
    {
        int curTier = CurUpgradeNum;
        var gu = GuildManager.Instance.Upgrades;
        if (curTier + 1 < Upgrades.Count && 
            gu.PerkPoints >= Upgrades[curTier + 1].Cost && 
            gu.RenownLevel >= Upgrades[curTier + 1].RequiredRenownLevel && 
            gu.HasPerkById(Upgrades[curTier + 1].PrerequisiteId) 
            )
        {
            // NextUpgrade recomputes CurUpgradeNum, which still equals curTier here, so it is the
            // same tier the conditions just checked.
            NextUpgrade.IsUnlocked = true;
            WorldInfo.Instance.RefreshUiInfo();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds one perk point and relocks the highest unlocked tier. At least one tier must be
    /// unlocked, or CurUpgrade is null and the call throws.
    /// </summary>
    public void RemoveCurrentTier()
    {
        GuildManager.Instance.Upgrades.PerkPoints++;
        CurUpgrade.IsUnlocked = false;
        WorldInfo.Instance.RefreshUiInfo();
    }
}

/// <summary>
/// Raw row shape for perks.json. Numeric fields are strings so that blank cells can become 0 in
/// _loadPerks; tier and cost get no blank fallback.
/// </summary>
class PerkDataJson
{
    public string uniqueId = "";
    public string type ="";
    public string prerequisiteId = "";
    public string requiredRenownLevel = "";
    public string valueA = "";
    public string valueB = "";
    public string valueC = "";
    public string label = "";
    public string description = "";
    public string category = "";
    public string tier = "";
    public string cost = "";
    public bool active = true;
}

public class GuildUpgrades
{
    /// <summary>
    /// Changed only by AddRenown and LoadData; RenownPoints exposes it read-only.
    /// </summary>
    private int mRenownPoints;

    /// <summary>
    /// Adds the thresholds cumulatively and counts how many the points reach. Example with the
    /// default list: at 230 points, 100 is reached (level 1), 225 is reached (level 2), and 375 is
    /// not, so the result is 2. The maximum level equals the list length.
    /// </summary>
    public int RenownLevel
    {
        get
        {
            int renownAmount = 0;
            int level = 0;

            for (int i = 0; i < RenownNeededPerLevel.Count; i++)
            {
                renownAmount += RenownNeededPerLevel[i];

                if (RenownPoints < renownAmount)
                {
                    break;
                }
                level++;
            }


            return level;
        }
    }

    /// <summary>
    /// Scales the gain by the difficulty rate before rounding; for example, 50 at a rate of 1.5
    /// adds 75. Comparing the level before and after decides the rewards. Dialogue, sound and the
    /// advisor message fire once per call, even when several levels are gained.
    /// </summary>
    public void AddRenown(int num)
    {
        int startingRenownLevel = RenownLevel;
        float modifiedDifficultyValue = num * SystemsManager.Instance.DifficultyOptions.RenownGainRates;
        mRenownPoints += Utility.RoundToInt(modifiedDifficultyValue);
        if (RenownLevel > startingRenownLevel)
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ON_RENOWN_GAINED, GuildManager.Instance.GetRandomPerson(true));
            DynamicDialogueManager.Instance.PlayDialogue();
			//award perkpoint if we go up 1 lvlRenown level
            int campaignTierMarkAchievedAmount = RenownLevel - startingRenownLevel;
            // Grants one perk point per level crossed. Example: going from 90 to 240 points
            // crosses 100 and 225, so two points are added.
            for (int i = 0; i < campaignTierMarkAchievedAmount; i++)
            {
                PerkPoints++;
            }
    
            FModSounds.Instance.PlayOneShot(FModEvents.GainedRenownPoint);

            // Runs after the points are added, so the subheader is formatted with the updated
            // PerkPoints total.
            TIO.Quests.QuestAndDialogueLoader.Instance.ShowAdvisorMessage(I2.Loc.LocalizationManager.GetTranslation("tio_PerkPointsAdvisorHeader"),
            I2.Loc.LocalizationManager.GetTranslation("tio_PerkPointsAdvisorSubHeader", PerkPoints.ToString()),
            I2.Loc.LocalizationManager.GetTranslation("tio_PerkPointsAdvisorMessage"),
            I2.Loc.LocalizationManager.GetTranslation("tio_PerkPointsAdvisorButtonConfimation"),
            "close",
            I2.Loc.LocalizationManager.GetTranslation("tio_PerkPointsAdvisorButtonUpgrades"),
            "companyUpgrades"
            );

            GuildManager.Instance.CheckForCampaignProgressTier();
        }

        // The UI is refreshed on every call, whether or not the level changed.
        WorldInfo.Instance.RefreshUiInfo();
    }

    public int RenownPoints
    {
        get
        {
            return mRenownPoints;
        }
    }

    /// <summary>
    /// Returns the size of the current level's band, not what remains of it; returns 0 at the
    /// maximum level.
    /// </summary>
    public int NextLevelRenown
    {
        get
        {
            int level = RenownLevel;
            if (level >= RenownNeededPerLevel.Count)
            {
                return 0;
            }

            return RenownNeededPerLevel[level];
        }
    }

    /// <summary>
    /// Returns the points still needed in the current band. Example: at 230 points the level is 2,
    /// the sum of the earlier bands is 225, and band 2 is 150, so 150 - (230 - 225) = 145. At the
    /// maximum level it returns 0.
    /// </summary>
    public int RenownToNextLevel
    {
        get
        {
            int level = RenownLevel;

            int totalRenownPointsTillCurLevel = 0;

            for (int i = 0; i < RenownNeededPerLevel.Count; i++)
            {
                if (i >= level)
                {
                    break;
                }

                totalRenownPointsTillCurLevel += RenownNeededPerLevel[i];
            }

            if (level >= RenownNeededPerLevel.Count)
            {
                return 0;
            }

            return RenownNeededPerLevel[level] - (RenownPoints - totalRenownPointsTillCurLevel);
        }
    }

    public bool SpendPerkPoints(GuildPerkData perk)
    {
        // After a successful unlock, CurUpgrade is the tier just unlocked, so its Cost is charged.
        // UnlockNextTier already checked that PerkPoints covers that cost.
        if( perk.UnlockNextTier())
        {
            PerkPoints -= perk.CurUpgrade.Cost;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keyed by UniqueId. A repeated id replaces the earlier entry here, while both upgrades remain
    /// in their GuildPerkData list.
    /// </summary>
    public Dictionary<string, GuildPerkUpgrade> PerksById = new Dictionary<string, GuildPerkUpgrade>();
    /// <summary>
    /// Holds one GuildPerkData per type, created by the first row of that type.
    /// </summary>
    public Dictionary<PerkUpgradeType, GuildPerkData> Perks = new Dictionary<PerkUpgradeType, GuildPerkData>();
    /// <summary>
    /// Lists per category, created in LoadUpgradeData before any row is read.
    /// </summary>
    public Dictionary<PerkCategory, List<GuildPerkData>> PerksByCategory = new Dictionary<PerkCategory, List<GuildPerkData>>();

    //RENOWN LEVEL STUFF
    //I'm using a list so we can modify this from the inspector
    public List<int> RenownNeededPerLevel = new List<int>() { 100, 125, 150, 200, 250, 250, 250, 300, 300, 300, 300, 300, 300, 300, 300, 300, 300, 350, 350, 350, 350, 350, 350, 350, 400, 400, 400, 400, 400, 500, 500 };

    /// <summary>
    /// Creates lists for the four categories from General up to underlying value 3. It must run
    /// before _loadPerks indexes PerksByCategory. The coroutine finishes later, and completion is
    /// signalled through GuildPerksLoaded rather than on return.
    /// </summary>
    public void LoadUpgradeData()
    {
        for (PerkCategory i = PerkCategory.General; (int)i < 4; i++)
        {
            PerksByCategory[i] = new List<GuildPerkData>();
        }

        SystemsManager.Instance.StartChildCoroutine(_loadPerks());
    }

    /// <summary>
    /// A null, empty or unknown id counts as met, so tiers without a prerequisite pass the check in
    /// UnlockNextTier.
    /// </summary>
    public bool HasPerkById(string id)
    {
        if(id == null || id == "" || !PerksById.ContainsKey(id))
        {
            return true;
        }

        return PerksById[id].IsUnlocked;
    }

    IEnumerator _loadPerks()
    {
        // Yields one frame at a time until the ItemArtLoaded segment is flagged.
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.ItemArtLoaded))
        {
            yield return null;
        }

        // Each element is one JSON object string, deserialized as one perk tier row.
        var resultList = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Guild/perks.json");
        int totalTiers = 0;
        for (int i = 0; i < resultList.Count; i++)
        {
            // Each row is parsed inside its own try, so a bad row is logged and skipped while
            // later rows still load.
            try
            {
                var data = JsonConvert.DeserializeObject<PerkDataJson>(resultList[i]);
                if (data != null)
                {
                    GuildPerkUpgrade upgrade = new GuildPerkUpgrade();
                    upgrade.UniqueId = data.uniqueId;
                    upgrade.Type = Utility.GetEnumFromString<PerkUpgradeType>(data.type);
                    upgrade.PrerequisiteId = data.prerequisiteId;
                    // A blank renown level becomes 0, so that tier has no level gate. The floats
                    // parse with invariant culture, so a decimal point works on any system locale.
                    upgrade.RequiredRenownLevel = data.requiredRenownLevel == "" ? 0 : int.Parse(data.requiredRenownLevel);
                    upgrade.ModifierValueA = data.valueA == "" ? 0 : float.Parse(data.valueA, System.Globalization.CultureInfo.InvariantCulture);
                    upgrade.ModifierValueB = data.valueB == "" ? 0 : float.Parse(data.valueB, System.Globalization.CultureInfo.InvariantCulture);
                    upgrade.ModifierValueC = data.valueC == "" ? 0 : float.Parse(data.valueC, System.Globalization.CultureInfo.InvariantCulture);
                    upgrade.Label = data.label;
                    upgrade.Description = data.description;
                    upgrade.Active = data.active;
                    // Tier and cost have no blank fallback; a blank or non-numeric value throws
                    // and the catch skips the row.
                    upgrade.Tier = int.Parse(data.tier);
                    upgrade.Cost = int.Parse(data.cost);
                    GuildPerkData perkData = null;
                   
                    // Only the first row of a type sets the category; later rows of the same type
                    // reuse that GuildPerkData and their category column is ignored.
                    if(Perks.ContainsKey(upgrade.Type))
                    {
                        perkData = Perks[upgrade.Type];
                    }
                    else
                    {
                        perkData = new GuildPerkData()
                        {
                            Type = upgrade.Type,
                            Category = Utility.GetEnumFromString<PerkCategory>(data.category)
                        };

                        Perks[upgrade.Type] = perkData;
                        PerksByCategory[perkData.Category].Add(perkData);
                    }
                    // Counts every parsed row across all perks; this count is used below to size
                    // the renown table.
                    totalTiers++;

                    PerksById[upgrade.UniqueId] = upgrade;
                    // Upgrades are appended in file order, which defines tier indexes for
                    // CurUpgradeNum.
                    perkData.AddUpgrade(upgrade);
                }

            }
            catch (System.Exception)
            {
                Debug.LogError("Couldn't parse the perks.json file");
            }
        }
        // Pads the thresholds with 500 until there is one per row. Example: the 31 default entries
        // with 40 rows get nine more; with 31 or fewer rows nothing is added.
        for (int i = RenownNeededPerLevel.Count; i < totalTiers;i++)
        {
            RenownNeededPerLevel.Add(500);
        }
        // Marks loading complete even when some rows failed to parse.
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.GuildPerksLoaded);
    }

    /// <summary>
    /// Returns -1 when nothing is unlocked. Unlike the modifier getters, an unloaded type throws
    /// here, and so do the other Perks[...] lookups below.
    /// </summary>
    public int WhatTierPerkUnlocked(PerkUpgradeType perk)
    {
        return Perks[perk].CurUpgradeNum;
    }

    /// <summary>
    /// Returns 0 both for an unknown type and for no unlocked tier, so callers treat 0 as "no
    /// perk". A tier whose value really is 0 looks the same.
    /// </summary>
    float GetModifierValue_A_ForPerk(PerkUpgradeType type)
    {
        GuildPerkData perkData = null;
        Perks.TryGetValue(type, out perkData);
        if (perkData != null && perkData.CurUpgrade != null)
        {
            return perkData.CurUpgrade.ModifierValueA;
        }

        return 0;
    }

    float GetModifierValue_B_ForPerk(PerkUpgradeType type)
    {
        GuildPerkData perkData = null;
        Perks.TryGetValue(type, out perkData);
        if (perkData != null && perkData.CurUpgrade != null)
        {
            return perkData.CurUpgrade.ModifierValueB;
        }

        return 0;
    }

    float GetModifierValue_C_ForPerk(PerkUpgradeType type)
    {
        GuildPerkData perkData = null;
        Perks.TryGetValue(type, out perkData);
        if (perkData != null && perkData.CurUpgrade != null)
        {
            return perkData.CurUpgrade.ModifierValueC;
        }

        return 0;
    }

    public static int UNLOCK_NOBLE_QUEST_LV = 4;

    public float GetOverworldDangerDetectionChance()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.Outriders);
    }

    //Horsemanship
    public static float BASE_HORSE_SPEED = 1600.0f;
    /// <summary>
    /// Example: base 1600 with an event multiplier of 1 and a HorseTraining A value of 0.25 gives
    /// 1600 + 400 = 2000; when overencumbered, this halves to 1000.
    /// </summary>
    public float GetHorseSpeed()
    {
        float speedMod = GuildManager.Instance.AreWeOverencumbered() ? 0.5f : 1;

        float worldEventMultipliedTogether = BASE_HORSE_SPEED * GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum.TravelSpeedChange);
        return (worldEventMultipliedTogether + worldEventMultipliedTogether * GetModifierValue_A_ForPerk(PerkUpgradeType.HorseTraining)) * speedMod;
    }

    /// <summary>
    /// Uses fixed distances per tier and ignores the modifier values; tier 2 and above give 62.
    /// Overencumbered halves the result, so tier 0 gives 23.5.
    /// </summary>
    public float GetDistanceWeCanTravelInDay()
    {
        float speedMod = GuildManager.Instance.AreWeOverencumbered() ? 0.5f : 1;
        switch (WhatTierPerkUnlocked(PerkUpgradeType.HorseTraining))
        {
            case -1:
                return 35.0f * speedMod;
            case 0:
                return 47.0f * speedMod;
            case 1:
                return 54.0f * speedMod;
            case 2:
            default:
                return 62.0f * speedMod;
        }
    }

    /// <summary>
    /// Falls back to 1 when the perk contributes 0, so multiplier-style values stay neutral without
    /// the perk. Ailment, durability, bribe, salary and camp fortification use the same pattern.
    /// </summary>
    public float GetFatigueReductionAmount()
    {

        float perkReduction = GetModifierValue_A_ForPerk(PerkUpgradeType.Recovery);
        return perkReduction != 0 ?
            perkReduction : 1;
    }

    public float GetAilmentReductionAmount()
    {
        float perkReduction = GetModifierValue_B_ForPerk(PerkUpgradeType.Recovery) ;
        return perkReduction != 0 ?
            perkReduction : 1;
    }

    /// <summary>
    /// The roster never drops below 8, so a Tents value under 8 has no effect; a value of 10 gives
    /// 10.
    /// </summary>
    public int GetRosterCapacity()
    {
        return Mathf.Max(8, Utility.RoundToInt(GetModifierValue_A_ForPerk(PerkUpgradeType.Tents)));
    }

    public float GetDurabilityIncrease()
    {
        float perkReduction = GetModifierValue_A_ForPerk(PerkUpgradeType.Forging);
        return perkReduction != 0 ?
            perkReduction : 1;
    }

    /// <summary>
    /// Falls back to 3 when the rounded Respite value is 0.
    /// </summary>
    public int GetInnRestFatigueReuductionAmount()
    {
        int perkIncrease= Utility.RoundToInt(GetModifierValue_A_ForPerk(PerkUpgradeType.Respite));

        return perkIncrease == 0 ? 
            3:
            perkIncrease;
    }

    /// <summary>
    /// Base of 3 contracts; the Multitasking value is added on top.
    /// </summary>
    public int GetTotalContractsWeCanTakeOn()
    {
        return 3 + Utility.RoundToInt(GetModifierValue_A_ForPerk(PerkUpgradeType.Multitasking));
    }

    public float GetSalaryCosts()
    {
        var perkMod =  GetModifierValue_A_ForPerk(PerkUpgradeType.Bookkeeping);
        if (perkMod == 0)
        {
            return 1;
        }

        return perkMod;
    }

    public float GetBribeReduction()
    {
        float perkReduction =  GetModifierValue_A_ForPerk( PerkUpgradeType.Bribery);
        return perkReduction != 0 ?
            perkReduction : 1;
    }

    public float GetChanceToBribeIntimidatePursuadeSomeone()
    {
        // The chance starts at 0.5, and the Speechcraft value is added, not multiplied.
        return 0.5f + GetModifierValue_A_ForPerk(PerkUpgradeType.Speechcraft);
    }

    public float GetLoyaltyBonusToNewRecruits()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.Recruiting);
    }

    public float GetLoyaltyModifier()
    {
        // The floor of 1 turns both the no-perk 0 and any value below 1 into 1. The affinity and
        // spirit getters below do the same with B and C.
        return Mathf.Max(1, GetModifierValue_A_ForPerk(PerkUpgradeType.TeamBuilding));
    }
    public float GetAffinityModifier()
    {
        return Mathf.Max(1, GetModifierValue_B_ForPerk(PerkUpgradeType.TeamBuilding));
    }
    public float GetSpiritModifier()
    {
        return Mathf.Max(1, GetModifierValue_C_ForPerk(PerkUpgradeType.TeamBuilding));
    }

    public int GetMerchantUnlockLevel()
    {
        return Perks[PerkUpgradeType.Warehouse].CurUpgradeNum;
    }

    public int GetSatchelSize()
    {
        // There is no base size, so this returns 0 until a SatchelSize tier is unlocked.
        var sizep = GetModifierValue_A_ForPerk(PerkUpgradeType.SatchelSize);
        return Utility.RoundToInt(sizep);
    }

    public int GetSupplyLineLevel()
    {
        return Perks[PerkUpgradeType.SupplyLines].CurUpgradeNum;
    }

    public float GetProvisionReimbursementValue()
    {
        float perkReduction = GetModifierValue_A_ForPerk(PerkUpgradeType.Reimbursement);

        // Reimburses half by default when no Reimbursement tier gives a value.
        return perkReduction != 0 ?
            perkReduction : 0.5f;
    }

    public float GetMerchantProvisionDiscount()
    {
        // A discount of 0.2 gives a price factor of 0.8; without the perk the factor is 1.
        return 1 -  GetModifierValue_A_ForPerk(PerkUpgradeType.Discount);
    }

    public int ExtendedCampAmount()
    {
        // The cast truncates: 1.9 becomes 1.
        return (int)GetModifierValue_A_ForPerk(PerkUpgradeType.ExtendedCamp);
    }

    public int CampingInjuryStabilizationLevel()
    {
        return Perks[PerkUpgradeType.InjuryStabilization].CurUpgradeNum;
    }

    public float GetCampFortificationValue()
    {
        float campFortfication = GetModifierValue_A_ForPerk(PerkUpgradeType.CampFortification);

        return campFortfication == 0 ?
            1 : campFortfication;
    }

    public float GetCombatPreparationsValue()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.CombatPreparations);
    }

    public float GetAmbushChanceIncrease()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.AmbushTactics);
    }

    public float GetScoutingPerceptionBonus()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.ScoutingAccuracy);
    }

    public int GetScoutingDistance()
    {
        // Base scouting distance of 2, plus the rounded perk value.
        return 2 + Utility.RoundToInt(GetModifierValue_A_ForPerk(PerkUpgradeType.ScoutingDistance));
    }

    public float GetDetectAmbushBonus()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.AmbushAvoidance);
    }

    public float GetBonusCarryingCapacity()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.DraftHorse);
    }

    public bool IsBattlemasterTeachUnlocked()
    {
        // Becomes true once tier 0 is unlocked; the other Is...Unlocked checks follow the same
        // rule.
        return Perks[PerkUpgradeType.Teach].CurUpgrade != null;
    }

    public bool IsBattlemasterDisciplineUnlocked()
    {
        return Perks[PerkUpgradeType.Discipline].CurUpgrade != null;
    }

    public bool IsBattlemasterRespecUnlocked()
    {
        return Perks[PerkUpgradeType.Respec].CurUpgrade != null;
    }

    public int GetBonusTraitsUnlockedFromNewRecruits()
    {
        return Utility.RoundToInt(GetModifierValue_A_ForPerk(PerkUpgradeType.Assessment));
    }

    public int GetNumAdditionalRecruitsFromHubs()
    {
        return Utility.RoundToInt(GetModifierValue_A_ForPerk(PerkUpgradeType.EyeForTalent));
    }

    public float GetXpEarnedModifier()
    {
        // Returns 1 plus the perk value, so 0.1 gives 1.1 and no perk gives 1; the other task time
        // and rate modifiers below work the same way.
        return 1 + GetModifierValue_A_ForPerk(PerkUpgradeType.Battlemaster);
    }

    public float GetBattlemasterTaskTimeModifier()
    {
        return 1 + GetModifierValue_A_ForPerk(PerkUpgradeType.TrainingGrounds);
    }

    public bool IsEmissaryFactionRelationsUnlocked()
    {
        return Perks[PerkUpgradeType.FactionRelations].CurUpgrade != null;
    }

    public bool IsEmissaryCityRelationsUnlocked()
    {
        return Perks[PerkUpgradeType.CityRelations].CurUpgrade != null;
    }

    public float GetBonusRenownEarned()
    {
        return GetModifierValue_A_ForPerk(PerkUpgradeType.Renowned);
    }

    public bool IsEmissaryNobleMissionsUnlocked()
    {
        return Perks[PerkUpgradeType.NobleMissions].CurUpgrade != null;
    }

    public float GetFactionRepEarnedModifier()
    {
        return 1 + GetModifierValue_A_ForPerk(PerkUpgradeType.Emissary);
    }

    public float GetEmissaryTaskTimeModifier()
    {
        return 1 + GetModifierValue_A_ForPerk(PerkUpgradeType.CarrierPigeons);
    }

    public bool IsSpymasterUncoverPlotsUnlocked()
    {
        return Perks[PerkUpgradeType.UncoverPlots].CurUpgrade != null;
    }

    public bool IsSpymasterDisruptRelationsUnlocked()
    {
        return Perks[PerkUpgradeType.DisruptRelations].CurUpgrade != null;
    }

    public bool IsSpymasterNefariousPlottingUnlocked()
    {
        return Perks[PerkUpgradeType.NefariousPlotting].CurUpgrade != null;
    }

    public bool IsSpymasterMinorPlottingUnlocked()
    {
        return Perks[PerkUpgradeType.MinorPlotting].CurUpgrade != null;
    }

    public float GetSpymasterTaskTimeModifier()
    {
        return 1 + GetModifierValue_A_ForPerk(PerkUpgradeType.SpyNetworks);
    }

    public float GetRumorFoundChanceModifier()
    {
        return 1 + GetModifierValue_A_ForPerk(PerkUpgradeType.Spymaster);
    }

    public BountySeverity GetBountyPayoffLevel()
    {
        // The only tier lookup that checks for the key first. Tier 0 gives MEDIUM, tier 1 gives
        // HIGH, and any other tier number, including -1, gives LIGHT.
        if (Perks.ContainsKey(PerkUpgradeType.BountyPayoffLevel))
        {
            switch (Perks[PerkUpgradeType.BountyPayoffLevel].CurUpgradeNum)
            {
                case 0:
                    return BountySeverity.MEDIUM;
                case 1:
                    return BountySeverity.HIGH;
            }
        }
        return BountySeverity.LIGHT;
    }

    /// <summary>
    /// Writes the count, then one (id, unlocked) pair per upgrade, then renown and perk points;
    /// LoadData must read in exactly this order.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(PerksById.Keys.Count);
        foreach (var v in PerksById.Values)
        {
            writer.Write(v.UniqueId);
            writer.Write(v.IsUnlocked);
        }
        writer.Write(RenownPoints);
        writer.Write(PerkPoints);
    }

    public void LoadData(ES2Reader reader)
    {
        // Pairs whose id is no longer loaded are still read and dropped, which keeps the reader
        // aligned for the totals that follow.
        int c = reader.Read<int>();
        for(int i =0; i<c;i++)
        {
            string uid = reader.Read<string>();
            bool isUnlocked = reader.Read<bool>();
            GuildPerkUpgrade savedUpgrade;
            if (PerksById.TryGetValue(uid, out savedUpgrade))
            {
                savedUpgrade.IsUnlocked = isUnlocked;
            }
        }
        //auto unlock the first set of upgrades in alcohemy tab
        foreach(var perk in PerksByCategory[PerkCategory.Alchemy])
        {
            foreach(var upgrade in perk.Upgrades)
            {
                // Uses the Tier field, not the list position. Because this runs after the saved
                // flags are applied, it overrides a saved false for these upgrades.
                if(upgrade.Tier == 0)
                {
                    upgrade.IsUnlocked = true;
                }
            }
        }
        // Renown is assigned directly, bypassing AddRenown, so loading grants no perk points and
        // plays no dialogue.
        mRenownPoints = reader.Read<int>();
        PerkPoints = reader.Read<int>();

        WorldInfo.Instance.RefreshUiInfo();
    }

    /// <summary>
    /// Changed by AddRenown, SpendPerkPoints, RemoveCurrentTier and LoadData; UnlockNextTier reads
    /// it to gate unlocks.
    /// </summary>
    public int PerkPoints = 0;
}
