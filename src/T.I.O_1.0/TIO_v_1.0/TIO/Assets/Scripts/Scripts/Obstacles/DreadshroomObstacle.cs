/*
 * When this obstacle shatters, it fears the units next to it and holds the end of the round open
 * until the effect finishes. OnShatter registers an end-of-round block with the combat engine and
 * starts a coroutine. The coroutine plays particles, applies fear to adjacent units, waits, and
 * then releases the block. OnDisable releases the block if the coroutine has not done so yet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DreadshroomObstacle : GenericShatterObstacle
{
    public GameObject Particles;
    /// <summary>
    /// Id of the end-of-round block this obstacle holds; Empty means it holds none, which is the
    /// value OnDisable checks for.
    /// </summary>
    public ShortGuid RoundBlocker = ShortGuid.Empty;

    public override void OnShatter()
    {
        // The block stops the round from ending while the fear effect plays out; the coroutine
        // releases it.
        RoundBlocker = CombatEngineTIO.Instance.AddEndOfRoundBlock("dreadShroom");
        StartCoroutine(_doEffect());
    }

    private IEnumerator _doEffect()
    {
        // The hex is captured before the first yield because the coroutine runs up to that point
        // inside OnShatter, and TakeDamage clears the hex straight after OnShatter returns.
        MyHexagon h = Hex;
        Particles.SetActive(true);
        yield return new WaitForSeconds(1.5f);

        foreach (var c in h.GetValidCellNeighboursWithUnits())
        {
            // Units that are knocked down or immune to fear are skipped; each other unit flees
            // from the opponent nearest to it for 1.
            if (!c.Unit.CharacterClass.IsKnockedDown && c.Unit.CharacterClass.CanBeFeared)
            {
                c.Unit.CharacterClass.AddDebuff(new DebuffFear(c.Unit.CharacterClass, CombatEngineTIO.Instance.GetClosestOpponent(c.Unit.CharacterClass), 1));
            }
        }
        yield return new WaitForSeconds(3f);

        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(RoundBlocker);
        // Resetting to Empty stops OnDisable from removing the same block a second time.
        RoundBlocker = ShortGuid.Empty;
    }

    public override void OnDisable()
    {
        if (RoundBlocker != ShortGuid.Empty)
        {
            CombatEngineTIO.Instance.RemoveEndOfRoundBlock(RoundBlocker);
        }

        base.OnDisable();
    }
}
