/*
 * Builds a fixed twelve-node upgrade tree for each skill. Queries are answered by summing the
 * Amount of unlocked nodes that have a given effect. Charges are tracked in CurrentUsesRemaining
 * against MaxUses, where -1 means unlimited and turns off charge bookkeeping. UseSkill and
 * OnAbilitySuccess call into the PlayerSkill's custom-effect handlers. SaveData and LoadData
 * persist only the base charges, the remaining charges and each node's unlocked flag, keyed by
 * "tier_index".
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

/// <summary>
/// The upgrade tree and charges of a PlayerSkill. Tiers hold 2, 4, 4 and 2 nodes; node i of tier 0 leads to
/// nodes 2i and 2i+1 of tier 1, node j of tier 1 to node j of tier 2, node j of tier 2 to node j/2 of tier 3.
/// Unlocked nodes add charges, damage, range or duration to the skill, or a custom effect the skill tests by name.
/// </summary>
public class SkillUpgradeData
{
    /// <summary>
    /// The link loop in the constructor hard-codes 4 iterations and index / 2, so changing these
    /// counts means changing that loop as well.
    /// </summary>
    private static readonly int[] NODES_PER_TIER = { 2, 4, 4, 2 };

    public Dictionary<string, AbilityUpgradeTierObject> AllUpgrades = new Dictionary<string, AbilityUpgradeTierObject>();
    /// <summary>
    /// Stays -1 until SetMaxUses or LoadData sets it. It also stays -1 for unlimited skills,
    /// because MaxUses returns -1 for them.
    /// </summary>
    public int CurrentUsesRemaining = -1;

    private int mBaseMaxUses = -1;
    private readonly BaseClass mCharacter;
    private readonly PlayerSkill mSkill;

    /// <summary>
    /// With a null character and skill, ClassName and AbilityId fall back to empty strings, so the
    /// localization terms leave those parts out.
    /// </summary>
    public SkillUpgradeData() : this(null, null)
    {
    }

    public SkillUpgradeData(BaseClass character, PlayerSkill skill)
    {
        mCharacter = character;
        mSkill = skill;
        for (int tier = 0; tier < NODES_PER_TIER.Length; tier++)
        {
            for (int index = 0; index < NODES_PER_TIER[tier]; index++)
            {
                AllUpgrades[Key(tier, index)] = new AbilityUpgradeTierObject(this, tier, index);
            }
        }
        // Example for index 3: tier 0 node 1 links to tier 1 node 3, then tier 2 node 3, then tier
        // 3 node 1. Each pair is linked exactly once, so tier-0 and tier-3 nodes end with two
        // links each and no duplicates.
        for (int index = 0; index < 4; index++)
        {
            Link(GetUpgrade(0, index / 2), GetUpgrade(1, index));
            Link(GetUpgrade(1, index), GetUpgrade(2, index));
            Link(GetUpgrade(2, index), GetUpgrade(3, index / 2));
        }
    }

    public string ClassName { get { return mCharacter != null ? mCharacter.ClassName : ""; } }
    public string AbilityId { get { return mSkill != null ? mSkill.IdName : ""; } }

    private static string Key(int tier, int index)
    {
        // Keys look like "2_3". SaveData writes them and LoadData matches them, so this format is
        // part of the save layout.
        return tier + "_" + index;
    }

    private static void Link(AbilityUpgradeTierObject prev, AbilityUpgradeTierObject next)
    {
        prev.NextNodes.Add(next);
        next.PrevNodes.Add(prev);
    }

    public AbilityUpgradeTierObject GetUpgrade(int tier, int index)
    {
        AbilityUpgradeTierObject upgrade;
        if (AllUpgrades.TryGetValue(Key(tier, index), out upgrade))
        {
            return upgrade;
        }
        UnityEngine.Debug.LogError("No ability upgrade at tier " + tier + " index " + index);
        // The fallback node is not added to AllUpgrades, so no query, tooltip or save ever sees
        // it.
        return new AbilityUpgradeTierObject(this, tier, index);
    }

    private IEnumerable<AbilityUpgradeTierObject> Unlocked(AbilityUpgradeEffectEnum effect)
    {
        return AllUpgrades.Values.Where(u => u.IsUnlocked && u.Effect == effect);
    }

    /// <summary>1 plus the number of unlocked upgrades.</summary>
    public int RankNumber
    {
        // For example, three unlocked nodes give rank 4; with nothing unlocked the rank is 1.
        get { return 1 + AllUpgrades.Values.Count(u => u.IsUnlocked); }
    }

    /// <summary>Charges per rest, -1 when the skill is not limited.</summary>
    public int MaxUses
    {
        get
        {
            if (mBaseMaxUses == -1)
            {
                return -1;
            }
            // Example: base 2 with unlocked charge nodes of Amount 1 and 0.5 gives 2 + (int)1.5 =
            // 3. The float sum is truncated once, after adding; range and duration truncate the
            // same way.
            return mBaseMaxUses + (int)Unlocked(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE).Sum(u => u.Amount);
        }
    }

    public int RangeUpgrades
    {
        get { return (int)Unlocked(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE).Sum(u => u.Amount); }
    }

    public float GetAdditionalDamagePercent()
    {
        // Returned as an untruncated float sum, unlike the charge, range and duration totals.
        return Unlocked(AbilityUpgradeEffectEnum.USER_MODIFY_DMG).Sum(u => u.Amount);
    }

    public int GetAdditionalDuration()
    {
        return (int)Unlocked(AbilityUpgradeEffectEnum.USER_MODIFY_DURATION).Sum(u => u.Amount);
    }

    public bool CustomUpgradeCheck(string customEffect)
    {
        // Matches by name on any unlocked node, whatever its Effect. An empty name matches any
        // unlocked node that never got a custom effect.
        return AllUpgrades.Values.Any(u => u.IsUnlocked && u.CustomEffect == customEffect);
    }

    public void SetMaxUses(int charges)
    {
        mBaseMaxUses = charges;
        // Refills to the new maximum, including unlocked charge bonuses. Passing -1 makes the
        // skill unlimited and sets CurrentUsesRemaining to -1.
        CurrentUsesRemaining = MaxUses;
    }

    public void ResetUses()
    {
        CurrentUsesRemaining = MaxUses;
    }

    public void GiveNumUses(int num)
    {
        if (MaxUses == -1)
        {
            return;
        }
        // Capped at MaxUses: with a maximum of 3 and 2 remaining, giving 5 leaves 3.
        CurrentUsesRemaining = UnityEngine.Mathf.Min(MaxUses, CurrentUsesRemaining + num);
    }

    /// <summary>Spends a charge and runs the custom "on use" effects of the unlocked upgrades.</summary>
    public void UseSkill(BaseClass user, PlayerSkill skill)
    {
        if (MaxUses != -1)
        {
            // Stops at 0 rather than going negative; nothing here refuses a use when no charges
            // remain.
            CurrentUsesRemaining = UnityEngine.Mathf.Max(0, CurrentUsesRemaining - 1);
        }
        // ToList runs the filter once, before any custom handler runs.
        foreach (AbilityUpgradeTierObject upgrade in Unlocked(AbilityUpgradeEffectEnum.CUSTOM).ToList())
        {
            if (upgrade.CustomEffect != "")
            {
                skill.OnAbilityUsed_HandleCustomUpgradeEffect(upgrade.CustomEffect);
            }
        }
    }

    /// <summary>The ability hit the target: apply the timed stat upgrades and the custom "on success" effects.</summary>
    public void OnAbilitySuccess(BaseClass user, BaseClass target, Cell targetCell, PlayerSkill skill)
    {
        // Charge, range, damage and duration effects have no case here; they are read through the
        // summing members instead.
        foreach (AbilityUpgradeTierObject upgrade in AllUpgrades.Values.Where(u => u.IsUnlocked).ToList())
        {
            switch (upgrade.Effect)
            {
                case AbilityUpgradeEffectEnum.USER_MODIFY_EVASION:
                    // Evasion and movement pass Amount truncated to int as the second StatMod
                    // argument. The target defense mod passes it unchanged as the third, float
                    // argument.
                    user.AddSubStatMod(CharacterEnums.CharacterSubStats.EVA, new StatMod(upgrade.RoundsToLast, (int)upgrade.Amount, 0f));
                    break;
                case AbilityUpgradeEffectEnum.USER_MODIFY_MOV:
                    user.AddSubStatMod(CharacterEnums.CharacterSubStats.MOV, new StatMod(upgrade.RoundsToLast, (int)upgrade.Amount, 0f));
                    break;
                case AbilityUpgradeEffectEnum.TARGET_MODIFY_DEF:
                    // With no target the defense change is skipped, but the user-side effects of
                    // other nodes still apply.
                    if (target != null)
                    {
                        target.AddSubStatMod(CharacterEnums.CharacterSubStats.DEF, new StatMod(upgrade.RoundsToLast, 0, upgrade.Amount));
                    }
                    break;
                case AbilityUpgradeEffectEnum.CUSTOM:
                    if (upgrade.CustomEffect != "")
                    {
                        skill.OnAbilitySuccess_HandleCustomUpgradeEffect(upgrade.CustomEffect);
                    }
                    break;
            }
        }
    }

    /// <summary>Text added to the skill's description: the tooltip of each unlocked upgrade.</summary>
    public string GetTooltipString()
    {
        string text = "";
        foreach (AbilityUpgradeTierObject upgrade in AllUpgrades.Values.Where(u => u.IsUnlocked))
        {
            // The text begins with a newline when any node is unlocked, and is empty when none is.
            text += "\n" + LocalizationManager.GetTranslation(upgrade.Tooltip);
        }
        return text;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(mBaseMaxUses);
        writer.Write(CurrentUsesRemaining);
        // Written so LoadData reads exactly as many key/flag pairs as were saved.
        writer.Write(AllUpgrades.Count);
        foreach (KeyValuePair<string, AbilityUpgradeTierObject> pair in AllUpgrades)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value.IsUnlocked);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // The order must match SaveData. Node effects and amounts are not read here; only the
        // unlocked flags change.
        mBaseMaxUses = reader.Read<int>();
        CurrentUsesRemaining = reader.Read<int>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            string key = reader.Read<string>();
            bool unlocked = reader.Read<bool>();
            // Unknown keys are still read, so the reader stays aligned. Nodes missing from the
            // save keep their current flag.
            if (AllUpgrades.ContainsKey(key))
            {
                AllUpgrades[key].IsUnlocked = unlocked;
            }
        }
    }
}
