using System.Collections.Generic;
using Tiles.DungeonEvents;
using UnityEngine;

/// <summary>
/// The icon over a dungeon map tile telling what is there (fight, event, loot, trap, the exit...), once the party has
/// seen or scouted the tile. Icons holds one sprite per TileEventIcon value, in order.
/// </summary>
public class DungeonTileEventIcon : MonoBehaviour
{
    [SerializeField] public SpriteRenderer Icon;
    [SerializeField] public List<Sprite> Icons = new List<Sprite>();

    public TileEventIcon CurrentIcon { get; private set; }
    public bool Visited { get; private set; }

    public void ShowIcon(TileObject tile)
    {
        ShowIcon(tile, false);
    }

    public void ShowIcon(TileObject tile, bool animate)
    {
        CurrentIcon = GetIcon(tile);
        gameObject.SetActive(CurrentIcon != TileEventIcon.None);
        if (Icon != null && (int)CurrentIcon < Icons.Count)
            Icon.sprite = Icons[(int)CurrentIcon];
        SetVisitedLook(Visited);
    }

    public bool IsBossIconVisible()
    {
        return gameObject.activeSelf && CurrentIcon == TileEventIcon.Boss;
    }

    /// <summary>the icon of a tile the party has been on is dimmed, unless the party stands on it</summary>
    public void MarkAsVisited(bool isCurrent)
    {
        Visited = true;
        SetVisitedLook(!isCurrent);
    }

    private void SetVisitedLook(bool dim)
    {
        if (Icon != null)
        {
            Color c = Icon.color;
            c.a = dim ? 0.5f : 1f;
            Icon.color = c;
        }
    }

    public static TileEventIcon GetIcon(TileObject tile)
    {
        if (tile.battleEncounter.Find(b => b.battleEnabled) != null)
            return TileEventIcon.Combat;

        if (!string.IsNullOrEmpty(tile.scriptedEventName) && tile.showScriptedEvents)
        {
            TileEventIcon icon = ScriptedDialogueSceneManager.Instance.GetIconForEvent(tile.scriptedEventName);
            if (icon != TileEventIcon.None)
                return icon;
        }

        if (tile.trap != null)
            return TileEventIcon.Trap;
        if (tile.isEntrance)
            return TileEventIcon.Entrance;
        return TileEventIcon.None;
    }
}
