/*
 * Derived stat such as HP, speed, attack or evasion. HP, spirit, focus, speed, move and sprint
 * keep a stored value in mValue, while the rest start from the owning character's
 * GetSubStatValBasedOn with 0. GetValueFromCoreStats then applies trait, vision, rest and
 * situational adjustments for each stat. BaseValue adds gear to that result, the base class
 * applies timed modifiers, and CalculatedValue adds injuries last; TraitModifierValue reports what
 * traits alone change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CharacterEnums;

public class SubStatObject : CharacterStatObject
{
    /// <summary>
    /// Injury types requested from InjuriesManager; the switch in InjuryModifierValue matches each
    /// returned effect against this stat.
    /// </summary>
    private static InjuryEffectEnum[] InjuryEnumList = new InjuryEffectEnum[] {
        InjuryEffectEnum.SubStatPercReduction,
        InjuryEffectEnum.SubStatReduction,
        InjuryEffectEnum.SubStatReductionAfterRoundsOfCombat,
        InjuryEffectEnum.CritChanceReduced,
        InjuryEffectEnum.CritDamageReduced
    };

    /// <summary>
    /// Stored amount for the pooled and movement stats; the computed stats do not read it.
    /// </summary>
    private float mValue; //backing field

    public CharacterSubStats StatEnum { get; private set; }

    public SubStatObject(float maxStat, string name, string shortName, BaseClass c, CharacterSubStats enumName)
        : base(maxStat, name, shortName, c)
    {
        // HP gets no lower-cap flag and SPD no upper-cap flag; SaveData writes both flags.
        switch (enumName)
        {
            case CharacterSubStats.HP:
                mHasMin = false;
                break;
            case CharacterSubStats.SPD:
                mHasMax = false;
                break;

        }
        StatEnum = enumName;
    }

    // Injuries have a negative effect, used getter for fluidity
    public override float InjuryModifierValue
    {
        get
        {
            float value = 0;
            List<InjuryEffectReasonObject> list = InjuriesManager.Instance.HandleLogic(InjuryEnumList, mCharacter);
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i].InjuryEffect.TypeEnum)
                {
                    case InjuryEffectEnum.CritChanceReduced:
                        if (StatEnum == CharacterSubStats.CRIT_CHANCE)
                        {
                            // The amount is a fraction turned into points: 0.2 becomes 20 off crit
                            // chance.
                            float temp = list[i].InjuryEffect.Amount * 100;
                            value -= temp;
                        }                     
                        break;
                    case InjuryEffectEnum.CritDamageReduced:
                        if (StatEnum == CharacterSubStats.CRIT_DAMAGE)
                        {
                            float temp = list[i].InjuryEffect.Amount * 100;
                            value -= temp;
                        }
                        break;
                    case InjuryEffectEnum.SubStatReduction:
                        if (StatEnum.ToString() == list[i].InjuryEffect.Attribute)
                        {
                            value -= list[i].InjuryEffect.Amount;
                        }
                        break;
                    case InjuryEffectEnum.SubStatReductionAfterRoundsOfCombat:
                        //subtract every certain rounds of combat
                        if (StatEnum.ToString() == list[i].InjuryEffect.Attribute)
                        {
                            // floor(round / SecondaryAmount) × Amount, capped at TertiaryAmount:
                            // round 5, Secondary 2, Amount 3, Tertiary 10 gives 2 × 3 = 6.
                            float numSubtracts = mCharacter.CurrentCombatRound / list[i].InjuryEffect.SecondaryAmount;
                            value -= Mathf.Min(list[i].InjuryEffect.TertiaryAmount, list[i].InjuryEffect.Amount * Mathf.Floor(numSubtracts));
                        }
                        break;
                    case InjuryEffectEnum.SubStatPercReduction:
                        if (StatEnum.ToString() == list[i].InjuryEffect.Attribute)
                        {
                            // Subtracts the fraction as points instead of scaling the value: 0.15
                            // takes 15 off, whatever the stat's size.
                            float temp = list[i].InjuryEffect.Amount * 100;
                            value -= temp;
                        }
                        break;
                    case InjuryEffectEnum.UnableToSprint:
                        // Returns 0 for the whole modifier at once, so reductions summed before or
                        // after this entry are dropped while the round is within Amount.
                        if (mCharacter.CurrentCombatRound <= list[i].InjuryEffect.Amount)
                        {
                            return 0;
                        }
                        break;
                }
            }
            return value;
        }
    }

    // Gears modify value, used getter for fluidity
    public override float GearModifierValue
    {
        get
        {
            // Gear is also added inside the BaseValue getter, so this hook only reports that
            // share.
            return mCharacter.Gear.GetSubStatModifier(StatEnum);
        }
    }

    /// <summary>
    /// The difference between the value with and without traits; the ATK rest and fatigue factors
    /// appear in both and cancel. ATK 50 with Reckless gives 60 − 50 = 10.
    /// </summary>
    public override float TraitModifierValue
    {
        get
        {
            return GetValueFromCoreStats(true) - GetValueFromCoreStats(false);
        }
    }

    /// <summary>
    /// For computed stats mValue is not read: the getter returns the traited value plus gear,
    /// floored at 0. The setter stores only for the listed enums; for any other stat, setting has
    /// no effect.
    /// </summary>
    public override float BaseValue
    {
        get
        {
            return Mathf.Max(0, GetValueFromCoreStats(true) + mCharacter.Gear.GetSubStatModifier(StatEnum));
        }
        set
        {
            switch (StatEnum)
            {
                case CharacterSubStats.SPD:
                    // Speed has no upper bound, so only negatives are clamped.
                    mHasMax = false;
                    mValue = Mathf.Max(0, value);
                    break;
                case CharacterSubStats.HP:
                case CharacterSubStats.SPIRIT:
                case CharacterSubStats.MOV:
                case CharacterSubStats.SPRINT:
                case CharacterSubStats.FOCUS:
                    // Clamped to [0, MaxStat]: 120 with MaxStat 100 stores 100, and -5 stores 0.
                    mValue = Mathf.Min(MaxStat, Mathf.Max(0, value));
                    break;
            }
        }
    }

    /// <summary>
    /// BaseValue, which already includes gear, goes through the timed modifiers and then injuries
    /// are added; MOV is held at 1 and every other stat at 0. Base move 3 with injury -5 gives -2,
    /// which is raised to 1.
    /// </summary>
    public override float CalculatedValue
    {
        get
        {
            float calc = base.CalculatedValue;
            calc += InjuryModifierValue;

            switch (StatEnum)
            {
                case CharacterSubStats.MOV:
                    calc = Mathf.Max(1, calc);
                    break;

            }
            return Mathf.Max(0,calc);
        }
    }

    /// <summary>
    /// With useTraits false the trait branches are skipped, which is the baseline
    /// TraitModifierValue compares against; checks outside those branches, such as the dungeon
    /// sprint block or the ATK rest and fatigue factors, apply either way.
    /// </summary>
    public float GetValueFromCoreStats(bool useTraits = true)
    {
        // modifiers based of off this
        switch (StatEnum)
        {
            case CharacterSubStats.SPD:
                // Speed is the only computed stat that passes mValue into the character's formula;
                // the others pass 0.
                float total = mCharacter.GetSubStatValBasedOn(CharacterSubStats.SPD, mValue);

                // Traits
                if (useTraits)
                {
                    // Multipliers stack: Hasty plus Nimble turns 100 into 121, and all three give
                    // 100 × 0.9 × 1.1 × 1.1 = 108.9.
                    if (mCharacter.HasTrait(CharacterTrait.Sluggish))
                    {
                        total = total * 0.9f;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Hasty))
                    {
                        total = total * 1.1f;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Nimble))
                    {
                        total = total * 1.1f;
                    }
                }
                return total;

            case CharacterSubStats.MOV:
                float value = mValue;
                // Traits
                if (useTraits)
                {
                    if (mCharacter.HasTrait(CharacterTrait.ShortStature))
                    {
                        value--;
                    }
                    // Looks at neighbouring cells for a unit whose class has IsGoodGuy set;
                    // finding one gives -1 and finding none gives +1. The check is skipped when
                    // the character has no stage object or cell.
                    if (mCharacter.HasTrait(CharacterTrait.LoneWolf) && mCharacter.StageObject != null && mCharacter.StageObject.Cell != null)
                    {
                        bool hasNeighbor = false;
                        foreach (Cell neighbor in mCharacter.StageObject.Cell.GetValidCellNeighbours())
                        {
                            if (neighbor.Unit != null && neighbor.Unit.CharacterClass.IsGoodGuy)
                            {
                                hasNeighbor = true;
                                break;
                            }
                        }
                        //neighbor own side = 1 less, not neighbor = 1 more
                        value += hasNeighbor ? -1 : 1;
                    }
                }
                // Move 1 with ShortStature and an adjacent IsGoodGuy unit reaches -1, which is
                // raised to 1 before rounding.
                return Utility.RoundToInt(Mathf.Max(1, value)); // cap at 1

            // The dungeon check runs before the useTraits test, so both the traited and untraited
            // values drop to 0 while the walk time mod or the character's per-turn block is set.
            case CharacterSubStats.SPRINT:
                //cant sprint if during exploration you want to rest
                if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON &&
                    TioDungeons.Instance != null && (TioDungeons.Instance.MapManager.DungeonTime.HasTimeMod(TimePartyModEnum.WALK_DONT_RUN)
                    || mCharacter.PreventSprintThisTurn))
                {
                    return 0;
                }

                float sprintValue = mValue;
                // Traits
                if (useTraits)
                {
                    // Injuries
                    if (mCharacter.PreventMovingInCombat)
                    {
                        // This check sits inside the traits branch, so the untraited value keeps
                        // the stored sprint count.
                        return 0; //guys are unable to move if they are prevented from combat
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Asthmatic))
                    {
                        sprintValue -= 1;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Swift))
                    {
                        sprintValue++;
                    }
                }
                // Floored at 0, not 1: sprint 1 with Asthmatic gives 0.
                return Utility.RoundToInt(Mathf.Max(0, sprintValue)); // cap at 0, Can sprint 0 times but still move

            case CharacterSubStats.HP:
            case CharacterSubStats.SPIRIT:
            case CharacterSubStats.FOCUS:
                // Pooled stats return the rounded stored value with no traits applied.
                return Utility.RoundToInt(mValue);

            case CharacterSubStats.ACCURACY:
                float acc = mCharacter.GetSubStatValBasedOn(CharacterSubStats.ACCURACY, 0);

                //traits
                if (useTraits)
                {
                    if (mCharacter.HasTrait(CharacterTrait.HeavyHanded))
                    {
                        // The flat penalty comes before the multipliers: base 50 with HeavyHanded
                        // and Blind gives (50 − 10) × 0.4 = 16.
                        acc -= 10;
                    }
                    
                    //vision
                    if (mCharacter.HasTrait(CharacterTrait.HeightenedSenses))
                    {
                        // Only the first matching vision trait applies, checked in the order
                        // HeightenedSenses, Blind, EyeLoss.
                        acc = acc * 1.1f;
                    }
                    else if (mCharacter.HasTrait(CharacterTrait.Blind))
                    {
                        acc = acc * 0.4f;
                    }
                    else if (mCharacter.HasTrait(CharacterTrait.EyeLoss))
                    { //only 1 eye (first one is lost)
                        acc = acc * 0.9f;
                    }
                    // TunnelVision and Coordinated each multiply on top of the vision result.
                    if (mCharacter.HasTrait(CharacterTrait.TunnelVision))
                    {
                        acc = acc*1.1f;
                    }
                    //limb
                    if (mCharacter.HasTrait(CharacterTrait.Coordinated))
                    {
                        acc = acc * 1.1f;
                    }
                }

                return acc;

            case CharacterSubStats.ATK:
                float atk = mCharacter.GetSubStatValBasedOn(CharacterSubStats.ATK, 0);

                // Traits
                if (useTraits)
                {
                    if (mCharacter.HasTrait(CharacterTrait.Reckless))
                    {
                        atk = atk * 1.2f;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Evasive))
                    {
                        atk = atk * 0.9f;
                    }
                    // The test is <= 0.5, so exactly half HP also triggers the bonus.
                    if (mCharacter.HasTrait(CharacterTrait.SurvivalInstinct) && mCharacter.GetCurStatPercent(CharacterSubStats.HP) <= 0.5f)
                    {
                        atk = atk * 1.15f;
                    }

                    // Same neighbour test as MOV, here scaling attack by 0.9 or 1.1.
                    if (mCharacter.HasTrait(CharacterTrait.LoneWolf) && mCharacter.StageObject !=null && mCharacter.StageObject.Cell != null)
                    {
                        bool hasNeighbor = false;

                        foreach (Cell neighbor in mCharacter.StageObject.Cell.GetValidCellNeighbours())
                        {
                            if (neighbor.Unit != null && neighbor.Unit.CharacterClass.IsGoodGuy)
                            {
                                hasNeighbor = true;
                                break;
                            }
                        }
                        //neighbor own side = less, not neighbor = more
                        atk = atk * (hasNeighbor ? 0.9f : 1.1f);
                    }
                }

                // Rest and fatigue sit outside the traits branch, so they apply even when
                // useTraits is false: a rested 100 becomes 105, and a fatigued 100 becomes 90.
                if (mCharacter.AreWeRested(false))
                {
                    atk = atk * 1.05f;
                }
                if (mCharacter.FatigueDays > 0)
                {
                    atk = atk * 0.9f;
                }

                return atk;

            case CharacterSubStats.CRIT_CHANCE:
                float criticalChance = mCharacter.GetSubStatValBasedOn(CharacterSubStats.CRIT_CHANCE, 0);

                if (useTraits)
                {
                    if (mCharacter.HasTrait(CharacterTrait.Hasty))
                    {
                        criticalChance *= 0.9f;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.KeenEye) && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive)
                    {
                        // Adds NumRounds, at most 15, and only while combat is active in the
                        // dungeon.
                        criticalChance += Mathf.Min(15, CombatEngineTIO.Instance.NumRounds);
                    }
                    if (mCharacter.HasTrait(CharacterTrait.CorneredBeast) && mCharacter.StageObject != null && mCharacter.StageObject.IsFlanked)
                    {
                        criticalChance += 10;
                    }
                }
                return criticalChance;

            case CharacterSubStats.CRIT_DAMAGE:
                float criticalDamage = mCharacter.GetSubStatValBasedOn(CharacterSubStats.CRIT_DAMAGE, 0);

                // Traits
                if (useTraits)
                {
                    if (mCharacter.HasTrait(CharacterTrait.HeavyHanded))
                    {
                        // Order matters: 100 with HeavyHanded and Anemic gives (100 + 30) × 0.9 =
                        // 117.
                        criticalDamage += 30;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Anemic))
                    {
                        criticalDamage *= 0.9f;
                    }
                }
                return criticalDamage;

            case CharacterSubStats.DEF:
                float defense = mCharacter.GetSubStatValBasedOn(CharacterSubStats.DEF, 0);

                // Traits
                if (useTraits)
                {
                    // Flat adjustments, so their order does not change the result: Frail, Reckless
                    // and Fortitude together give -15.
                    if (mCharacter.HasTrait(CharacterTrait.Frail))
                    {
                        defense -= 20;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Reckless))
                    {
                        defense -= 5;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Fortitude))
                    {
                        defense += 10;
                    }
                }
                return defense;

            case CharacterSubStats.EVA:
                float eva = mCharacter.GetSubStatValBasedOn(CharacterSubStats.EVA, 0);

                // Traits
                if (useTraits) {
                    if (mCharacter.HasTrait(CharacterTrait.Evasive))
                    {
                        // Adds 10% of the current value, the same as multiplying by 1.1.
                        eva += (eva * 0.1f);
                    }
                    if (mCharacter.HasTrait(CharacterTrait.ShortStature))
                    {
                        eva = eva * 1.1f;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.Giant))
                    {
                        eva = eva * 0.9f;
                    }
                    //vision
                    if (mCharacter.HasTrait(CharacterTrait.HeightenedSenses))
                    {
                        eva = eva * 1.1f;
                    }
                    else if (mCharacter.HasTrait(CharacterTrait.Blind))
                    {
                        eva = eva * 0.4f;
                    }
                    else if (mCharacter.HasTrait(CharacterTrait.EyeLoss))
                    { //only 1 eye (first one is lost)
                        eva = eva * 0.9f;
                    }

                    if (mCharacter.HasTrait(CharacterTrait.SurvivalInstinct) && mCharacter.GetCurStatPercent(CharacterSubStats.HP) <= 0.5f)
                    {
                        eva = eva * 1.15f;
                    }

                    // Runs last in the trait branch, so staggering zeroes evasion whatever the
                    // other traits gave; with useTraits false the stagger is not applied.
                    if (mCharacter.HasDebuff(ResistType.STAGGERED)) //cant dodge when staggered
                    {
                        eva = 0;
                    }

                }

                return eva;


            case CharacterSubStats.PER:
                float per = mCharacter.GetSubStatValBasedOn(CharacterSubStats.PER, 0);

                // Traits
                if (useTraits) {
                    if (mCharacter.HasTrait(CharacterTrait.EagleEyes))
                    {
                        per = per * 1.1f;
                    }
                    //ear
                    if (mCharacter.HasTrait(CharacterTrait.Deaf))
                    {
                        // Deaf takes priority over EarLoss, so only one ear penalty applies.
                        per = per * 0.5f;
                    }
                    else if (mCharacter.HasTrait(CharacterTrait.EarLoss))
                    {
                        per = per * 0.9f;
                    }

                    //vision
                    if (mCharacter.HasTrait(CharacterTrait.HeightenedSenses))
                    {
                        per = per * 1.1f;
                    }
                    else if (mCharacter.HasTrait(CharacterTrait.Blind))
                    {
                        per = per * 0.4f;
                    }
                    else if (mCharacter.HasTrait(CharacterTrait.EyeLoss))
                    { //only 1 eye (first one is lost)
                        per = per * 0.9f;
                    }
                    if (mCharacter.HasTrait(CharacterTrait.TunnelVision))
                    {
                        // TunnelVision lowers perception here but raises accuracy.
                        per = per * 0.9f;
                    }
                }
                return per;

            default:
                // Any stat enum without a case logs an error and yields 0.
                Debug.LogError("Trying to get a sub stat value that isn't being calculated anywhere! This is really bad!");
                return 0;
        }
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        writer.Write(mValue);
        writer.Write(StatEnum);
    }

    public override void LoadData(ES2Reader reader)
    {
        // Reads in the order SaveData wrote: base fields first, then the stored value, then the
        // stat enum.
        base.LoadData(reader);
        mValue = reader.Read<float>();
        StatEnum = reader.Read<CharacterSubStats>();
    }
}
