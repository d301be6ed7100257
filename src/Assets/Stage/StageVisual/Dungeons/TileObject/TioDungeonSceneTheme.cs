using UnityEngine;

/// <summary>
/// On a dungeon stage prefab: the layout the party fights and walks in (Layout.Scene, the prefab's DungeonTile).
/// </summary>
public class TioDungeonSceneTheme : MonoBehaviour
{
    [System.Serializable]
    public class SceneLayout
    {
        public DungeonTile Scene;
    }

    public SceneLayout Layout = new SceneLayout();

    private void Awake()
    {
        if (Layout.Scene == null)
            Layout.Scene = GetComponentInChildren<DungeonTile>();
    }
}
