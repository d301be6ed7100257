/*
 * Dashes the caster three cells left or right and burns each unit whose cell it enters along the
 * way. DoSkill uses the chosen cell only to pick the direction. It then computes the destination,
 * subscribes to the cell-entered event and starts the gradual move. The handler damages units on
 * cells the caster enters and knocks them sideways, and it unsubscribes on reaching the
 * destination.
 */
using UnityEngine;

public class AbilityCharionHeatwave : BaseSkill
{
    Cell heatwaveDestination;
    int heatwaveDir;
    public AbilityCharionHeatwave(string idName, BaseClass character) : base(character)
    {
        IdName = idName;
        Name = "Heatwave";
        mResourceSkillIcon = "";
        Description = "";
        CanTargetEmptyCell = true;
        mCanOnlyTargetEmptyCell = true;
        mDamageType = ResistType.FIRE;
        mDamageStrength = 2.7f;
        CanWeCrit = false;
        mCooldownRounds = 3;
        mResourceSkillAnimation = "Attack3";
        IsMovementTypeAbility = true;
        PanToTargetOnUse = false;
        ShowTargettingOnCell = false;
        CanTargetAlly = true;
        CanTargetEmptyCell = true;
        CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;
        mRange = 2;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.01f);

        // Direction 3 is used when the target lies to the right of the caster on x, otherwise 0;
        // e.g. caster at x 2 and target at x 4 gives 3, and equal x gives 0.
        heatwaveDir = (cell.transform.position.x > user.StageObject.Cell.transform.position.x) ? 3 : 0;
        // The destination is three steps from the caster whatever cell was chosen.
        heatwaveDestination = user.StageObject.Cell.GetCelInDirection(heatwaveDir).GetCelInDirection(heatwaveDir).GetCelInDirection(heatwaveDir);

        EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
        user.StageObject.MoveToNewLocationGradually(heatwaveDestination, .65f, false, true, .7f);
    }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        // Entries by other units also raise this event, so only the caster's own moves count.
        if (obj == mLastUser)
        {
            Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
            // The destination check comes before any damage, so a unit on the final cell is not
            // hit and the subscription ends there.
            if (cell == heatwaveDestination)
            {
                EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
                return;
            }
            if (unit != null && !CheckForBlockOrDodge(unit.CharacterClass))
            {
                bool didWeCrit = false;
                float damage = GetDamageAmount(mLastUser, mDamageStrength);

                if (_CheckForCrit(mLastUser, unit.CharacterClass, 0))
                {
                    didWeCrit = true;
                    damage = GetCritDamageAmount(damage);
                }
                unit.CharacterClass.TakeDamage(this, mDamageType, damage, mLastUser, didWeCrit);
                FModSounds.Instance.PlayOneShot(FModEvents.StormcallerCycloneImpact);
                // The knockback uses the caster's current cell as its origin, pushing the unit
                // aside out of the path.
                unit.KnockbackCharacterToTheSide(mLastUser.StageObject.Cell, false, true);
            }
        }
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.CharionBlaze);
    }
}
