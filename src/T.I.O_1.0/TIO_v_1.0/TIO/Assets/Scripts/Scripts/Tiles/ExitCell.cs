/*
 * Exit tile: a character who enters it leaves the alive list of the current combat, and play moves
 * on to the next turn. The tile binds to the first hexagon its trigger touches.
 */
using UnityEngine;

public class ExitCell : EffectedTile
{
    public void Awake()
    {
        DestroyInNumRounds = -1;
        OnEnterCell = _enterCell;

        TooltipName = "Exit";
        TooltipDesc = "Reach this destination to escape from combat.";
    }

    private void _enterCell(BaseClass character)
    {
        CombatEngineTIO.Instance.RemoveFromCurrentCombatAlive(character);

        CombatEngineTIO.Instance.GoToNextTurn(character, 0);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            transform.position = OurCell.transform.position;
            // Turning the collider off binds the tile to the first hexagon it touches; later
            // overlaps do nothing.
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }
}
