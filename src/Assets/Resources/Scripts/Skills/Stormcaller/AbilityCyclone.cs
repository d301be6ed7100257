/*
 * Implements a movement skill in which the caster flies along a straight hex line to an empty
 * cell, knocking aside units on the way. DoSkill starts DoDamage and then moves the caster's grid
 * occupancy to the destination at once. DoDamage builds the path, launches DoFlightAnim to tween
 * the visuals, and walks the path applying optional damage, restrain and knockback. DoFlightAnim
 * ends by snapping the caster onto its cell, optionally granting an overshield and calling
 * OnAttackAnimComplete. GetTargettedCells gives the path and GetTargettableCells the legal empty
 * destinations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityCyclone : PlayerSkill
{
    /// <summary>
    /// The caster's cell before the move, recorded in DoSkill just before occupancy changes.
    /// </summary>
    private Cell playerCellAtStartOfAttack;

    public AbilityCyclone(BaseClass c) : base(c)
    {
        IdName = "Cyclone";
        // Only empty cells may be chosen, matching the filter in GetTargettableCells.
        CanTargetEmptyCell = true;
        mCanOnlyTargetEmptyCell = true;
        CanWeCrit = false;
        RequiresLineOfSight = LineOfSightType.LOS_PARTIAL_TREATED_AS_NOTHING;
        mResourceSkillAnimation = "Attack1";
        IsMovementTypeAbility = true;
        mToolTipInfo.aoeDetails = "4";
        mToolTipInfo.hexPreviewAnim = HexPreviewAnimType.MiddleRow.ToString();
        mToolTipInfo.castTimeInfo = "Instant";


        SkillBarInfoType = InfoBarDetailEnum.SelectDestination;

    }

    public override void PostInit()
    {
        base.PostInit();
        // The CUSTOM slots are read by this class: (0,1) enables damage and its preview, (1,1)
        // adds restrain, and (3,0) grants the overshield in DoFlightAnim.
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);   
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f); 
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f); 
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f); 
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
    }

    private IEnumerator DoDamage()
    {
        // Start cell, path and damage are fixed before any waiting, so the knockback origin and
        // the cells walked stay the same while the caster moves.
        Cell startingCell = mLastUser.StageObject.Cell;
        List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);
        float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength);
        SystemsManager.Instance.StartChildCoroutine(DoFlightAnim());

        // Gives the flight animation time to begin before the first cell is handled.
        yield return new WaitForSeconds(0.65f);

        // The final path entry is never handled because total is Count - 1. Each step waits total
        // * 0.09 seconds, so longer paths also space their hits wider; 3 handled cells wait 0.27
        // seconds each.
        for (int i = 0, total = cells.Count - 1; i < total; i++)
        {
            yield return new WaitForSeconds(total * 0.09f);
            // A cell is handled only if occupied and not the caster's current cell.
            if (cells[i].IsTaken && mLastUser.StageObject.Cell != cells[i])
            {
                Unit target = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
                // mLastTarget is overwritten for each cell, so afterwards it holds the last unit
                // handled, or null.
                mLastTarget = target;
                if (target != null)
                {
                    // Damage and static charge need upgrade (0,1); without it the path only
                    // restrains and knocks back.
                    if (CheckForUpgrade(0, 1))
                    {
                        bool crit = false;
                        float damage = dmgAmount;

                        if (_CheckForCrit(mLastUser, target.CharacterClass, 0))
                        {
                            crit = true;
                            damage = GetCritDamageAmount(damage);
                        }

                       target.CharacterClass.TakeDamage(this, mDamageType, damage, mLastUser, crit);

                        if (target.CharacterClass.CurrentDebuffs.Find(d => d.UniqueNameId == "staticCharge") == null)
                        {
                            target.CharacterClass.AddDebuff(new DebuffStaticCharge(target.CharacterClass, null, 999));
                        }
                    }
                    if(CheckForUpgrade(1, 1))
                    {
                        target.CharacterClass.AddDebuff(new DebuffRestrain(target.CharacterClass, null, 1));
                    }
                    // Every unit on the path is knocked aside relative to the start cell, whatever
                    // upgrades are taken.
                    target.KnockbackCharacterToTheSide(startingCell, true);
                }
                else 
                    DealDamageToObstacles(cells[i] as MyHexagon);
            }
        }
    }

    private IEnumerator DoFlightAnim()
    {
        Vector3 start = mLastUser.StageObject.transform.position;

        Vector3 destination = mLastCellTargetted.transform.position;

        // Facing and the effect's mirror are both chosen by whether the destination lies to the
        // right of the start.
        bool facingRight = destination.x > start.x;
        mLastUser.StageObject.SetFacing(facingRight);

        GameObject cycloneAnim = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/Cyclone/cycloneAnim.prefab"));
        cycloneAnim.transform.position = start;

        cycloneAnim.transform.localScale = new Vector3(start.x < destination.x ? 1 : -1, 1, 1);
        yield return new WaitForSeconds(0.5f);

        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
        // Tweens over 0.8 seconds; the effect keeps its own z while the caster takes the full
        // tweened position each frame.
        tween.Start(cycloneAnim.transform.position, destination, 0.8f, TinyTween.ScaleFuncs.SineEaseInOut);
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            cycloneAnim.transform.position = new Vector3(tween.CurrentValue.x, tween.CurrentValue.y, cycloneAnim.transform.position.z);
            mLastUser.StageObject.transform.position = tween.CurrentValue;
            yield return null;
        }

        // Snaps the caster exactly onto its new cell after the tween, which DoSkill has already
        // set to the destination.
        if (mLastUser.StageObject.Cell != null)
        {
            (mLastUser.StageObject.Cell as MyHexagon).MarkAsTurnover();
            mLastUser.StageObject.transform.position = mLastUser.StageObject.Cell.transform.position;
        }

        // Upgrade (3,0) grants a 3-turn overshield sized by GetHealAmount with a 0.35 factor.
        if(UpgradeData.GetUpgrade(3, 0).IsUnlocked)
        {
            mLastUser.AddBuff(new BuffOvershield(mLastUser, mLastUser, 3, GetHealAmount(mLastUser, 0.35f)));
        } 
        
        yield return new WaitForSeconds(0.5f);

        // OnAttackAnimComplete fires after roughly 0.5 + 0.8 + 0.5 = 1.8 seconds of flight.
        OnAttackAnimComplete();
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        // The path runs from the caster toward the target for as many steps as the hex distance
        // between them.
        List<Cell> potentialAOE = GetCellsInDirectionFromStart(castingCell, Hexagon.GetHexDirection(castingCell, targetCell), castingCell.GetDistance(targetCell));

        if (showDamagePreview)
        {
            // The preview shows only with upgrade (0,1), for enemies only, at a multiplier of 1.0.
            if (UpgradeData.GetUpgrade(0, 1).IsUnlocked)
            {
                foreach (Cell cell in potentialAOE)
                {
                    if (cell.Unit != null && !cell.Unit.CharacterClass.IsGoodGuy)
                    {
                        float expectedDmg = EstimatePotentialDamageFromAttack(cell, castingCell, 1.0f, targetCell);
                        cell.Unit.CharacterClass.UpdateDamagePreview(expectedDmg);
                    }
                }
            }
        }
        return potentialAOE;
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        // Adjacent cells within Range, minus every occupied one.
        List<Cell> targets = GetAdjacentlyTargettableCells(unit, Range);
        targets.RemoveAll(c => c.IsTaken);

        return targets;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
        // DoDamage is started before the occupancy swap below, and its opening lines read the
        // caster's cell to build the path.
        SystemsManager.Instance.StartChildCoroutine(DoDamage());

        playerCellAtStartOfAttack = mLastUser.StageObject.Cell;
        // Clears the old cell and occupies the destination right away, so the grid treats the
        // caster as already there during the flight.
        mLastUser.StageObject.Cell.SetOccupiedObject(null);
        mLastUser.StageObject.Cell = mLastCellTargetted;
        mLastUser.StageObject.Cell.SetOccupiedObject(mLastUser.StageObject);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieTakeFlight);
    }
}
