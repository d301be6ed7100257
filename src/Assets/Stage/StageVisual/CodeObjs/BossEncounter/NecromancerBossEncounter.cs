/*
 * Places the necromancer boss pair on the grid. The first NPC takes the cell nearest a point one
 * cell in from the right edge, at mid height. The second takes the cell next to it in direction 1.
 * Both face left and are recorded in NpcCells in NPC order. The encounter needs at least two
 * Characters.
 */
using UnityEngine;

public class NecromancerBossEncounter : BossEncounter
{
    protected override void SetNpcPositions()
    {
        // For example, FarRightX 1000 and cell width 100, with BottomY 0 and TopY 600, give the
        // point (900, 300, 0).
        Vector3 npcArea = new Vector3(CellGrid.FarRightX - CellGrid.WIDTH_OF_CELL, CellGrid.BottomY + (CellGrid.TopY - CellGrid.BottomY) * 0.5f, 0);
        Cell npcCell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(npcArea);

        npcCell.SetOccupiedObject(NPCs[0].GetComponent<BaseUnitStageObject>());

        NpcCells.Add(npcCell);
        NPCs[0].GetComponent<BaseUnitStageObject>().Cell = npcCell;

        NPCs[0].transform.position = npcCell.transform.position;
        NPCs[0].GetComponent<BaseUnitStageObject>().SetFacing(false);

        //Set up the second boss
        Vector3 secondLocation = npcCell.GetCelInDirection(1).transform.position;

        // Snaps the neighbour's position back to a grid cell, using the same lookup as the first
        // boss.
        Cell necroMinorCell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(secondLocation);

        necroMinorCell.SetOccupiedObject(NPCs[1].GetComponent<BaseUnitStageObject>());

        NpcCells.Add(necroMinorCell);
        NPCs[1].GetComponent<BaseUnitStageObject>().Cell = necroMinorCell;

        NPCs[1].transform.position = necroMinorCell.transform.position;
        NPCs[1].GetComponent<BaseUnitStageObject>().SetFacing(false);
    }
  
}
