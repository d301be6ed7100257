/*
 * Restrains one enemy beside the user and vaults the user onto the cell on that enemy's far side.
 * GetTargettableCells accepts an enemy only when that landing cell is valid and free, and
 * GetTargettedCells stores it as SpecialGhostHex for the highlight ghost. DoSkill adds the upgrade
 * buffs and schedules DoAnimation. DealDamage attaches the net, applies DebuffRestrain and, with
 * upgrade (1,2), adds a damage hit. MiscCallback starts _doFlip, which tweens the user and then
 * commits the move on the grid. All of these read the inherited mLastUser and mLastCellTargetted,
 * so they rely on those holding the current cast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityRestrainingOrder : PlayerSkill
{
    public override bool HasAttackPower
    {
        get
        {
            return false;
        }
    }

    public AbilityRestrainingOrder(BaseClass c) : base(c)
    {
        IdName = "RestrainingOrder";
        CanWeCrit = false;
        CanTargetEmptyCell = false;
        mResourceSkillAnimation = "Attack4";
        // Matches the landing-cell test that GetTargettableCells makes on its own.
        RequireEmptyCellBehind = true;
        mToolTipInfo.aoeDetails = "3";
        mToolTipInfo.hexPreviewAnim = "AdjacentLeftOrRight";
        mToolTipInfo.castTimeInfo = "Instant"; 
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
        ShowGhostOnHexHighlight = true;
    }

    public override void PostInit()
    {
        base.PostInit();

        // Upgrade (0,1) is read below to widen reach to two cells, and (1,2) is read to add a
        // damage hit.
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f, 1);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f, 1);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f, 1);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f, 1);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f, 1);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
    }

    protected override void DealDamage(float attackStrength)
    {
        base.DealDamage(attackStrength);

        // Sign for the net's x scale: 1 when the target is level with or right of the user,
        // otherwise -1 to mirror it; e.g. a target at x 5 and a user at x 3 give 1.
        float scale = ((mLastCellTargetted).transform.position.x >= mLastUser.StageObject.Cell.transform.position.x) ? 1f : -1f;

        // The net is spawned at the origin with no parent, so SetParent with worldPositionStays
        // false leaves its local position at zero and it sits on the target's centre transform.
        GameObject netProj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/Objects/NetProjectile.prefab"), Vector3.zero, Quaternion.identity);

        netProj.transform.SetParent(mLastCellTargetted.Unit.CharacterClass.StageObject.GetCenterOfCharacter(), false);
        netProj.transform.localScale = new Vector3(scale, 1f, 1f);

        // The restrain lasts 1 and has no source class.
        mLastCellTargetted.Unit.CharacterClass.AddDebuff(new DebuffRestrain(mLastCellTargetted.Unit.CharacterClass, null, 1));

        // The extra hit only happens with upgrade (1,2), on top of base.DealDamage, and uses the
        // same damage and crit helpers as a normal hit.
        if (CheckForUpgrade(1, 2))
        {
            float value = GetDamageAmount(mLastUser, mDamageStrength);
            bool isCrit = false;

            if (_CheckForCrit(mLastUser, mLastCellTargetted.Unit.CharacterClass))
            {
                isCrit = true;
                value = GetCritDamageAmount(value);
            }

            mLastCellTargetted.Unit.CharacterClass.TakeDamage(this, null, mDamageType, value, mLastUser, isCrit);
        }
    }

    public override void MiscCallback()
    {
        base.MiscCallback();

        // The flip spans many frames, so it runs as a coroutine on SystemsManager rather than
        // inside this callback.
        SystemsManager.Instance.StartChildCoroutine(_doFlip());
    }

    IEnumerator _doFlip()
    {
        // The landing cell is found as in targeting: from the user's cell, past the target.
        Cell nextCell = mLastUser.StageObject.Cell.GetCellBehind(mLastCellTargetted);

        TinyTween.Vector3Tween t = new TinyTween.Vector3Tween();

        Vector3 curPos = mLastUser.StageObject.transform.position;

        // The first leg goes to the midpoint between user and landing cell, because next - (next -
        // user) * 0.5 equals (next + user) / 2; a user at x 0 and a landing cell at x 2 give x 1,
        // reached over 0.5 s.
        t.Start(curPos, nextCell.transform.position - (nextCell.transform.position - mLastUser.StageObject.transform.position) * 0.5f, 0.5f, TinyTween.ScaleFuncs.SineEaseIn);

        while(t.State == TinyTween.TweenState.Running)
        {
            t.Update(Time.deltaTime);
            // Only x and y follow the tween; z is kept from the current transform.
            mLastUser.StageObject.transform.position = new Vector3(t.CurrentValue.x, t.CurrentValue.y, mLastUser.StageObject.transform.position.z);
            yield return null;
        }

        t = new TinyTween.Vector3Tween();

        // The second leg runs from wherever the first one ended to the landing cell, over 0.8 s.
        t.Start(mLastUser.StageObject.transform.position, nextCell.transform.position, 0.8f, TinyTween.ScaleFuncs.SineEaseIn);

        while (t.State == TinyTween.TweenState.Running)
        {
            t.Update(Time.deltaTime);
            mLastUser.StageObject.transform.position = new Vector3(t.CurrentValue.x, t.CurrentValue.y, mLastUser.StageObject.transform.position.z);
            yield return null;
        }

        // Until this call only the transform has moved; this call places the user on the new cell.
        mLastUser.StageObject.AttemptMoveToNewCell(nextCell, false, 0f);
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        List<Cell> returnCells = new List<Cell> { targetCell };

        // The as-cast yields null when the cell is not a MyHexagon, and that value is still added
        // to the returned list.
        SpecialGhostHex = castingCell.GetCellBehind(targetCell) as MyHexagon;

        returnCells.Add(SpecialGhostHex);

        // The damage preview only shows when the extra-hit upgrade is owned and a unit stands on
        // the target.
        if (showDamagePreview && targetCell.Unit != null && CheckForUpgrade(1, 2))
        {
            float dmg = EstimatePotentialDamageFromAttack(targetCell, castingCell, 1f);

            targetCell.Unit.CharacterClass.UpdateDamagePreview(dmg);
        }

        return returnCells;
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HuntressRestrainingOrder);
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        List<Cell> cells = new List<Cell>();

        foreach(BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            int distance = enemy.StageObject.Cell.GetDistance(mLastUser.StageObject.Cell);

            // Reach is 1, or 2 with upgrade (0,1); e.g. an enemy at distance 2 without the upgrade
            // fails both tests and is skipped.
            if (((CheckForUpgrade(0, 1) && distance <= 2) || distance <= 1) && CellGrid.IsAttackableCell(enemy.StageObject.Cell))
            {
                Cell behindCell = mLastUser.StageObject.Cell.GetCellBehind(enemy.StageObject.Cell);

                // The landing cell must exist, be a valid combat hex and be unoccupied, or the
                // enemy is not offered as a target.
                if(behindCell != null && behindCell.ValidHexInCombat && !behindCell.IsTaken)
                {
                    cells.Add(enemy.StageObject.Cell);
                }
            }
        }

        return cells;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        if (CheckForUpgrade((int)EnumAbilityUpgradePath.PATH_A, 0))
        {
            mLastUser.AddBuff(new BuffIgnoreAOO(mLastUser, 1));
        }

        if (CheckForUpgrade((int)EnumAbilityUpgradePath.PATH_B, 0))
        {
            mLastUser.AddBuff(new BuffRestrainingOrder(mLastUser, 1));
        }

        // The animation starts 0.1 s after the base call and the buffs.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }
}
