/*
 * Leaps the caster one cell toward the target and strikes it. DoSkill records the caster's
 * neighbour in the target's direction as VacantCell and queues the animation. MiscCallback clears
 * that cell by knocking any occupant back one cell and then moves the caster into it. DealDamage
 * hits mLastTarget. The AI check allows a target only when the grid finds a cell next to it.
 */
using UnityEngine;

public class AbilityChiefLeapingStrike : BaseSkill
{
    /// <summary>
    /// Set on each use in DoSkill; MiscCallback reads it, so DoSkill must run first.
    /// </summary>
    Cell VacantCell;
    public AbilityChiefLeapingStrike(BaseClass c) : base(c)
    {
        Name = "Leaping Strike";
        mResourceSkillIcon = "";
        Description = " ";
        IdName = "LeapingStrike";
        mDamageOnKnockbackCollision = true;
        IsDodgeOrBlockable = false;
        mDamageType = ResistType.SLASHING;
        mDamageStrength = 1.0f;
        mCooldownRounds = 2;
        CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;
        mRange = 3;
        OnHitLandedSound = FModEvents.HitByAxe;
    }

    protected override void DealDamage(float attackStrength)
    {
        // The hit uses mLastTarget rather than looking up the unit on the targeted cell.
        Unit unit = mLastTarget;

        if (unit != null)
        {
            BaseClass targetChar = unit.CharacterClass;
            if (!CheckForBlockOrDodge(targetChar))
            {
                float damage = GetDamageAmount(mLastUser, mDamageStrength);
                bool crit = false;
                if (_CheckForCrit(mLastUser, targetChar, 0))
                {
                    crit = true;
                    damage = GetCritDamageAmount(damage);
                }

                targetChar.TakeDamage(this, mDamageType, damage, mLastUser, crit);
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void MiscCallback()
    {
        base.MiscCallback();

        if(VacantCell == null)
        {
            Debug.LogWarning("Tried to use LeapingStrike but the cell is null");
            return;
        }

        bool willMoveToNewLocation = true;
        // If someone stands in the landing cell, the caster moves only when KnockbackCharacter
        // reports success, so a failed knockback leaves him where he is.
        if (VacantCell.Unit != null)
        {
            willMoveToNewLocation = VacantCell.Unit.KnockbackCharacter(mLastUser.StageObject.Cell, 1);
        }

        if (willMoveToNewLocation)
        {
            mLastUser.StageObject.ForceMoveToNewLocationGradually(VacantCell, 0.2f, false, true, 0f, 0, false, false, false);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // Reassigned on every use, so the animation is Attack1 whatever value was held before.
        mResourceSkillAnimation = "Attack1";
        // VacantCell is the caster's neighbour in the hex direction of the target; e.g. a target
        // three cells straight ahead gives the adjacent cell on that line.
        VacantCell = user.StageObject.Cell.GetCelInDirection(Hexagon.GetHexDirection(user.StageObject.Cell, cell));

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override bool CheckIfCanAiTarget(BaseClass unit)
    {
        // A null result means no cell next to the unit was found from the caster's cell, which
        // rules the unit out for the AI.
        Cell closest = CombatEngineTIO.Instance.CellGrid.GetClosestCellNextToCell(mLastUser.StageObject.Cell, unit.StageObject.Cell, false, true);
        return closest != null;
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.OutlawChiefLeapStrike, mLastUser.StageObject.transform.position);
    }
}
