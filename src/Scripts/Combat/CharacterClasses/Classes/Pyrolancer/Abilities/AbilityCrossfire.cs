/*
 * Shoots fire from the caster into the cells returned by the grid's three-cells-around-user lookup
 * near the aimed cell. It spawns one directional flame per cell and damages the unit or obstacle
 * in each. GetTargettedCells picks the cells and can write damage previews. DealDamage reuses it
 * with previews off, then hits each cell, scaling damage by the caster's burning multiplier. Three
 * custom upgrades are read here: (0,0) gives the caster an overshield, (0,1) disables burning
 * targets, and (1,0) drops cells holding allies from both targeting lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityCrossfire : PlayerSkill
{
    List<GameObject> mFires = new List<GameObject>();
    public AbilityCrossfire(BaseClass c) : base(c)
    {
        IdName = "Crossfire";
        CanTargetEmptyCell = true;
        mDamageOnKnockbackCollision = false;

        mResourceSkillAnimation = "Attack4";

        mToolTipInfo.aoeDetails = "4";
        mToolTipInfo.castTimeInfo = "Instant";
        mToolTipInfo.hexPreviewAnim = "AllDiag";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);

        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.30f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
    } 

    /// <summary>
    /// Runs once per cast and hits the targeted cells in list order. attackStrength scales
    /// mDamageStrength before the user's damage formula is applied.
    /// </summary>
    protected override void DealDamage(float attackStrength)
    {
        List<Cell> cellsTargetted = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell, false);

        for (int i = 0; i < cellsTargetted.Count; ++i)
        {
            // Each cell gets its own Heatwave instance. It is placed on the caster's cell and
            // parented to it with the world position kept, and its art component is pointed back
            // at this skill.
            GameObject fireGameObject = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Pyrolancer/Heatwave/Heatwave.prefab"));
            fireGameObject.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
            fireGameObject.transform.position = mLastUser.StageObject.Cell.transform.position;
            fireGameObject.transform.SetParent(mLastUser.StageObject.Cell.transform, true);

            // The caster-to-target direction decides which of the child parts "side", "down" and
            // "up" stays visible, and whether the effect is mirrored on X. For example, RIGHT
            // keeps only "side" and mirrors it, while LEFT keeps "side" unmirrored. A direction
            // not listed leaves all three parts active and unmirrored.
            HexDirection direction = Hexagon.GetHexDirection(mLastUser.StageObject.Cell, cellsTargetted[i]);

            switch (direction)
            {
                case HexDirection.RIGHT:
                    fireGameObject.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    fireGameObject.transform.GetChild(0).Find("down").gameObject.SetActive(false);
                    fireGameObject.transform.GetChild(0).Find("up").gameObject.SetActive(false);
                    break;
                case HexDirection.DOWN_RIGHT:
                    fireGameObject.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    fireGameObject.transform.GetChild(0).Find("side").gameObject.SetActive(false);
                    fireGameObject.transform.GetChild(0).Find("up").gameObject.SetActive(false);
                    break;
                case HexDirection.DOWN_LEFT:
                    fireGameObject.transform.GetChild(0).Find("side").gameObject.SetActive(false);
                    fireGameObject.transform.GetChild(0).Find("up").gameObject.SetActive(false);
                    break;
                case HexDirection.LEFT:
                    fireGameObject.transform.GetChild(0).Find("down").gameObject.SetActive(false);
                    fireGameObject.transform.GetChild(0).Find("up").gameObject.SetActive(false);
                    break;
                case HexDirection.UP_LEFT:
                    fireGameObject.transform.GetChild(0).Find("side").gameObject.SetActive(false);
                    fireGameObject.transform.GetChild(0).Find("down").gameObject.SetActive(false);
                    break;
                case HexDirection.UP_RIGHT:
                    fireGameObject.transform.GetChild(0).Find("side").gameObject.SetActive(false);
                    fireGameObject.transform.GetChild(0).Find("down").gameObject.SetActive(false);
                    fireGameObject.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    break;
            }

            Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cellsTargetted[i]);

            // The fire element event is raised for every targeted cell, whether or not it is
            // occupied.
            EventManager.Instance.TriggerCastElementTypeOnCell(cellsTargetted[i], ElementType.FIRE);

            if (unit != null)
            {
                BaseClass unitToDealDamageTo = unit.CharacterClass;

                if (!CheckForBlockOrDodge(unitToDealDamageTo))
                {
                    // Damage is built in this order: the user formula on mDamageStrength times
                    // attackStrength, then the crit, then the burning multiplier. For example, a
                    // base of 100 with a multiplier of 1.5 deals 150.
                    float damageAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
                    bool crit = false;
                    if (_CheckForCrit(mLastUser, unitToDealDamageTo, 0.0f))
                    {
                        crit = true;
                        damageAmount = GetCritDamageAmount(damageAmount);
                    }

                    // The user must be a Pyrolancer, or this cast throws.
                    damageAmount *= ((Pyrolancer)mLastUser).GetBurningMultiplier();

                    unitToDealDamageTo.TakeDamage(this, mDamageType, damageAmount, mLastUser, crit);

                    // The burn check runs after TakeDamage, so it sees the target's debuffs after
                    // this hit. With (0,1), a burning target is disabled for 1.
                    if (unitToDealDamageTo.HasDebuff(ResistType.BURN) && CheckForUpgrade(0, 1))
                    {
                        unitToDealDamageTo.AddDebuff(new DebuffDisabled(unitToDealDamageTo, mLastUser, 1));
                    }
                }
            }
            else
            {
                // A cell with no unit sends the hit to obstacles. A cell that is not a MyHexagon
                // is passed as null.
                DealDamageToObstacles(cellsTargetted[i] as MyHexagon);
            }
        }

        // The overshield is added once per cast, after the loop, even if nothing was hit. Its size
        // comes from the user's heal formula at 0.35.
        if (CheckForUpgrade(0, 0))
        {
            mLastUser.AddBuff(new BuffOvershield(mLastUser, Caster, 3, GetHealAmount(mLastUser, 0.35f)));
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        // With (1,0), cells holding a good-guy unit are removed, so fewer cells than the lookup
        // returned may be hit. Empty cells stay in the list.
        List<Cell> cellsTargetted = CellGrid.Get3CellsAroundUserNearTarget(castingCell, targetCell);

        if (CheckForUpgrade(1, 0))
        {
            cellsTargetted.RemoveAll(c => c.Unit != null && c.Unit.CharacterClass.IsGoodGuy);
        }

        // Previews read mLastUser as a Pyrolancer, so a user must already be set. Each occupied
        // cell is estimated at the burning multiplier alone, with that same cell passed as the
        // reference cell.
        if (showDamagePreview)
        {
            for (int i = 0; i < cellsTargetted.Count; ++i)
            {
                if (cellsTargetted[i].Unit != null)
                {
                    float amountAdjusted = 1.0f * ((Pyrolancer)mLastUser).GetBurningMultiplier();

                    float tempAmount = EstimatePotentialDamageFromAttack(cellsTargetted[i], castingCell, amountAdjusted, cellsTargetted[i]);
                    cellsTargetted[i].Unit.CharacterClass.UpdateDamagePreview(tempAmount);
                }
            }
        }
        return cellsTargetted;
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        // Any neighbour of the unit's cell can be aimed at. With (1,0), neighbours holding allies
        // are excluded, matching the filter in GetTargettedCells.
        List<Cell> targettableCells = unit.Cell.GetNeighbours();

        if (CheckForUpgrade(1, 0))
        {
            targettableCells.RemoveAll(c => c.Unit != null && c.Unit.CharacterClass.IsGoodGuy);
        }

        return targettableCells;
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerCrossfire);
    }
}
