/*
 * A two-step dash and strike. The player first picks a free cell near an enemy (FirstCell), then
 * an enemy adjacent to that cell. Until areWeDone is set, each MiscCallback moves the caster to
 * FirstCell and replays the channel animation. Once DealDamage lands a channel hit and sets
 * areWeDone, MiscCallback switches to the "Attack3" finisher. DealDamage hits nextTarget if one is
 * set, otherwise the unit on the targeted cell. DoSkill resets all of this state for each cast.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AbilityFistsOfFury : PlayerSkill {
    /// <summary>
    /// The finisher's follow-up target. Null means the finisher hits the unit on the targeted cell.
    /// </summary>
    BaseClass nextTarget;
    /// <summary>
    /// False on the first movement callback, so the dash effect and sound appear only from the
    /// second one on.
    /// </summary>
    bool ShowTrace;
    /// <summary>
    /// Set by DealDamage after a channel hit lands, and switches MiscCallback to the finisher
    /// branch.
    /// </summary>
    bool areWeDone;

    /// <summary>
    /// Played and then overwritten with FModEvents.Count by OnPlayAudio. It is set again per cast
    /// and per phase.
    /// </summary>
    FModEvents SoundFx = FModEvents.GrapplerFistsOfFuryDashSound;
    public AbilityFistsOfFury(BaseClass c) : base(c) {
        IdName = "FistsOfFury";
        mResourceSkillAnimation = "Channel1";

        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
        Requires2Cells = true;

        SkillBarInfoType = InfoBarDetailEnum.SelectDestination;

        ShowGhostOnHexHighlight = true;
    }

    public override void PostInit() {
        base.PostInit();
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1.0f);

        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);

        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.15f);

        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);

        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

    }

    public override void MiscCallback() {
        base.MiscCallback();

        if (areWeDone) {
            SoundFx = FModEvents.GrapplerFistsOfFuryPalmStrike;
            mResourceSkillAnimation = "Attack3";
            // The channel flag is cleared before the Attack3 animation plays.
            Caster.SetAnimBool("Channel1", false, true);
            DoAnimation();
            if (nextTarget != null) {
                // Faces from FirstCell toward the follow-up target.
                Caster.StageObject.SetFacing(FirstCell.transform.position.x < nextTarget.StageObject.transform.position.x);
            }
        } else {
            FModSounds.Instance.PlayOneShot(FModEvents.GrapplerFistsOfFuryPunches);
            if (ShowTrace) {
                FModSounds.Instance.PlayOneShot(FModEvents.GrapplerFistsOfFuryDashSound);
                var g = GameObject.Instantiate(Caster.StageObject.EffectPrefabs[1]);
                g.transform.position = Caster.StageObject.transform.position;
                g.transform.localScale = new Vector3(Caster.StageObject.IsFacingRight ? 1 : -1, 1, 1);
            }
            ShowTrace = true;
            // Moves the caster to the chosen destination, then faces the targeted cell.
            Caster.StageObject.MoveToNewLocationGradually(FirstCell);
            Caster.StageObject.SetFacing(FirstCell.transform.position.x < mLastCellTargetted.transform.position.x);
            DoAnimation();
        }
    }

    protected override void DealDamage(float attackStrength) {
        // Uses nextTarget if one is set, otherwise the unit on the targeted cell.
        var target = (nextTarget == null) ? mLastCellTargetted.Unit : nextTarget.StageObject;
        if (target != null && !CheckForBlockOrDodge(target.CharacterClass)) {
            float dmg = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
            bool critted = false;
            if (_CheckForCrit(mLastUser, target.CharacterClass)) {
                critted = true;
                dmg = GetCritDamageAmount(dmg);
            }

            target.CharacterClass.TakeDamage(this, mDamageType, dmg * 1, mLastUser, critted);

            // Only channel-phase hits choose a follow-up and end the channel. Finisher hits use
            // "Attack3" and skip this block.
            if (mResourceSkillAnimation.StartsWith("Channel")) {
                if (!target.CharacterClass.IsAlive && CheckForUpgrade(0, 1)) {
                    BaseClass probableTarget = null;
                    // Starting at 1 limits candidates to living enemies within distance 1 of the
                    // caster, excluding the original target. Because of the <=, a tie goes to the
                    // later enemy in GetEnemies order.
                    int distanceToClosest = 1;
                    foreach (var enemy in CombatEngineTIO.Instance.GetEnemies()) {
                        if (enemy.IsAlive) {
                            if (enemy.StageObject.Cell != null && enemy != mLastTarget.CharacterClass) {
                                var distanceToCaster = enemy.StageObject.Cell.GetDistance(mLastUser.StageObject.Cell);
                                if (distanceToCaster <= distanceToClosest) {
                                    distanceToClosest = distanceToCaster;
                                    probableTarget = enemy;
                                }
                            }
                        }
                    }
                    nextTarget = probableTarget;
                } else {
                    nextTarget = null;
                }
                // Reached only when the hit was not blocked or dodged. Otherwise areWeDone stays
                // false and the finisher does not start from this call.
                areWeDone = true;
            }
        } else {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SoundFx = FModEvents.GrapplerFistsOfFuryDashSound;
        areWeDone = false;
        ShowTrace = false;
        nextTarget = null;
        mResourceSkillAnimation = "Channel1";

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false) {
        var list = base.GetTargettedCells(targetCell, castingCell);
        if (showDamagePreview) {
            if (targetCell.Unit != null) {
                var potentialDmg = EstimatePotentialDamageFromAttack(targetCell, castingCell);
                // The preview shows twice the single-hit estimate.
                targetCell.Unit.CharacterClass.UpdateDamagePreview(potentialDmg * 2);
            }
        }
        return list;
    }

    public override List<Cell> GetTargettableCells(Unit unit) {
        List<Cell> listie = new List<Cell>();
        // A set FirstCell means the destination is already chosen, so this is the enemy-selection
        // step.
        if (FirstCell != null) {
            CombatEngineTIO.Instance.SkillBarUiObject.UpdateInfoBar(InfoBarDetailEnum.SelectTarget);
            listie = FirstCell.GetValidCellNeighboursWithUnits();
            // Allies are removed, so only non-ally units next to the destination can be chosen.
            listie.RemoveAll(d => d.Unit.CharacterClass.IsGoodGuy);
            CanTargetEmptyCell = CanOnlyTargetEmptyCell = false;
        } else {
            CanTargetEmptyCell = CanOnlyTargetEmptyCell = true;
            // Free cells within range 1, or range 2 with slot (0,0).
            listie.AddRange(CombatEngineTIO.Instance.CellGrid.GetCellsInRange(mLastUser.StageObject.Cell, CheckForUpgrade(0, 0) ? 2 : 1).Where(d => d.IsTaken == false));
            for (int i = 0; i < listie.Count; i++) {
                // Keeps only cells with at least one adjacent non-ally unit. The i-- makes up for
                // the shift caused by RemoveAt.
                if (listie[i].GetValidCellNeighboursWithUnits().Where(d => d.Unit.CharacterClass.IsGoodGuy == false).ToList().Count == 0) {
                    listie.RemoveAt(i--);
                }
            }
        }
        return listie;
    }

    public override void OnPlayAudio() {
        FModSounds.Instance.PlayOneShot(SoundFx);
        // The sound is replaced after playing, so later calls play Count until SoundFx is set
        // again.
        SoundFx = FModEvents.Count;
    }
}
