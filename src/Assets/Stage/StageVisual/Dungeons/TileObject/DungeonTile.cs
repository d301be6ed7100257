/*
 * Holds a dungeon tile's grid size, spawn points, dialogue and tutorial settings, and its combat
 * area. It links back to the TileObject that SetTileObject assigns.
 */
using UnityEngine;

public class DungeonTile : MonoBehaviour
{
    public float CellGridX;
    [SerializeField]
    public int NumRows;
    [SerializeField]
    public int NumCols;

    public Transform SpawnLocation;
    public Transform SpawnLocationAlt;

    public bool OverrideShutoffReflectionToOff;

    [SerializeField]
    public string[] ForcedDialogueToPlayOnTurn;
    [SerializeField]
    public bool ForcedDialoguedOnlyOnAllyTurns = true;

    [SerializeField]
    private GameObject[] SpecialObjects;
    public CombatTutorial Tutorial;

    private BoxCollider2D CombatArea;
    /// <summary>
    /// With no collider, returns the tile's centre; with TileWidth 1 and TileHeight 1 that is (0.5,
    /// 0.5, 0). Otherwise it adds the collider's 2D offset to its local position.
    /// </summary>
    public Vector3 GetCombatAreaCenter()
    {
        if (CombatArea == null)
            return new Vector3(TileWidth * 0.5f, TileHeight * 0.5f, 0.0f);

        return CombatArea.transform.localPosition + new Vector3(CombatArea.offset.x, CombatArea.offset.y, 0f);
    }

    public TileObject mTileObject { get; private set; }

    public float TileWidth = 1.0f;
    public float TileHeight = 1.0f;
    public float CellGridY = 720;

    private void Awake()
    {
        // GameObject.Find searches the whole scene for an active object named COMBAT_AREA, not
        // just this tile. If none exists, Find returns null and GetComponent throws.
        CombatArea = GameObject.Find("COMBAT_AREA").GetComponent<BoxCollider2D>();
    }

    public void SetTileObject(TileObject tileObj)
    {
        mTileObject = tileObj;
    }

}
