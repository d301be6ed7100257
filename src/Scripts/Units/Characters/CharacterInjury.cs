/*
 * Models body-part injuries read from JSON data. InjuryHitPercJson holds per-part hit chances and
 * injury thresholds. BodyPartInjuryTier wraps one BodyPartInjuryTierJsonObject, scales its heal
 * time by guild-upgrade and difficulty multipliers, and resolves which injury follows it. Each
 * AdvanceDay call may move it to GETTING_WORSE or FINISHED_HEALING. SaveData and LoadData persist
 * the status and day counters through ES2, with the type and tier written ahead of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;


// Manages the chances of various parts of teh body getting injured
// which is modified by the hit damage/stagger
[Serializable]
public class InjuryHitPercJson
{
    public float Head;
    public float LeftArm;
    public float RightArm;
    public float MidSection;
    public float LeftLeg;
    public float RightLeg;
    public float Skull;
    public float LeftEye;
    public float RightEye;
    public float LeftEar;
    public float RightEar;
    public float Nose;
    public float Jaw;
    public float Neck;
    public float Concussion;
    public float Elbow;
    public float Hand;
    public float Shoulder;
    public float Forearm;
    public float RibCage;
    public float Spine;
    public float CollarBone;
    public float Heart;
    public float Groin;
    public float Sternum;
    public float Ankle;
    public float Knee;
    public float Thigh;
    public float Hamstring;

    public float DamageIntakeToCauseInjuryPerc;
    public float ChanceToGetInjuryFromStrongHit;
    public float LacerationChance;
}

public class InjuryEffectReasonObject
{
    public InjuryEffectJsonObject InjuryEffect;
    public BodyPartInjuryTier Location;
}
public class InjuryEffectJsonObject
{
    public string Type;
    public string ID;
    public InjuryEffectEnum TypeEnum;
    /// <summary>
    /// Values the data leaves out stay at -1, and Attribute stays an empty string.
    /// </summary>
    public float Amount = -1;
    public float SecondaryAmount = -1;
    public float TertiaryAmount = -1;
    public string Attribute = "";
    public int AmountInt = -1;
    public int SecondaryAmountInt = -1;
    public int TertiaryAmountInt = -1;
}


public class BodyPartInjuryTier
{
    private BodyPartInjuryTierJsonObject Data;

    public BodyPartLocationEnum TypeEnum => Data.TypeEnum;
    public string Name => Data.Name;
    public int InjuryTier => Data.InjuryTier;
    public string InjuryLabel => Data.InjuryLabel;
    public string Description => Data.Description;
    public InjuryStatus Status;
    public BodyPartLocationEnum NextInjuryEnum { get; protected set; }
    public IList<string> InjuryEffects => Data.Debuffs;
    public int DaysToHeal { get; set; }
    public int NumDaysInjured { get; set; }
    public int DaysUntilInjuryWorsens { get; set; }

    public InjuryLocationCategory InjuryCategory => Data.CategoryEnum;

    public BodyPartInjuryTier(BodyPartInjuryTierJsonObject data)
    {
        Data = data;
        // Example: DaysUntilHealed 10, with an ailment reduction of 0.8 and a recovery multiplier
        // of 1.5, gives 10 × 0.8 × 1.5 = 12 days.
        DaysToHeal = Utility.RoundToInt(data.DaysUntilHealed * GuildManager.Instance.Upgrades.GetAilmentReductionAmount() * SystemsManager.Instance.DifficultyOptions.InjuryRecoverySpeedMultiplier);
        // When the JSON default of -1 is copied here, AdvanceDay skips the worsening branch, and
        // an active injury heals untreated once DaysToHeal reaches 0.
        DaysUntilInjuryWorsens = data.RequireTreatmentBy;
        NumDaysInjured = 0;
        Status = InjuryStatus.ACTIVE;
        NextInjuryEnum = BodyPartLocationEnum.TOTAL;
        if (Data.TraitsAppliedInstantly != null)
        {
            foreach(string s in Data.TraitsAppliedInstantly)
            {

            }
        }
        // A Complication follow-up resolves only for the six laceration types listed. Any other
        // type keeps NextInjuryEnum at TOTAL.
        if(data.NextInjury == "Complication" && Name.Contains("Laceration"))
        {
            switch (TypeEnum)
            {
                case BodyPartLocationEnum.HeadLaceration:
                    NextInjuryEnum = BodyPartLocationEnum.HeadComplication;
                    break;
                case BodyPartLocationEnum.LeftArmLaceration:
                    NextInjuryEnum = BodyPartLocationEnum.LeftArmComplication;
                    break;
                case BodyPartLocationEnum.LeftLegLaceration:
                    NextInjuryEnum = BodyPartLocationEnum.LeftLegComplication;
                    break;
                case BodyPartLocationEnum.MidSectionLaceration:
                    NextInjuryEnum = BodyPartLocationEnum.MidSectionComplication;
                    break;
                case BodyPartLocationEnum.RightArmLaceration:
                    NextInjuryEnum = BodyPartLocationEnum.RightArmComplication;
                    break;
                case BodyPartLocationEnum.RightLegLaceration:
                    NextInjuryEnum = BodyPartLocationEnum.RightLegComplication;
                    break;
            }
        } else if (data.NextInjury != "" && data.NextInjury != "Complication")
        {
            try
            {
                NextInjuryEnum = Utility.GetEnumFromString<BodyPartLocationEnum>(data.NextInjury);
            }catch(Exception)
            {
                Debug.LogWarning("Unable to parse NextInjury = " + data.NextInjury);
            }
        }
    }

    public void BeginTreatment()
    {
        Status = InjuryStatus.IS_BEING_TREATED;
    }

    public void AdvanceDay(int daysToHeal)
    {
        // Heal days drop by the given amount but never below 0. NumDaysInjured rises by one per
        // call whatever the amount.
        DaysToHeal = Mathf.Max(0, DaysToHeal - daysToHeal);
        NumDaysInjured += 1;

        // if untreated injuries are made worse, do it here
        if(Status == InjuryStatus.ACTIVE && DaysUntilInjuryWorsens != -1 && NumDaysInjured > Data.RequireTreatmentBy)
        {
            // A laceration changes status here only at tier 1. A laceration of any other tier
            // stays ACTIVE.
            if (TypeEnum.ToString().Contains("Laceration"))
            {
                if (InjuryTier == 1)
                {
                    // Random.Range on ints excludes 100, so the values 0 to 50 pass. That gives a
                    // 51 in 100 chance that the laceration heals on its own instead of worsening.
                    if (UnityEngine.Random.Range(0, 100) <= 50)
                    {
                        Status = InjuryStatus.FINISHED_HEALING;
                    }
                    else
                    {
                        Status = InjuryStatus.GETTING_WORSE;
                    }
                }
            }
            else
            {
                Status = InjuryStatus.GETTING_WORSE;
            }
        }

        // An injury reaches FINISHED_HEALING here only while being treated, or while active with
        // no deadline, and only once DaysToHeal reaches 0. A GETTING_WORSE injury never finishes
        // in this step.
        if (Status == InjuryStatus.IS_BEING_TREATED || (Status == InjuryStatus.ACTIVE && DaysUntilInjuryWorsens == -1))
        {
            if (DaysToHeal <= 0)
            {
                Status = InjuryStatus.FINISHED_HEALING;
            }
        }

        if (Status == InjuryStatus.GETTING_WORSE)
        {
            foreach (string s in Data.TraitsAppliedIfUntreated)
            {
            }
        }
    }

    public void SaveData(ES2Writer writer)
    {
        // The write order is part of the save format: TypeEnum and InjuryTier come first, then the
        // four values LoadData reads back in the same order.
        writer.Write(TypeEnum);
        writer.Write(InjuryTier);
        writer.Write(DaysToHeal);
        writer.Write(Status);
        writer.Write(NumDaysInjured);
        writer.Write(DaysUntilInjuryWorsens);
    }

    public void LoadData(ES2Reader reader)
    {
        // LoadData does not read TypeEnum or InjuryTier, so the reader must already be past them.
        // The record passed to the constructor supplies those two values.
        DaysToHeal = reader.Read<int>();
        Status = reader.Read<InjuryStatus>();
        NumDaysInjured = reader.Read<int>();
        DaysUntilInjuryWorsens = reader.Read<int>();
    }
}
[System.Serializable]
public class BodyPartInjuryTierJsonObject
{
    public string Name;
    public BodyPartLocationEnum TypeEnum;
    public InjuryLocationCategory CategoryEnum;
    public int InjuryTier;
    public int RequireTreatmentBy = -1;
    public string InjuryLabel;
    public string Description;
    public string[] Debuffs;
    public int DaysUntilHealed;
    public string NextInjury;
    public string[] TraitsAppliedInstantly;
    public string[] TraitsAppliedIfUntreated;

    public string Category;
    public BodyPartInjuryTierJsonObject()
    {
        
    }

    public BodyPartInjuryTierJsonObject(BodyPartInjuryTierJsonObject copy)
    {
        Name = copy.Name;
        InjuryTier = copy.InjuryTier;
        InjuryLabel = copy.InjuryLabel;
        Description = copy.Description;
        // Debuffs shares the source array, while the two trait arrays are copied with ToArray, so
        // both must be non-null in the source.
        Debuffs = copy.Debuffs;
        RequireTreatmentBy = copy.RequireTreatmentBy;
        DaysUntilHealed = copy.DaysUntilHealed;
        NextInjury = copy.NextInjury;
        Category = copy.Category;
        CategoryEnum = copy.CategoryEnum;
        TypeEnum = copy.TypeEnum;
        TraitsAppliedInstantly = copy.TraitsAppliedInstantly.ToArray();
        TraitsAppliedIfUntreated = copy.TraitsAppliedIfUntreated.ToArray();
    }
}
