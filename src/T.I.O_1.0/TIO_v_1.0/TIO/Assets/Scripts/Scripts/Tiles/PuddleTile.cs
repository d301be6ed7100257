/*
 * Puddle tile that applies Wet for 2 to a unit already on the cell when the tile lands. It applies
 * Wet again at each start of a turn on the cell. The tile binds to the first hexagon its trigger
 * touches.
 */
using UnityEngine;

class PuddleTile : EffectedTile
{
    public void Awake()
    {
        DestroyInNumRounds = -1;
        OnStartCombatTurn = _startCombatTurn;

        TooltipName = "Puddle";
        TooltipDesc = "Applies the Wet debuff";
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            OurCell.AllowsAoO = true;
            transform.position = OurCell.transform.position;
            GetComponent<BoxCollider2D>().enabled = false;
            // A unit already standing on the cell when the puddle lands is made wet at once,
            // without waiting for its turn.
            if(OurCell.Unit != null)
            {
                ApplyEffects(OurCell.Unit.CharacterClass);
            }

        }
    }

    private void _startCombatTurn(BaseClass character)
    {
        ApplyEffects(character);
    }

    private void ApplyEffects(BaseClass character)
    {
        character.AddDebuff(new DebuffWet(character, 2));
    }
}
