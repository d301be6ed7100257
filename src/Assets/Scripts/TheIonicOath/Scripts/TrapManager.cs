using System.Collections.Generic;
using CharacterEnums;
using UnityEngine;

/// <summary>
/// The traps of the scripted-event database and the trap the party has met: who it targets, who avoided it,
/// and the disarm / dodge rolls the Yarn commands make. A roll succeeds with 50% plus 10% per point the
/// character's stat exceeds the difficulty (5%..95%).
/// </summary>
public class TrapManager
{
    private const int DODGE_DIFFICULTY = 7;

    public List<TrapObject> Traps = new List<TrapObject>();
    public TrapObject CurrentTrap;
    public List<BaseClass> TargetOfCurrentTrap = new List<BaseClass>();
    public string CachedDodgeStat = "DEX";

    private List<BaseClass> mAvoidedCurrentTrap = new List<BaseClass>();
    private string mDisarmStat = "DEX";
    private int mDisarmDifficulty;

    public void AddTrap(TrapObject trap)
    {
        Traps.Add(trap);
    }

    public void SetCurrentTrap(TrapObject trap)
    {
        CurrentTrap = trap;
        TargetOfCurrentTrap = new List<BaseClass>();
        mAvoidedCurrentTrap = new List<BaseClass>();
    }

    public void AddTargetOfCurrentTrap(BaseClass character)
    {
        if (!TargetOfCurrentTrap.Contains(character))
        {
            TargetOfCurrentTrap.Add(character);
        }
    }

    public void AddAvoidedCurrentTrap(BaseClass character)
    {
        if (!mAvoidedCurrentTrap.Contains(character))
        {
            mAvoidedCurrentTrap.Add(character);
        }
    }

    public void PrepareToDisarmTrap(string stat, int difficulty)
    {
        mDisarmStat = stat;
        mDisarmDifficulty = difficulty;
    }

    private static float GetStat(BaseClass character, string stat)
    {
        return character.GetCurrentCoreStat(Utility.GetEnumFromString<CharacterStats>(stat));
    }

    private static int GetChance(float stat, int difficulty)
    {
        return Mathf.Clamp(50 + Mathf.RoundToInt((stat - difficulty) * 10f), 5, 95);
    }

    public BaseClass GetCharacterBestChanceToDisarmCurTrap(string stat)
    {
        BaseClass best = null;
        foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty(false, false))
        {
            if (best == null || GetStat(character, stat) > GetStat(best, stat))
            {
                best = character;
            }
        }
        return best;
    }

    /// <summary>What the best disarmer says about the odds.</summary>
    public string GetDisarmReactionCurrentTrap(int difficulty)
    {
        BaseClass best = GetCharacterBestChanceToDisarmCurTrap(mDisarmStat);
        if (best == null)
        {
            return "";
        }
        int chance = GetChance(GetStat(best, mDisarmStat), difficulty);
        if (chance >= 75)
        {
            return "I can handle this. (" + chance + "%)";
        }
        if (chance >= 45)
        {
            return "I might be able to do it. (" + chance + "%)";
        }
        return "This looks dangerous... (" + chance + "%)";
    }

    public bool AttemptDisarmTrap()
    {
        BaseClass best = GetCharacterBestChanceToDisarmCurTrap(mDisarmStat);
        return best != null && Random.Range(0, 100) < GetChance(GetStat(best, mDisarmStat), mDisarmDifficulty);
    }

    /// <summary>Every target rolls to dodge; true when all of them got away.</summary>
    public bool AttemptDodgeTrap()
    {
        foreach (BaseClass character in TargetOfCurrentTrap)
        {
            if (Random.Range(0, 100) < GetChance(GetStat(character, CachedDodgeStat), DODGE_DIFFICULTY))
            {
                AddAvoidedCurrentTrap(character);
            }
        }
        return mAvoidedCurrentTrap.Count >= TargetOfCurrentTrap.Count;
    }

    /// <summary>The trap goes off: every target that did not avoid it loses a quarter of its health.</summary>
    public void TriggerCurrentTrap()
    {
        foreach (BaseClass character in TargetOfCurrentTrap)
        {
            if (!mAvoidedCurrentTrap.Contains(character))
            {
                int damage = Mathf.Max(1, Mathf.RoundToInt(character.GetCurrentSubStat(CharacterSubStats.HP) * 0.25f));
                character.ModifyHP(-damage, false);
            }
        }
    }
}
