/*
 * Fire tile that burns units standing in it or passing through it. When SpreadToGoodGuys is false,
 * enemies burn on entry, while an ally is marked on entry and burned only if it ends its turn on
 * the cell. The tile's turn lifetime can be reset when an enemy dies on it. Water cast on the cell
 * puts the fire out.
 */
using UnityEngine;

public class FireOnTile : EffectedTile
{
    public int BurnLength = 3;
    public int BurnStacksToAdd = 1;
    public bool SpreadToGoodGuys = true;
    /// <summary>
    /// Set when an ally enters while allies are spared; cleared only when that burn is applied.
    /// </summary>
    private bool doEndOfTurnCheck = false;
    public int InitialFireLength = 5;
    public bool RefreshOnEnemyDeath = false;

    public void Awake()
    {
        OnStartCombatTurn = _startCombatTurn;
        OnEndCombatTurn = _endCombatTurn;
        OnEnterCell = _OnEnterCell;
        OnCharacterDeath = _OnCharacterDeath;

        TooltipName = "Fire";

        UpdateDescription();
    }

    private void _OnCharacterDeath(BaseClass bc)
    {
        if (RefreshOnEnemyDeath)
        {
            if (!bc.IsGoodGuy)
            {
                // Counts only deaths on this cell, because the base class filters by cell when
                // AlwaysUseCallbacks is off.
                DestroyInNumTurns = InitialFireLength;
            }
        }
    }

    public void UpdateDescription()
    {
        if (SpreadToGoodGuys)
        {
            TooltipDesc = "Applies burn to anyone passing through or standing in the fire. Disappears in " + DestroyInNumTurns + " turn(s).";
        }
        else
        {
            TooltipDesc = "Applies burn to enemies passing through or standing in the fire. Disappears in " + DestroyInNumTurns + " turn(s).\n\nAllies are only burned if they end their turn in the fire.";
        }
    }

    private void _startCombatTurn(BaseClass character)
    {
        // Runs before the base class decrements DestroyInNumTurns, so the tooltip shows the count
        // before this turn's tick.
        UpdateDescription();

        if (character.StageObject.Cell == OurCell)
        {
            character.ApplyBurnToTarget(BurnLength, BurnStacksToAdd);
        }
    }

    private void _endCombatTurn(BaseClass character)
    {
        if (character.StageObject.Cell == OurCell)
        {
            if (!SpreadToGoodGuys)
            {
                if (doEndOfTurnCheck)
                {
                    doEndOfTurnCheck = false;
                    character.ApplyBurnToTarget(BurnLength, BurnStacksToAdd);
                }
            }
        }
    }

    public void _OnEnterCell(BaseClass obj)
    {
        if (obj != null)
        {
            if (SpreadToGoodGuys)
            {
                // A unit that walks into spreading fire cannot undo that move.
                obj.CanUndoMovement = false;
                obj.ApplyBurnToTarget(BurnLength, BurnStacksToAdd);
            }
            else if (!obj.IsGoodGuy)
            {
                obj.ApplyBurnToTarget(BurnLength, BurnStacksToAdd);
            }
            else
            {
                doEndOfTurnCheck = true;
            }
        }

    }

    protected override void Instance_OnCastElementTypeOnCell(Cell cell, ElementType element)
    {
        base.Instance_OnCastElementTypeOnCell(cell, element);

        if (element == ElementType.WATER)
        {
            if (OurCell == cell)
            {
                Shutdown();
            }
        }
    }
}
