using UnityEngine;

/// <summary>
/// A side taking turns on the grid. This one is the person playing: on their character's turn the grid shows where
/// the character can move and what it can attack. The enemies' side is TioAiPlayer.
/// </summary>
public class Player : MonoBehaviour
{
    public int PlayerNumber;

    public virtual void Play(CellGrid cellGrid, BaseClass character)
    {
        cellGrid.CellGridState = new CellGridStateUnitSelected(cellGrid, character.StageObject);
    }
}
