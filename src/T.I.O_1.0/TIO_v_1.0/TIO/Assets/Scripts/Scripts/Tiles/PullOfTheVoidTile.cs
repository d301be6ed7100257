/*
 * Void tile that places a targetable obstacle on its cell. Once ActivateDebuff runs, it restrains
 * units next to the cell: at once, and again at each turn start of a unit standing next to it.
 * After activation it lives through two more round events. On disable it removes Restrain from
 * party members next to the cell and takes the obstacle off its hex.
 */
using System.Collections.Generic;
using UnityEngine;

class PullOfTheVoidTile : EffectedTile
{
    public CombatGridObstacle Obstacle;

    public override void Awake()
    {
        base.Awake();

        TooltipName = "Pull Of The Void";
        TooltipDesc = "Adjacent targets are rooted and unable to move.";
    }

    /// <summary>
    /// Replaces the base setter, so the previous cell's attacks-of-opportunity flag is left
    /// unchanged here.
    /// </summary>
    public override Cell OurCell
    {
        get
        {
            return _ourCell;
        }
        set
        {
            CombatEngineTIO.Instance.EffectedTiles.Add(this);
            EventManager.Instance.TriggerEffectTileAdded(this);
            _ourCell = value;

            Obstacle.IsTargettable = true;
            Obstacle.SetHex(_ourCell as MyHexagon);
        }
    }

    public void ActivateDebuff()
    {
        // Turns the start-turn callback on for every unit; _OnCharacterTurn then filters for units
        // next to the cell.
        AlwaysUseCallbacks = true;
        OnStartCombatTurn = _OnCharacterTurn;

        // With the post-decrement test, the tile shuts down on the third new-round event after
        // activation.
        DestroyInNumRounds = 2;

        Anim.SetTrigger("AltLoop");

        foreach(Cell c in OurCell.GetValidCellNeighboursWithUnits())
        {
            c.Unit.CharacterClass.AddDebuff(new DebuffRestrain(c.Unit.CharacterClass, null, 2));
        }
    }

    public override void OnDisable()
    {
        if (StateManager.Instance.CurrentGameState == GameState.ShuttingDown) { return; }

        List<Cell> neighbours = OurCell.GetNeighbours();

        foreach (BaseClass bc in PartyManager.Instance.GetCurrentAliveParty(false, true))
        {
            if (neighbours.Contains(bc.StageObject.Cell))
            {
                // Removes restraint of that type whatever its source, and only for party members
                // next to the cell.
                bc.RemoveDebuffByType(ResistType.RESTRAIN);
            }
        }

        Obstacle.SetHex(null);

        base.OnDisable();
    }

    public void _OnCharacterTurn(BaseClass character)
    {
        if (OurCell.GetNeighbours().Contains(character.StageObject.Cell))
        {
            character.AddDebuff(new DebuffRestrain(character, null, 1));
        }
    }
}
