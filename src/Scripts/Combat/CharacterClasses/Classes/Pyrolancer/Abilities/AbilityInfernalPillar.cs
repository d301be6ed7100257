/*
 * Fires a straight line of explosions from the caster toward the aimed cell, two cells long or
 * three with upgrade (3,1). DealDamage only stores the attack strength and starts
 * DoCascadingExplosions, which spawns one explosion per cell, spaced in time. The damage itself is
 * dealt one cell per AdditionalDamageCallback call, driven by the shared index and hit-count
 * fields. Unless (0,0) is unlocked, each further unit reached in a cast takes 30% less than the
 * one before, and the preview in GetTargettedCells follows the same falloff.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityInfernalPillar : PlayerSkill
{
    /// <summary>
    /// Index into the targeted cells for the next AdditionalDamageCallback. It returns to 0 after
    /// the last cell, together with the hit count below.
    /// </summary>
    int mCurrentDamageTarget = 0;
    /// <summary>
    /// Number of units reached so far this cast, used as the falloff exponent.
    /// </summary>
    int mUnitsDamagedThisCast = 0;
    /// <summary>
    /// Attack strength saved by DealDamage for the callbacks that run later.
    /// </summary>
    float mAttackStrengthOfCurrentAttack = 1.0f;
    public AbilityInfernalPillar(BaseClass c) : base(c)
    {
        IdName = "InfernalPillar";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;

        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;

        mResourceSkillAnimation = "Attack2";

        mToolTipInfo.aoeDetails = "2";
        mToolTipInfo.castTimeInfo = "Instant";
        mToolTipInfo.hexPreviewAnim = "Clockwise";
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);

        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.35f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
    }

    protected override void DealDamage(float attackStrength)
    {
        // With (2,0), the strength is cut to a quarter before it is saved; for example, 1.0
        // becomes 0.25 for every hit of this cast.
        if (CheckForUpgrade(2, 0))
        {
            attackStrength *= 0.25f;
        }

        mAttackStrengthOfCurrentAttack = attackStrength;
        // The coroutine is started through SystemsManager, so DealDamage returns before any
        // explosion appears.
        SystemsManager.Instance.StartChildCoroutine(DoCascadingExplosions());
    }

    IEnumerator DoCascadingExplosions()
    {
        yield return new WaitForSeconds(0.5f);
        // The cells are computed after the first 0.5-second wait, from the caster's cell at that
        // moment.
        List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
        List<Unit> charactersHit = new List<Unit>();
        for (int i = 0; i < cells.Count; ++i)
        {
            EventManager.Instance.TriggerCastElementTypeOnCell(cells[i], ElementType.FIRE);
            GameObject heatwavePrefab = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Pyrolancer/FloorExplosion/floorExplosion.prefab"));
            heatwavePrefab.transform.position = cells[i].transform.position;
            heatwavePrefab.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
            FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPillarExplosion);
            // Units are collected in cell-list order for the swap at the end.
            if (cells[i].Unit != null)
            {
                charactersHit.Add(cells[i].Unit);
            }

            // Without (3,0), each explosion is followed by a 0.5-second wait. With it, every
            // explosion spawns in the same frame.
            if (CheckForUpgrade(3, 0) == false)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        // With (3,0), the first two units hit swap places 0.2 seconds after the last explosion. If
        // fewer than two units were hit, nothing happens.
        if (CheckForUpgrade(3, 0))
        {
            yield return new WaitForSeconds(0.2f);
            if (charactersHit.Count > 1)
            {
                charactersHit[0].SwapUnitsPositions(charactersHit[1]);
            }
        }
    }

    /// <summary>
    /// Handles one targeted cell per call, in list order. It must be called once per cell so that
    /// the index wraps back to the first cell at the end of a cast.
    /// </summary>
    public override void AdditionalDamageCallback()
    {
        // The list is rebuilt on every call, so its length must stay the same through a cast for
        // the index to remain in range.
        List<Cell> cellsTargetted = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cellsTargetted[mCurrentDamageTarget]);

        if (unit != null)
        {
            BaseClass unitToDealDamageTo = unit.CharacterClass;

            if (!CheckForBlockOrDodge(unitToDealDamageTo))
            {
                float damageAmount = GetDamageAmount(mLastUser, mDamageStrength * mAttackStrengthOfCurrentAttack);
                if (!CheckForUpgrade(0, 0))
                {
                    // Falloff: the nth unit reached takes 0.7^(n-1) of the damage, so the third
                    // unit takes 0.49 times as much.
                    damageAmount *= Mathf.Pow(0.70f, mUnitsDamagedThisCast);
                }
                bool crit = false;
                if (_CheckForCrit(mLastUser, unitToDealDamageTo, 0.0f))
                {
                    crit = true;
                    damageAmount = GetCritDamageAmount(damageAmount);
                }

                float amountAdjusted = ((Pyrolancer)mLastUser).GetBurningMultiplier();

                if (CheckForUpgrade(1, 3))
                {
                    // (1,3) doubles only the part above 1; for example, a burning multiplier of
                    // 1.3 becomes 1.6.
                    amountAdjusted += amountAdjusted - 1;
                }

                float damageAmountToApply = damageAmount * amountAdjusted;
                unitToDealDamageTo.TakeDamage(this, mDamageType, damageAmountToApply, mLastUser, crit);

                // Only a surviving target spreads fire. The fire starts from the aimed cell, runs
                // along the caster-to-target direction, and reaches 4 cells, or 6 with (2,1).
                // (2,0) also disables the survivor for 1.
                if(unitToDealDamageTo.IsAlive)
                {
                    int spreadDistance = CheckForUpgrade(2, 1)? 6: 4;
                    mLastCellTargetted.ApplyFireToCell(Hexagon.GetHexDirection(mLastUser.StageObject.Cell, mLastCellTargetted), spreadDistance);
                    if (CheckForUpgrade(2, 0))
                    {
                        unitToDealDamageTo.AddDebuff(new DebuffDisabled(unitToDealDamageTo, null, 1));
                    }
                }
            }
            // The count rises even when the hit was blocked or dodged, so the falloff still
            // advances.
            ++mUnitsDamagedThisCast;
        }
        else
        {
            DealDamageToObstacles(cellsTargetted[mCurrentDamageTarget] as MyHexagon);
        }

        ++mCurrentDamageTarget;
        if (mCurrentDamageTarget >= cellsTargetted.Count)
        {
            mCurrentDamageTarget = 0;
            mUnitsDamagedThisCast = 0;
        }
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        int maxRange = 2;
        if(CheckForUpgrade(3, 1))
        {
            maxRange = 3;
        }
        HexDirection directionToCheck = Hexagon.GetHexDirection(castingCell, targetCell);
        List<Cell> cellsTargetted = GetCellsInDirectionFromStart(castingCell, directionToCheck, maxRange, false);

        // The preview repeats the live math. Each occupied cell gets the falloff so far times the
        // possibly doubled burning multiplier, for example 1.0, 0.7 and 0.49 for three units. The
        // first unit's cell is passed as the reference cell.
        if (showDamagePreview)
        {
            BaseClass firstUnit = null;
            float damageMultiplier = 1.0f;
            for (int i = 0; i < cellsTargetted.Count; ++i)
            {
                if (cellsTargetted[i].Unit != null)
                {
                    if (firstUnit == null)
                    {
                        firstUnit = cellsTargetted[i].Unit.CharacterClass;
                    }

                    float burningMultiplier = ((Pyrolancer)mLastUser).GetBurningMultiplier();
                    if (CheckForUpgrade(1, 3))
                    {
                        burningMultiplier += burningMultiplier - 1.0f;
                    }

                    float amountAdjusted = damageMultiplier * burningMultiplier;
                    float tempAmount = EstimatePotentialDamageFromAttack(cellsTargetted[i], castingCell, amountAdjusted, firstUnit.StageObject.Cell);
                    cellsTargetted[i].Unit.CharacterClass.UpdateDamagePreview(tempAmount);

                    if (!CheckForUpgrade(0, 0))
                    {
                        damageMultiplier *= 0.70f;
                    }
                }
            }
        }
        return cellsTargetted;
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        // Uses the same range as GetTargettedCells, so the aim distance and the hit distance
        // agree.
        int maxRange = 2;
        if (CheckForUpgrade(3, 1))
        {
            maxRange = 3;
        }

        return GetAdjacentlyTargettableCells(unit, maxRange);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPillar);
    }
}
