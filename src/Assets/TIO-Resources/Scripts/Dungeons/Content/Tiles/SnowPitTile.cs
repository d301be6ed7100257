/*
 * Models a breaking ice tile. The first trigger cracks the tile, and the next trigger shatters it
 * and activates the obstacle, which blocks any further trigger. A trigger comes from a character
 * entering, from fire cast on the cell, or from a character ending its turn on the tile. When a
 * character causes the shatter, every living party member or enemy that is the trigger or stands
 * on the cell falls to a nearby free cell. While a fall runs, the tile holds an end-of-round block
 * under guid, which is released when the fall ends, on the no-hit path or on disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class SnowPitTile : EffectedTile
{
    private bool IsCracked;
    private bool justEntered;

    [SerializeField]
    private GameObject Obstacle;

	public override void Awake()
    {
        base.Awake();
        DestroyInNumRounds = -1;
        OnEnterCell = _enterCell;
        EventManager.Instance.AddEndOfTurnCombatListener(EndOfTurnCB);
        TooltipName = "Ice Pit";
        TooltipDesc = "The ice is cracked and traversing it could pose a danger.";
        IsKnockbackIntoCandidate = true;
    }

    public override void Shutdown()
    {
        EventManager.Instance.RemoveEndOfTurnCombatListener(EndOfTurnCB);
        base.Shutdown();
    }

    private void EndOfTurnCB(BaseClass bc)
    {
        // Only a character that ends its turn on this cell counts. justEntered skips the turn in
        // which the ice cracked, so the same move does not also shatter it.
        if (bc.StageObject.Cell == OurCell)
        {
            if (justEntered)
            {
                justEntered = false;
                return;
            }
            _enterCell(bc);
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            transform.position = OurCell.transform.position;
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

	protected override void Instance_OnCastElementTypeOnCell(Cell cell, ElementType element)
	{
		base.Instance_OnCastElementTypeOnCell(cell, element);
		if (!ShuttingDown && element == ElementType.FIRE && OurCell == cell)
		{
			_enterCell(null);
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
        // Nothing happens outside combat, while an event is setting up combat, or once the
        // obstacle is active, which is the shattered state.
        if (StateManager.Instance.CurrentGameState == GameState.Combat && !BasicEvent.IsEventSettingUpCombat && !Obstacle.activeInHierarchy)
        {
            if (character != null)
            {
                // Stepping on the ice, cracked or not, makes the move impossible to undo.
                character.CanUndoMovement = false;
            }

            if (IsCracked)
            {
                EventManager.Instance.RemoveEndOfTurnCombatListener(EndOfTurnCB);
                Anim.SetTrigger("Shatter");
                FModSounds.Instance.PlayOneShot(FModEvents.IceBreak);
                if (character != null)
                {
                    List<Cell> cells = new List<Cell>();
                    List<BaseClass> allChars = new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty());
                    foreach (BaseEnemy enm in CombatEngineTIO.Instance.GetEnemies())
                    {
                        if (enm.IsAlive)
                        {
                            allChars.Add(enm);
                        }
                    }
                    // Any older block is removed before a new one is taken, so only one guid is
                    // held at a time.
                    if (allChars.Count > 0)
                    {
                        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(guid);
                        guid = CombatEngineTIO.Instance.AddEndOfRoundBlock("wait for this to happen before we move on");
                    }

                    List<Cell> copyCells = new List<Cell>(CombatEngineTIO.Instance.CellGrid.Cells);

                    bool hitCharacter = false;
                    foreach (BaseClass bc in allChars)
                    {
                        if (bc == character || bc.StageObject.Cell == OurCell)
                        {
                            hitCharacter = true;
                            if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() == bc)
                            {
                                bc.EndCurrentTurnAsap = true;
                            }
                            Cell currentCell = OurCell;
                            // An offset of up to 15 units on each axis picks the landing spot;
                            // e.g. an offset of (10, -4) selects the candidate cell closest to the
                            // pit position moved by that amount.
                            Vector3 randomOffsetFromCell = new Vector3(UnityEngine.Random.Range(-15, 15), UnityEngine.Random.Range(-15, 15), 0f);
                            // The pit cell is excluded, and each landing cell is removed once it
                            // is picked, so fallers do not land on the pit or on one another.
                            copyCells.Remove(OurCell);
                            foreach (Cell cell in cells)
                            {
                                copyCells.Remove(cell);
                            }

                            MyHexagon sc = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(currentCell.transform.position + randomOffsetFromCell, true, copyCells) as MyHexagon;
                            copyCells.Remove(sc);

                            bc.StageObject.transform.position = OurCell.transform.position;
                            bc.StageObject.Cell.SetOccupiedObject(null);
                            bc.StageObject.Cell = OurCell;
                            OurCell.SetOccupiedObject(bc.StageObject);

                            // When the fall ends, the callback releases the end-of-round block,
                            // clears guid and shows the obstacle.
                            StartCoroutine(bc.StageObject.FallDownHole(OurCell, sc.transform.position, delegate
                            {
                                CombatEngineTIO.Instance.RemoveEndOfRoundBlock(guid);
                                guid = ShortGuid.Empty;
                                Obstacle.SetActive(true);
                            }, .4f, sc));
                        }
                    }
                    // If no one fell, the block is released and the obstacle is shown at once.
                    if (!hitCharacter)
                    {
                        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(guid);
                        guid = ShortGuid.Empty;
                        Obstacle.SetActive(true);
                    }
                }
                else
                {
                    Obstacle.SetActive(true);
                }
            }
            else
            {
                // This is set while cracking so that the end-of-turn check in this same turn does
                // not count the stay as a second entry.
                justEntered = true;
                FModSounds.Instance.PlayOneShot(FModEvents.IceStress);
                Anim.SetTrigger("Cracked");
                IsCracked = true;
                TooltipDesc = "Will break the next time anyone enters this tile.";
            }
        }
    }

    ShortGuid guid = ShortGuid.Empty;
}
