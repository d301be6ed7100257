/*
 * Mud tile that adds one Slow debuff, lasting 1, to a unit at each start of its turn on this cell.
 * The base class limits the callback to this cell. The tile binds to the first hexagon its trigger
 * touches.
 */
using UnityEngine;

class MudTile : EffectedTile
{
    public void Awake()
    {
        DestroyInNumRounds = -1;
        OnStartCombatTurn = _startCombatTurn;

        TooltipName = "Mud";
        TooltipDesc = "Inflicts Slow on occupants, lowering their Speed.";
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            OurCell.AllowsAoO = true;
            transform.position = OurCell.transform.position;
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    private void _startCombatTurn(BaseClass character)
    {
        DebuffSlow slow = new DebuffSlow(character, null, 1);
        character.AddDebuff(slow);
    }
}
