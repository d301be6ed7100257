/*
 * A two-hit melee that strikes an adjacent target, moves the caster to the cell beyond it, strikes
 * again, then slides the target into the caster's old cell. DealDamage starts a coroutine on
 * SystemsManager so the steps are spaced by waits of 0.3 and 0.4 seconds. casterCell is cleared in
 * DoSkill and set only when the caster actually moves, so the final pull happens only after a
 * successful move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityCripplingForce : PlayerSkill {
    /// <summary>
    /// The caster's cell before the move, used as the target's destination. It stays null when no
    /// landing cell was found.
    /// </summary>
    Cell casterCell;

    public AbilityCripplingForce(BaseClass c) : base(c) {
        IdName = "CripplingForce";

        CanTargetEmptyCell = false;
        mResourceSkillAnimation = "Attack6";

        RequireEmptyCellBehind = true;

        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
    }

    public override void PostInit() {
        base.PostInit();
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
        // The CUSTOM effects at slots (1,0) and (1,2) are checked by position in _doAttack.
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);

        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
    }


    /// <summary>
    /// Always reports a pull, since the target ends up in the caster's former cell.
    /// </summary>
    public override bool GetIsPullAbility(Cell target) {
        return true;
    }

    protected override void DealDamage(float attackStrength) {
        SystemsManager.Instance.StartCoroutine(_doAttack(attackStrength));
    }

    IEnumerator _doAttack(float attackStrength) {
        var foo = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (foo != null && CheckForBlockOrDodge(foo.CharacterClass) == false) {
            float dmg = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
            // Slot (1,0) halves the damage of both hits and disables the target for one turn.
            // Example: 100 becomes 50 per hit.
            if (CheckForUpgrade(1, 0)) {
                dmg *= 0.5f;
                foo.CharacterClass.AddDebuff(new DebuffDisabled(foo.CharacterClass, null, 1));
            }
            if (CheckForUpgrade(1, 2)) {
                foo.CharacterClass.AddDebuff(new DebuffSilence(foo.CharacterClass, null, 1));
            }
            // Crit is rolled once, and the same damage and crit flag are reused for the second
            // hit.
            bool critted = false;
            if (_CheckForCrit(mLastUser, foo.CharacterClass)) {
                critted = true;
                dmg = GetCritDamageAmount(dmg);
            }
            foo.CharacterClass.TakeDamage(this, mDamageType, dmg * 1, mLastUser, critted);

            yield return new WaitForSeconds(0.3f);

            var g = GameObject.Instantiate(Caster.StageObject.EffectPrefabs[0]);
            g.transform.position = Caster.StageObject.transform.position;
            g.transform.localScale = new Vector3(Caster.StageObject.IsFacingRight ? 1 : -1, 1, 1);

            // Stepping once more from the target in the caster-to-target direction gives the cell
            // on the far side of the target.
            var direction = Hexagon.GetHexDirection(Caster.StageObject.Cell, mLastCellTargetted);
            var thirdCell = mLastCellTargetted.GetCelInDirection(direction);

            if (thirdCell != null) {
                // If that cell is invalid or taken, the first free neighbour that is also adjacent
                // to the target is used instead. If none is found, the check below fails and the
                // caster stays put.
                if (!thirdCell.ValidHexInCombat || thirdCell.IsTaken) {
                    var list = thirdCell.GetValidCellNeighbours();
                    foreach (var c in list) {
                        if (c.GetDistance(mLastCellTargetted) == 1 && c.IsTaken == false) {
                            thirdCell = c;
                            break;
                        }
                    }
                }
                if (thirdCell.ValidHexInCombat && thirdCell.IsTaken == false) {
                    // The old cell is saved before moving, for the pull at the end.
                    casterCell = Caster.StageObject.Cell;

                    // Occupancy is cleared on the old cell and set on the new one so the grid
                    // matches the caster. The position snaps instantly.
                    Caster.StageObject.Cell.SetOccupiedObject(null);
                    Caster.StageObject.Cell = thirdCell;
                    Caster.StageObject.transform.position = thirdCell.transform.position;
                    thirdCell.SetOccupiedObject(Caster.StageObject);
                    // The caster faces back toward the target after landing.
                    Caster.StageObject.SetFacing(thirdCell.transform.position.x < mLastCellTargetted.transform.position.x);
                }
            }
            yield return new WaitForSeconds(0.4f);

            foo.CharacterClass.TakeDamage(this, mDamageType, dmg * 1, mLastUser, critted);

            if (casterCell != null) {
                // The target is flagged as displaced before its gradual 0.2 second move into the
                // caster's old cell.
                mLastTarget.CharacterClass.StageObject.IsBeingDisplaced = true;
                mLastTarget.CharacterClass.StageObject.MoveToNewLocationGradually(casterCell, 0.2f);
            }
        } else {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
        // Runs on both branches, reporting the caster's cell as entered after any move.
        EventManager.Instance.TriggerOnEnterCombatCellEvent(Caster.StageObject.Cell, Caster);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // Cleared per cast so a cell left over from an earlier cast cannot trigger a pull.
        casterCell = null;

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio() {
        FModSounds.Instance.PlayOneShot(FModEvents.GrapplerCripplingForce);
    }
}
