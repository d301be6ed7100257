/*
 * Performs a single-target melee stab for the backstabber, with an optional bleed and a reveal
 * step when the user is hidden. DoSkill reads the bleed flag from the user and starts a coroutine.
 * If the user has vanished, that coroutine reveals him and waits one second before queuing the
 * animation. DealDamage then resolves the hit on the targeted cell. UseVanishSound is set by that
 * coroutine and consumed by OnPlayAudio.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AbilityBackstabberPuncture : BaseSkill
{
    /// <summary>
    /// Captured on each use in DoSkill; while set, a landed hit also applies the bleed debuff.
    /// </summary>
    bool makeThemBleed;
    bool UseVanishSound;
    public AbilityBackstabberPuncture(BaseClass c) : base(c)
    {
        Name = "Puncture";
        mResourceSkillIcon = "";
        Description = " ";
        mDamageType = ResistType.SLASHING;
        mDamageStrength = 1.0f;
        mDamageOnKnockbackCollision = false;
        mResourceSkillAnimation = "Attack0";
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        mRange = 1;
    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);

        // The impale sound plays before the cell is checked, so it is heard even on an empty cell
        // or after a block or dodge.
        FModSounds.Instance.PlayOneShot(FModEvents.SwordImpale);

        if (unit != null)
        {
            BaseClass targetChar = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            if (!CheckForBlockOrDodge(targetChar))
            {
                float damage = GetDamageAmount(mLastUser, mDamageStrength);
                bool crit = false;
                if (_CheckForCrit(mLastUser, targetChar, 0))
                {
                    crit = true;
                    damage = GetCritDamageAmount(damage);
                }

                // The bleed is added before TakeDamage, so it goes on the target before the damage
                // is applied.
                if (makeThemBleed)
                {
                    DebuffBleed db = new DebuffBleed(targetChar, mLastUser, 2);
                    targetChar.AddDebuff(db);
                }


                targetChar.TakeDamage(this, mDamageType, damage, mLastUser, crit);
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // Expects the user to be an OutlawBackstabber; any positive RoundsToAddBleed turns bleed
        // on for this use, e.g. 0 gives none and 1 or more gives it.
        makeThemBleed = (user as OutlawBackstabber).RoundsToAddBleed > 0;

        SystemsManager.Instance.StartChildCoroutine(CheckForVanish());
    }

    IEnumerator CheckForVanish()
    {
        if ((mLastUser as OutlawBackstabber).HasVanished)
        {
            UseVanishSound = true;
            (mLastUser as OutlawBackstabber).ShowHim();
            // The one-second wait gives the reveal time to show before DoAnimation is scheduled;
            // without a vanish, only the 0.1 second delay applies.
            yield return new WaitForSeconds(1f);
        }

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        // After a reveal, the flag is cleared and no swing sound plays for that use; the next use
        // plays it unless it also follows a reveal.
        if (UseVanishSound)
        {
            UseVanishSound = false;
        }
        else
        {
            FModSounds.Instance.PlayOneShot(FModEvents.Count);
        }
        
    }
}
