/*
 * Implements a fire skill that lights a straight line of cells from the caster and burns units on
 * them. GetTargettedCells picks the spread direction from caster to target and stores it in
 * directionToSpread. It then cuts the line at the first missing or invalid cell. DealDamage passes
 * each remaining cell to SetFireToCell, which creates a fire tile in the stored direction and sets
 * its length and behaviour from upgrades. It keeps the tile in Fires and burns any unit already
 * there, so SetFireToCell relies on GetTargettedCells having run first in the same cast.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityWildfire : PlayerSkill
{
    /// <summary>
    /// Every fire tile this skill creates is appended here.
    /// </summary>
    private List<FireOnTile> Fires = new List<FireOnTile>();

    /// <summary>
    /// Holds TOTAL_DIRECTIONS until GetTargettedCells sets a real direction.
    /// </summary>
    private HexDirection directionToSpread = HexDirection.TOTAL_DIRECTIONS;

    /// <summary>
    /// Line length in cells; becomes 4 once upgrade (1,0) is unlocked and stays 4 afterwards.
    /// </summary>
    private int TotalHexesToSpreadTo = 3;

    private int RoundsMakingFires = 0;

    public override bool HasAttackPower { get { return false; } }

    public AbilityWildfire(BaseClass c) : base(c)
    {
        IdName = "Wildfire";
        CanTargetEmptyCell = true;
        ForUseOnAlly = false;
        CanTargetSelf = false;
        CanWeCrit = false;
        mResourceSkillAnimation = "Attack1";
        mToolTipInfo.aoeDetails = "3";
        mToolTipInfo.castTimeInfo = "Instant";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;

        SkillBarInfoType = InfoBarDetailEnum.SelectLocation;
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f); 
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f); 
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);   
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f); 
        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f); 
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f); 
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    private void AddBurn(Cell cell, Unit target)
    {
        if (target != null)
        {
            if (!CheckForBlockOrDodge(target.CharacterClass))
            {
                // Applies burn with 3 and a stack count of 2 under upgrade (1,3), else 1; a
                // blocked or dodged unit gets nothing.
                target.CharacterClass.ApplyBurnToTarget(3, CheckForUpgrade(1, 3) ? 2 : 1, mLastUser);
            }
        }
        else
        {
            DealDamageToObstacles(cell as MyHexagon);
        }
    }

    protected override void DealDamage(float attackStrength)
    {
        if(mLastCellTargetted != null)
        {
            List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);
            for (int i = 0; i < cells.Count; i++)
            {
                SetFireToCell(cells[i]);
            }
        }
    }

    private void SetFireToCell(Cell cell)
    {
        if (cell != null)
        {
            // A null tile means no fire was created on this cell, and then no burn is applied
            // either.
            FireOnTile tile = cell.ApplyFireToCell(directionToSpread, 5);
            if (tile != null)
            {
                tile.BurnStacksToAdd = CheckForUpgrade(1, 3) ? 2 : 1;
                // Lifetime starts at 8 turns and gains 2 for each of upgrades (0,1) and (1,1),
                // giving 12 with both; it is stored as both the countdown and the initial length.
                int turns = 8;
                if(CheckForUpgrade(0, 1))
                {
                    turns += 2;
                }
                if (CheckForUpgrade(1, 1))
                {
                    turns += 2;
                }
                tile.DestroyInNumTurns = tile.InitialFireLength = turns;
                // Upgrade (2,1) stops spreading to good guys; upgrade (2,2) refreshes the fire
                // when an enemy dies.
                tile.SpreadToGoodGuys = !CheckForUpgrade(2, 1);
                tile.RefreshOnEnemyDeath = CheckForUpgrade(2, 2);
                Fires.Add(tile);

                AddBurn(cell, CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell));
            }
        }
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        if(UpgradeData.GetUpgrade(1, 0).IsUnlocked)
        {
            TotalHexesToSpreadTo = 4;
        }

        directionToSpread = Hexagon.GetHexDirection(castingCell, targetCell);

        List<Cell> potentialAOE = GetCellsInDirectionFromStart(castingCell, directionToSpread, TotalHexesToSpreadTo);
        // Truncates at the first missing or invalid cell; if the second of three cells is invalid,
        // only the first is kept.
        for (int i = 0; i < potentialAOE.Count; i++)
        {
            if (potentialAOE[i] == null || !potentialAOE[i].ValidHexInCombat)
            {
                potentialAOE.RemoveRange(i, (potentialAOE.Count - i));
                break;
            }
        }
        return potentialAOE;
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        // Only the caster's valid neighbours can be aimed at, which fixes the line to start beside
        // the caster.
        return unit.Cell.GetValidCellNeighbours();
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerWildfire);
    }
}
