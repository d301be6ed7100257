/*
 * Core attribute stat that keeps its own clamped stored value and, on top of the base modifier
 * math, adds age offsets and injury reductions looked up for its owning character, never returning
 * less than 1. Injuries reach this stat either globally or by an exact match between the stat
 * enum's name and the injury's attribute string.
 */
using System.Collections.Generic;
using UnityEngine;
using CharacterEnums;

public class CoreStatObject : CharacterStatObject
{
    private static InjuryEffectEnum[] InjuryEnumList = new InjuryEffectEnum[] {
        InjuryEffectEnum.CoreStatPercReduction,
        InjuryEffectEnum.CoreStatReduction,
        InjuryEffectEnum.CoreStatReductionAfterRoundsOfCombat,
        InjuryEffectEnum.AllCoreStatsReduction
    };

    public CharacterStats StatEnum { get; private set; }

    public CoreStatObject(float maxStat, string name, string shortName, BaseClass c, CharacterStats statEnum)
        : base(maxStat, name, shortName, c)
    {
        StatEnum = statEnum;
    }

    //value based on injuries impact character
    public override float InjuryModifierValue
    {
        get
        {
            float value = 0;
            // Without an InjuriesManager instance no injuries apply and the modifier stays 0.
            if (InjuriesManager.Instance != null)
            {
                List<InjuryEffectReasonObject> list =InjuriesManager.Instance.HandleLogic(InjuryEnumList,mCharacter);
                for (int i = 0; i < list.Count; i++)
                {
                    switch(list[i].InjuryEffect.TypeEnum)
                    {
                        // Applies to every core stat, with no attribute check.
                        case InjuryEffectEnum.AllCoreStatsReduction:
                                value -= list[i].InjuryEffect.Amount;
                            break;
                        case InjuryEffectEnum.CoreStatReduction: 
                            if (StatEnum.ToString() == list[i].InjuryEffect.Attribute)
                            {
                                value -= list[i].InjuryEffect.Amount;
                            }
                            break;
                        case InjuryEffectEnum.CoreStatReductionAfterRoundsOfCombat:
                            if (StatEnum.ToString() == list[i].InjuryEffect.Attribute)
                            {
                                // Subtracts Amount for each full SecondaryAmount rounds, capped at
                                // TertiaryAmount: round 7, Secondary 3, Amount 2, Tertiary 5 gives
                                // floor(7/3) × 2 = 4, under the cap, so 4 is subtracted.
                                float numSubtracts = mCharacter.CurrentCombatRound / list[i].InjuryEffect.SecondaryAmount;
                                value -= Mathf.Min(list[i].InjuryEffect.TertiaryAmount, list[i].InjuryEffect.Amount * Mathf.Floor(numSubtracts));
                            }
                            break;
                    }
                    
                }
            }
            return value;
        }
    }

    public override float AgeModifierValue
    {
        get
        {
            return mCharacter.GetStatAgeOffset(StatEnum);
        }
    }

    public override float GearModifierValue
    {
        get { return 0; }
    }

    public override float TraitModifierValue
    {get { return 0; }}


    /// <summary>
    /// Adds age, injury and gear on top of the modifier result; TraitModifierValue is not part of
    /// it. Base 10 with age -2 and injury -9 gives -1, which is raised to 1.
    /// </summary>
    public override float CalculatedValue
    {
        get
        {
            //base mods
            float calc = base.CalculatedValue;

            //age
            calc += AgeModifierValue;

            //injury
            calc += InjuryModifierValue;

            //gear
            calc += GearModifierValue;

            return Mathf.Max(1, calc); //attributes can't go below 1
        }
    }

    private float mCoreStatValue; //while base value also holds core stat value, need to override the setter, so need to store stat value seperately
    public override float BaseValue
    {
        get
        {
            return mCoreStatValue;
        }
        // Clamps to [0, MaxStat] when both flags are on; turning either flag off skips that side
        // of the clamp.
        set
        {
            float capped = value;
            if (mHasMax)
            {
                capped = Mathf.Min(MaxStat, capped);
            }

            if (mHasMin)
            {
                capped = Mathf.Max(0, capped); //attributes can't go below 0 or above maxAttr
            }
            mCoreStatValue = capped;
        }
    }

    //--save/load--
    public override void SaveData(ES2Writer writer)
    {
        // save base stuff from CharacterStatObject
        base.SaveData(writer);

        // save new stuff
        writer.Write(mCoreStatValue);
        writer.Write(StatEnum);
    }
    public override void LoadData(ES2Reader reader)
    {
        // load base stuff from CharacterStatObject
        base.LoadData(reader);

        // load new stuff
        mCoreStatValue = reader.Read<float>();
        // Reads in the same order SaveData writes; the core value goes straight into the field,
        // replacing what the base load set, with no clamping.
        StatEnum = reader.Read<CharacterStats>();
    }
}
