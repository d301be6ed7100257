using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the dungeon tilesets laid out in the scene (one TileSet per TileSetType): their details and the stage
/// prefabs of each theme, handed out in turn.
/// </summary>
public class TileEngineHelper : MonoBehaviour
{
    // Set from the debug console: every tile uses this prefab.
    public static string PREFAB_DEBUG_OVERRIDE = "";

    private static TileEngineHelper _instance;

    public static TileEngineHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TileEngineHelper>();
            }
            return _instance;
        }
    }

    public List<TileSet> TileSets = new List<TileSet>();

    public TilesetDetails GetTilesetDetails(TileSetType type)
    {
        TileSet set = TileSets.Find(t => t.TileSetType == type && t.Details != null);
        if (set == null)
        {
            set = new TileSet();
            set.TileSetType = type;
            set.Details = new TilesetDetails();
            set.Details.Type = type;
            set.Details.Name = type.ToString();
            TileSets.Add(set);
        }
        return set.Details;
    }

    /// <summary>
    /// The stage prefab for the next tile: the theme's prefab named tileName if there is one, else the theme's prefabs in turn.
    /// </summary>
    public string GetTilePrefab(TileSetType type, string tileName, string theme)
    {
        if (!string.IsNullOrEmpty(PREFAB_DEBUG_OVERRIDE))
        {
            return PREFAB_DEBUG_OVERRIDE;
        }

        TilesetDetails details = GetTilesetDetails(type);
        TilesetPrefabTheme prefabs;
        if (!details.Themes.TryGetValue(theme ?? "", out prefabs) && !details.Themes.TryGetValue("Basic", out prefabs))
        {
            return "";
        }
        if (prefabs.StagePrefabNames.Count == 0)
        {
            return "";
        }
        if (!string.IsNullOrEmpty(tileName))
        {
            string named = prefabs.StagePrefabNames.Find(n => n.Contains(tileName));
            if (named != null)
            {
                return named;
            }
        }
        string prefab = prefabs.StagePrefabNames[prefabs.CurTileUsedIndex % prefabs.StagePrefabNames.Count];
        prefabs.CurTileUsedIndex = (prefabs.CurTileUsedIndex + 1) % prefabs.StagePrefabNames.Count;
        return prefab;
    }

    // The dungeon marker art named after the tileset, if there is one.
    public static MissionLocationEnum GetLocationArtTypeFromTileset(TileSetType type)
    {
        MissionLocationEnum art;
        return Enum.TryParse(type.ToString(), true, out art) ? art : MissionLocationEnum.None;
    }
}
