/*
 * A melee sweep that hits either three cells around the caster toward the chosen neighbour or,
 * with FullSweep, every neighbour. GetTargettedCells decides this area for both the damage pass
 * and the preview. DealDamage rolls block/dodge and crit for each occupied cell and sends empty
 * cells to obstacle damage. Only after all damage does it apply per-hit upgrade effects and
 * knockback. GetIsPushAbility reports a push only without FullSweep, which matches the knockback
 * guard in DealDamage.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityCrescentWave : PlayerSkill {
    public AbilityCrescentWave(BaseClass c) : base(c) {
        IdName = "CrescentWave";
        CanTargetEmptyCell = true;
        mResourceSkillAnimation = "Attack5";

        mToolTipInfo.aoeDetails = "3";
        mToolTipInfo.hexPreviewAnim = "AdjacentLeftOrRight";
        mToolTipInfo.castTimeInfo = "Instant";

        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
    }

    /// <summary>
    /// Returns true only when FullSweep is not owned, the same condition under which DealDamage
    /// knocks targets back.
    /// </summary>
    public override bool GetIsPushAbility(Cell target) {
        if (!UpgradeData.CustomUpgradeCheck("FullSweep")) {
            return true;
        }
        return false;
    }

    public override void PostInit() {
        base.PostInit();
        // Named effects here are read by string in DealDamage and GetTargettedCells.
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_MOV, 1.0f, 1);

        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f, 1);

        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_EVASION, 30f, 1);

        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.TARGET_MODIFY_DEF, 0.7f, 1);

        UpgradeData.GetUpgrade(2, 0).SetEffect("Whiplash");

        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 2).SetEffect("CritIncrease");

        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);
        UpgradeData.GetUpgrade(3, 0).SetEffect("SuperSonic");

        UpgradeData.GetUpgrade(3, 1).SetEffect("FullSweep");

    }

    protected override void DealDamage(float attackStrength) {
        // The area comes from the last targeted cell and the caster's current cell.
        var targetCellList = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
        int numberOfTargetsHit = 0;
        // Knockback distance in cells: 1 by default, 2 with SuperSonic.
        int pushors = 1;
        // Targets that were not blocked or dodged. They are collected so success effects and
        // knockback run only after every target has taken damage.
        var dacs = new List<BaseClass>();

        for (int i = 0; i < targetCellList.Count; i++) {
            var unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targetCellList[i]);
            if (unit != null) {
                var target = unit.CharacterClass;
                if (!CheckForBlockOrDodge(target)) {
                    dacs.Add(target);
                    numberOfTargetsHit++;
                    // Damage and crit are rolled separately for each target.
                    float dmg = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
                    bool critted = false;
                    if (_CheckForCrit(mLastUser, target)) {
                        critted = true;
                        dmg = GetCritDamageAmount(dmg);
                    }
                    target.TakeDamage(this, mDamageType, dmg, mLastUser, critted);
                }
            } else {
                // Empty cells in the area still hit obstacles through the MyHexagon cast.
                DealDamageToObstacles(targetCellList[i] as MyHexagon);
            }
        }

        if (UpgradeData.CustomUpgradeCheck("CritIncrease")) {
            // Adds 10 crit chance for one round per target hit. Example: three hits give +30, and
            // zero hits still add the buff with 0.
            mLastUser.AddBuff(new BuffGenericStatMod(mLastUser, null, 1, numberOfTargetsHit * 10f, "Crit Chance Up", "Increased Crit chance for 1 round", CharacterEnums.CharacterSubStats.CRIT_CHANCE, false, "genericBuff"));
        }

        if (UpgradeData.CustomUpgradeCheck("SuperSonic")) {
            pushors = 2;
        }
        if (dacs.Count > 0) {
            foreach (var dac in dacs) {
				UpgradeData.OnAbilitySuccess(mLastUser, dac, null, this);

				if (!UpgradeData.CustomUpgradeCheck("FullSweep")) {
                    // A target whose KnockbackCharacter call returns false is disabled for one
                    // turn if Whiplash is owned.
                    if (!dac.StageObject.KnockbackCharacter(mLastUser.StageObject.Cell, pushors)) {
                        if (UpgradeData.CustomUpgradeCheck("Whiplash")) {
                            dac.AddDebuff(new DebuffDisabled(dac, null, 1));
                        }
                    }
                }
            }
            // The hit sound plays once per cast, and only if at least one target connected.
            FModSounds.Instance.PlayOneShot(FModEvents.GrapplerCrescentWaveHit);
        }
    }

    public override void OnPlayAudio() {
        FModSounds.Instance.PlayOneShot(FModEvents.GrapplerCrescentWave);
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false) {
        List<Cell> cells = new List<Cell>();
        if (UpgradeData.CustomUpgradeCheck("FullSweep")) {
            cells = castingCell.GetNeighbours();
        } else {
            cells = CellGrid.Get3CellsAroundUserNearTarget(castingCell, targetCell);
        }

        // With upgrade slot (1,0), cells holding allies are dropped, which removes them from both
        // damage and preview.
        if (CheckForUpgrade(1, 0)) {
            cells.RemoveAll((c) => { return c.Unit != null && c.Unit.CharacterClass.IsGoodGuy; });
        }
        if (showDamagePreview) {
            for (int i = 0; i < cells.Count; i++) {
                var cell = cells[i];
                if (cell.Unit != null) {
                    // The estimate for each occupied cell uses the first cell of the list as its
                    // reference cell.
                    var potentialDmg = EstimatePotentialDamageFromAttack(cell, castingCell, 1, cells[0]);
                    cell.Unit.CharacterClass.UpdateDamagePreview(potentialDmg);
                }
            }
        }
        return cells;
    }
    public override List<Cell> GetTargettableCells(Unit unit) {
        // Any valid neighbour of the caster can be chosen, which only sets the sweep direction.
        return unit.Cell.GetValidCellNeighbours();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }
}
