using UnityEngine;

/// <summary>
/// The grid cell between two dungeon rooms: the way from one to the other, drawn on the map once either room has been
/// seen. A Locked path needs the floor's key; a Blocked one runs its scriptedEventName instead of letting the party by.
/// </summary>
public class TilePathObject : TileObject
{
    public bool Blocked;
    public bool Locked;
    public bool HasShown;
    /// <summary>set by the quest script so the party cannot go back this way</summary>
    public bool Unpassable;

    public TileObject TileA { get; private set; }
    public TileObject TileB { get; private set; }

    private GameObject mVisual;

    /// <summary>joins the two rooms either side of the path; puts the path in its floor's grid (as a load needs)</summary>
    public void InitTilePath(TileObject a, TileObject b)
    {
        TileA = a;
        TileB = b;
        occupied = true;
        TioDungeons.Instance.TileGrid[x, y] = this;
    }

    public void Show(bool visible)
    {
        if (!visible)
        {
            if (mVisual != null)
                mVisual.SetActive(false);
            return;
        }

        if (!HasShown)
            return;

        if (mVisual == null)
        {
            TioDungeonTile a = TileA == null ? null : TioDungeons.Instance.MapManager.GetMapTile(TileA);
            TioDungeonTile b = TileB == null ? null : TioDungeons.Instance.MapManager.GetMapTile(TileB);
            if (a == null || b == null || TioDungeons.Instance.TilePathPrefab == null)
                return;

            mVisual = Object.Instantiate(TioDungeons.Instance.TilePathPrefab, TioDungeons.Instance.MapManager.MapTransform);
            mVisual.transform.position = (a.CachedWorldPosition + b.CachedWorldPosition) * 0.5f;
            SetChildActive("Blocked", Blocked);
            SetChildActive("Locked", Locked);
            SetChildActive("Highlight", false);
        }
        mVisual.SetActive(true);
    }

    /// <summary>the animator of the path on the map (its "Open" trigger opens a cleared path)</summary>
    public Animator TilePathAnimator
    {
        get
        {
            Show(HasShown);
            return mVisual != null ? mVisual.GetComponent<Animator>() : null;
        }
    }

    /// <summary>marks the blocked or locked path while the pointer is on the room beyond it</summary>
    public void SetHighlightBlockedPath(bool highlight)
    {
        SetChildActive("Highlight", highlight);
    }

    private void SetChildActive(string childName, bool active)
    {
        if (mVisual == null)
            return;
        Transform child = mVisual.transform.Find(childName);
        if (child != null)
            child.gameObject.SetActive(active);
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        writer.Write(Blocked);
        writer.Write(Locked);
        writer.Write(HasShown);
        writer.Write(Unpassable);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        Blocked = reader.Read<bool>();
        Locked = reader.Read<bool>();
        HasShown = reader.Read<bool>();
        Unpassable = reader.Read<bool>();
    }
}
