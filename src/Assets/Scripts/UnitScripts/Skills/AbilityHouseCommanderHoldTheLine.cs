/*
 * Pulls nearby enemies into the free cells around the caster, then strengthens those standing
 * adjacent. DealDamage first gathers the free neighbouring cells. It then hands them out in turn
 * to other enemies within mRange. Last, it buffs the attack and defence of other enemies on
 * neighbouring cells.
 */
using System.Collections.Generic;

using UnityEngine;

public class AbilityHouseCommanderHoldTheLine : BaseSkill
{
    public AbilityHouseCommanderHoldTheLine(BaseClass c) : base(c)
    {
        Name = "Hold The Line";
        mResourceSkillIcon = "";
        Description = " ";
        IdName = "HoldTheLine";
        PreventMovement = true;
        mDamageType = ResistType.NONE;
        mResourceSkillAnimation = "Attack1";
        CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
        CooldownRounds = 3;
        mRange = 3;
    }

    protected override void DealDamage(float attackStrength)
    {
        // Free neighbours are listed in direction order 2, 4, 1, 5, 3, 0, which is the order
        // pulled enemies fill them; missing or taken cells are skipped.
        List<Cell> cells = new List<Cell>();
        Cell XcellWest = mLastUser.StageObject.Cell.GetCelInDirection(2);
        Cell XcellEast = mLastUser.StageObject.Cell.GetCelInDirection(4);

        Cell XcellWestUp = mLastUser.StageObject.Cell.GetCelInDirection(1);
        Cell XcellEastUp = mLastUser.StageObject.Cell.GetCelInDirection(5);
        Cell XcellWestDown = mLastUser.StageObject.Cell.GetCelInDirection(3);
        Cell XcellEastDown = mLastUser.StageObject.Cell.GetCelInDirection(0);
        if (XcellWest != null && !XcellWest.IsTaken)
            cells.Add(XcellWest);
        if (XcellEast != null && !XcellEast.IsTaken)
            cells.Add(XcellEast);
        if (XcellWestUp != null && !XcellWestUp.IsTaken)
            cells.Add(XcellWestUp);
        if (XcellEastUp != null && !XcellEastUp.IsTaken)
            cells.Add(XcellEastUp);
        if (XcellWestDown != null && !XcellWestDown.IsTaken)
            cells.Add(XcellWestDown);
        if (XcellEastDown != null && !XcellEastDown.IsTaken)
            cells.Add(XcellEastDown);

        // router indexes the next free cell, and the loop ends once every cell is handed out; e.g.
        // with 2 free cells and 4 enemies in range, only the first two in GetEnemies order move.
        int router = 0;
        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            if (router >= cells.Count)
                break;

            // An enemy that is already adjacent still takes a slot and is moved.
            if (enemy != mLastUser && enemy.StageObject.Cell.GetDistance(mLastUser.StageObject.Cell) <= mRange)
            {
                // The final argument is 1 or -1 to match the caster's facing.
                enemy.StageObject.MoveToNewLocationGradually(cells[router], 1.0f, true, true, 0.0f, mLastUser.StageObject.IsFacingRight ? 1 : -1);
                router++;
            }
        }

        List<Cell> cellsInRange = mLastUser.StageObject.Cell.GetNeighbours();
        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            // The caster is skipped, and adjacency uses GetNeighbours on the caster's cell.
            if(enemy != mLastUser && cellsInRange.Contains(enemy.StageObject.Cell))
            {
                // Both buffs use value 1.25 with duration 2.
                enemy.AddBuff(new BuffAttack(enemy, null, 2, 1.25f));
                enemy.AddBuff(new BuffDefense(enemy, null, 2, 1.25f));
            }
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HouseCommanderHoldTheLine);
    }
}
