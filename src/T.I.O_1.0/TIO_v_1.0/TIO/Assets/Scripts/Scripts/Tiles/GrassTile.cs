/*
 * Tall grass that, while it exists, turns off attacks of opportunity on its cell. It gives the
 * unit that enters a lowered accuracy modifier and removes that same modifier when the unit
 * leaves. Fire cast on the cell burns the grass away.
 */
using UnityEngine;

class GrassTile : EffectedTile
{
    private BaseClass CharacterOnTile;
    /// <summary>
    /// The same instance is kept so that exiting removes exactly the modifier added on entry.
    /// </summary>
    private StatMod AccMod;

    public void Awake()
    {
        DestroyInNumRounds = -1;
        OnEnterCell = _enterCell;
        OnExitCell = _exitCell;

        TooltipName = "Tall Grass";

        TooltipDesc = "Lowers your Accuracy but increases Evasion. Moving through tall grass allows you to avoid all Attacks of Opportunity.";
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            // Blocks attacks of opportunity on this cell; OnDisable, or the base setter on a later
            // move, turns them back on.
            OurCell.AllowsAoO = false;
            transform.position = OurCell.transform.position;
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    protected override void Instance_OnCastElementTypeOnCell(Cell cell, ElementType element)
    {
        base.Instance_OnCastElementTypeOnCell(cell, element);

        if (!ShuttingDown && element == ElementType.FIRE)
        {
            if (OurCell == cell)
            {
                Shutdown();
            }
        }
    }

    public override void OnDisable()
    {
        if (OurCell != null)
        {
            OurCell.AllowsAoO = true;
        }

        base.OnDisable();
    }

    private void _enterCell(BaseClass character)
    {
        // Only one occupant is tracked; a second entry replaces the first without removing its
        // modifier.
        CharacterOnTile = character;

        if (CharacterOnTile != null)
        {
            AccMod = new StatMod(-1, 0, 0.85f); // -1: lasts until the unit leaves the tile
            CharacterOnTile.AddSubStatMod(CharacterEnums.CharacterSubStats.ACCURACY, AccMod);
        }
    }

    private void _exitCell(BaseClass character)
    {
        if (CharacterOnTile != null)
        {
            CharacterOnTile.RemoveSubStatMod(CharacterEnums.CharacterSubStats.ACCURACY, AccMod);
        }

        CharacterOnTile = null;
    }
}
