/*
 * Trap tile that drops rocks on its cell when the last unit of a round ends its turn. It adds an
 * end-of-round block, and a coroutine waits for any other tile's rocks to finish, using the static
 * BigRocksFalling flag. The coroutine then damages and disables a unit standing on the cell,
 * releases the block and destroys the tile. OnDisable clears the flag only if this tile set it,
 * and it always drops the block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallingRocksTrapTile : EffectedTile
{
    private ShortGuid sg = ShortGuid.Empty;

    /// <summary>
    /// Shared by every trap tile so that only one large rock fall plays at a time.
    /// </summary>
    public static bool BigRocksFalling = false;

    private bool _weSetFalling = false;

    private TurnOrderUI TurnorderUi;

    public void Awake()
    {
        DestroyInNumRounds = -1;
        // Needed because the end-of-turn and damage logic run for any unit, not only one standing
        // on the cell.
        AlwaysUseCallbacks = true;
        TooltipName = "Falling Rocks";
        TooltipDesc = "At the end of the round, rocks will fall in this spot, damaging anyone in the way.";
        TurnorderUi = GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>();
        IsKnockbackIntoCandidate = true;

        FModSounds.Instance.PlayOneShot(FModEvents.SmallRocksFalling);

        BigRocksFalling = false;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        EventManager.Instance.AddEndOfTurnCombatListener(_endOfTurn);
    }

    private void _endOfTurn(BaseClass bc)
    {
        if (TurnorderUi.AreWeOnTheLastPersonForThisRound())
        {
            // Any earlier block is removed before a new one is added, so each tile holds at most
            // one block.
            CombatEngineTIO.Instance.RemoveEndOfRoundBlock(sg);
            sg = CombatEngineTIO.Instance.AddEndOfRoundBlock("FallingRocksDamage");

            StartCoroutine(_makeRocksFall());
        }
    }

    private IEnumerator _makeRocksFall()
    {
        while (BigRocksFalling)
        {
            yield return null;
        }

        // When combat has ended, the fall is skipped, but the block is still released and the tile
        // destroyed below.
        if (CombatEngineTIO.Instance.IsCombatActive)
        {
            BigRocksFalling = true;
            _weSetFalling = true;

            FModSounds.Instance.PlayOneShot(FModEvents.LargeRocksFallingQuick);

            Anim.SetTrigger("Exit");

            CameraAnimManager.Instance.AddCameraFocus(transform.position, 0.15f, 1f);

            yield return new WaitForSeconds(0.65f);

            if (OurCell != null)
            {
                if (OurCell.Unit != null)
                {
                    // Damage scales with dungeon difficulty, with a floor of 1: difficulty 0 or 1
                    // gives 75 and difficulty 3 gives 225.
                    OurCell.Unit.CharacterClass.TakeDamage(null, null, ResistType.CRUSHING,
                        75f * Mathf.Max(1, TioDungeons.Instance.DungeonDifficulty), null,
                        false, false, true, false, true);

                    // Checked again because the hit may have left the cell without a unit.
                    if (OurCell.Unit != null)
                    {
                        OurCell.Unit.CharacterClass.AddDebuff(new DebuffDisabled(OurCell.Unit.CharacterClass, null, 1));
                    }
                }
            }

            yield return new WaitForSeconds(1.15f);
        }

        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(sg);
        BigRocksFalling = false;
        _weSetFalling = false;
        Destroy(gameObject);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        EventManager.Instance.RemoveEndOfTurnCombatListener(_endOfTurn);

        if (_weSetFalling)
        {
            BigRocksFalling = false;
            _weSetFalling = false;
        }

        if (StateManager.Instance.CurrentGameState == GameState.ShuttingDown) { return; }

        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(sg);
    }
}
