/*
 * A combat tile that breaks once. OnTriggerEnter2D snaps it to the hex cell it overlaps and
 * records that cell as OurCell. The first character to enter during combat, while no event is
 * setting up combat, has their turn ended, is moved onto OurCell and falls to a landing cell. An
 * end-of-round block holds the round until the fall finishes, and OnDisable lifts the block if the
 * tile goes away first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rotten planks over a pit in the crypt: they give way under the first character who steps on them, who falls through
/// and climbs out on a nearby free cell (ForcedRecoveryCell when set, as the combat tutorial does).
/// </summary>
public class CryptPlankTrapTile : EffectedTile
{
    public MyHexagon ForcedRecoveryCell;

    [SerializeField]
    private GameObject Obstacle;

    private bool IsBroken;
    private ShortGuid guid = ShortGuid.Empty;

    public override void Awake()
    {
        base.Awake();
        DestroyInNumRounds = -1;
        OnEnterCell = _enterCell;
        TooltipName = "Rotten Planks";
        TooltipDesc = "The planks are rotten and will give way under anyone who steps on them.";
        IsKnockbackIntoCandidate = true;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            transform.position = OurCell.transform.position;
            // Turning off the collider after the first hex keeps the tile fixed to that cell.
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    public override void OnDisable()
    {
        if (guid != ShortGuid.Empty)
        {
            CombatEngineTIO.Instance.RemoveEndOfRoundBlock(guid);
        }
        base.OnDisable();
    }

    private void _enterCell(BaseClass character)
    {
        if (IsBroken || character == null || StateManager.Instance.CurrentGameState != GameState.Combat || BasicEvent.IsEventSettingUpCombat)
            return;

        IsBroken = true;
        character.CanUndoMovement = false;
        if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() == character)
        {
            character.EndCurrentTurnAsap = true;
        }
        Anim.SetTrigger("Shatter");

        // ForcedRecoveryCell is used only when it is set and free. Otherwise the closest cell to
        // OurCell is chosen from all the other cells, with OurCell removed so the character cannot
        // land back in the pit.
        Cell landing = ForcedRecoveryCell;
        if (landing == null || landing.IsTaken)
        {
            List<Cell> cells = new List<Cell>(CombatEngineTIO.Instance.CellGrid.Cells);
            cells.Remove(OurCell);
            landing = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(OurCell.transform.position, true, cells);
        }

        guid = CombatEngineTIO.Instance.AddEndOfRoundBlock("wait for the character to climb out of the plank trap");

        // The character is first moved onto the pit cell, freeing their old cell, so the fall
        // starts from OurCell.
        character.StageObject.transform.position = OurCell.transform.position;
        character.StageObject.Cell.SetOccupiedObject(null);
        character.StageObject.Cell = OurCell;
        OurCell.SetOccupiedObject(character.StageObject);

        StartCoroutine(character.StageObject.FallDownHole(OurCell, landing.transform.position, delegate
        {
            CombatEngineTIO.Instance.RemoveEndOfRoundBlock(guid);
            // Clearing guid stops OnDisable from removing the block a second time.
            guid = ShortGuid.Empty;
            if (Obstacle != null)
                Obstacle.SetActive(true);
        }, .4f, landing));
    }
}
