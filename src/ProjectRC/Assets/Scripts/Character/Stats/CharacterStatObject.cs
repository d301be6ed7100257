/*
 * Holds one character stat: a stored base value capped by a maximum, plus timed modifiers whose
 * flat amounts are added and whose multipliers are applied to give CalculatedValue. Subclasses
 * override BaseValue, CalculatedValue and the injury, age, gear and trait hooks to add their own
 * rules. The owner calls ProcessStartOfTurn and ProcessEndOfTurn to age and expire modifiers, and
 * LoadData reads fields back in the order SaveData wrote them.
 */
using System.Collections.Generic;
using CharacterEnums;


public class CharacterStatObject
{
    //values set when this obj was made
    private float mMaxStat;//ex: 100hp, can heal up to 100 but not more
    public string Name;
    public string ShortName;

    protected BaseClass mCharacter;

    //caps
    protected bool mHasMin = true;
    protected bool mHasMax = true;

    //things that modify the core stat (amount, time left)
    public List<StatMod> StatMods = new List<StatMod>();

    public float MaxStat
    {
        get { return mMaxStat; }
        // Lowering the maximum also clamps BaseValue down through the virtual setter; raising it
        // leaves BaseValue as it was.
        set
        {
            mMaxStat = value;
            BaseValue = UnityEngine.Mathf.Min(mMaxStat, BaseValue);
        }
    }
    /// <summary>
    /// Uses the modified value, not BaseValue; with MaxStat at 0 the float division gives infinity
    /// or NaN rather than throwing.
    /// </summary>
    public float Percent { get { return (float)CalculatedValue / (float)MaxStat; } }

    public CharacterStatObject(float maxStat, string name, string shortName, BaseClass c)
    {
        mCharacter = c;
        // Runs right to left: the virtual BaseValue setter runs first, and in a subclass it runs
        // before that subclass's constructor body; then the MaxStat setter clamps BaseValue to the
        // new maximum.
        MaxStat = BaseValue = maxStat;
        Name = name;
        ShortName = shortName;
    }
    
    public void SetStartingValue(float value)
    {
        // MaxStat is assigned first so that a subclass setter capping at MaxStat accepts the new
        // value.
        BaseValue = MaxStat = value;
    }

    public void ProcessEndOfTurn()
    {
        for (int i = 0; i < StatMods.Count; i++)
        {
            if (StatMods[i].OnEndTurn())
            {
                // The post-decrement keeps the index on the element that slides into the removed
                // slot, so no modifier is skipped.
                StatMods.RemoveAt(i--);
            }
        }
    }

    public void ProcessStartOfTurn()
    {
        for (int i = 0; i < StatMods.Count; i++)
        {
            if (StatMods[i].OnStartTurn())
            {
                StatMods.RemoveAt(i--);
            }
        }
    }

    public virtual float InjuryModifierValue { get { return 0; } }

    public virtual float AgeModifierValue { get { return 0; } }

    public virtual float GearModifierValue { get { return 0; } }

    public virtual float TraitModifierValue { get { return 0; } }


    /// <summary>
    /// Each short-name array matches its full-name array entry for entry (6 core, 13 sub), so one
    /// index selects both forms.
    /// </summary>
    public static string[] CoreStatName = new string[] { "tio_Strength", "tio_Dexterity", "tio_Intelligence"
        , "tio_Charisma", "tio_Constitution", "tio_Wisdom" };

    public static string[] SubStatName = new string[] { "tio_HP", "tio_Defense", "tio_Attack",
        "tio_Speed", "tio_Perception", "tio_Spirit", "tio_Accuracy", "tio_CritChance", "tio_CritDamage"
        , "tio_Move", "tio_Sprint", "tio_Evasion" ,"tio_focus"};

    public static string[] CoreStatNameShort = new string[] { "tio_STR", "tio_DEX", "tio_INT"
        , "tio_CHA", "tio_CON", "tio_WIS" };

    public static string[] SubStatNameShort = new string[] { "tio_HP", "tio_DEF", "tio_ATK",
        "tio_SPD", "tio_PERC", "tio_SPIRIT", "tio_ACC", "tio_CRIT", "tio_CRITDMG"
        , "tio_MOVE", "tio_SPRT", "tio_EVA" ,"tio_FOC"};


    //--save/load--
    public virtual void SaveData(ES2Writer writer)
    {
        writer.Write(mMaxStat);
        writer.Write(Name);
        writer.Write(ShortName);

        writer.Write(mHasMin);
        writer.Write(mHasMax);

        // The owner is saved as its id string and found again through RealmSimManager on load.
        writer.Write(mCharacter.UNIQUE_ID.ToString());
        writer.Write(BaseValue);
    }
    public virtual void LoadData(ES2Reader reader)
    {
        // Restores the field directly, so the MaxStat setter's clamp does not run mid-load;
        // BaseValue is restored last.
        mMaxStat = reader.Read<float>();
        Name = reader.Read<string>();
        ShortName = reader.Read<string>();

        mHasMin = reader.Read<bool>();
        mHasMax = reader.Read<bool>();

        ShortGuid tempUniqueId = new ShortGuid(reader.Read<string>());
        mCharacter = RealmSimManager.Instance.FindCharacter(tempUniqueId);
        BaseValue = reader.Read<float>();
    }

    public virtual float BaseValue { get; set; }

    /// <summary>
    /// Flat amounts are summed and non-zero multipliers multiplied, while zero multipliers are
    /// skipped: base 10 with mods (+2, ×1.5) and (+3, ×0) gives (10 + 5) × 1.5 = 22.5.
    /// </summary>
    public virtual float CalculatedValue
    {
        get
        {
            //get total mods
            float totalModNum = 0;
            for(int i = 0; i < StatMods.Count; i++)
            {
                totalModNum += StatMods[i].ModNumAmount;
            }
            float totalModPercent = 1;
            for(int i = 0; i < StatMods.Count; i++)
            {
                if (StatMods[i].ModPercentAmount != 0)
                {
                    totalModPercent *= StatMods[i].ModPercentAmount;
                }
            }

            //equation
            return (BaseValue + totalModNum) * totalModPercent;
        }
    }
}
