/*
 * Summoning skill whose damage step raises enemies instead of dealing damage. It takes the
 * caster's free neighbouring cells in random order and spawns a randomly chosen id from the list
 * on each. Every spawned enemy is registered as the caster's summon, and the callback fires once
 * if at least one rose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Raise Dead: raises some of the given undead on free cells around the caster, then tells the caster (callback).
public class AbilitySummonSkeleton : SimpleSkillWithCallback
{
    public FModEvents Sound
    {
        set { mSound = value; }
    }

    private FModEvents mSound = FModEvents.Count;
    private readonly EnemyIds[] mEnemyIds;
    private readonly int mNumToSummon;
    private readonly Action mOnSummoned;

    public AbilitySummonSkeleton(BaseClass character, EnemyIds[] enemyIds, int numToSummon, Action onSummoned) : base("RaiseDead", character)
    {
        mEnemyIds = enemyIds;
        mNumToSummon = numToSummon;
        mOnSummoned = onSummoned;
        // Range 99 and self-targeting let the caster use it on itself. Crits are off because the
        // overridden damage step only summons.
        InitWeaponAttack(ResistType.NONE, "Raise Dead", "Raises the dead to fight.", 0f, FModEvents.Count, "", 99, "Attack2", null, SkillTypeClassification.SUMMON_UNIT);
        CanTargetSelf = true;
        CanWeCrit = false;
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(mSound);
    }

    protected override void DealDamage(float attackStrength)
    {
        List<Cell> free = mLastUser.StageObject.Cell.GetValidCellNeighboursNotOccupied();
        int summoned = 0;
        // The loop stops at mNumToSummon or when free cells run out. With 3 free cells and
        // mNumToSummon 5, at most 3 rise, and removing each picked cell keeps two summons off one
        // cell.
        while (summoned < mNumToSummon && free.Count > 0)
        {
            int pick = UnityEngine.Random.Range(0, free.Count);
            Cell cell = free[pick];
            free.RemoveAt(pick);
            // The id is drawn for each summon, so the same kind can rise twice. mEnemyIds needs at
            // least one entry whenever a free cell exists.
            BaseClass risen = CombatEngineTIO.Instance.AddEnemyToCurrentEncounter(mEnemyIds[UnityEngine.Random.Range(0, mEnemyIds.Length)], cell, false);
            // A null spawn still uses up its cell but doesn't count toward the total.
            if (risen != null)
            {
                mLastUser.AddSummon(risen);
                summoned++;
            }
        }
        if (summoned > 0)
        {
            mOnSummoned?.Invoke();
        }
    }
}
