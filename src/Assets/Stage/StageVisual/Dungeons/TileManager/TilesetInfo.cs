/*
 * Defines plain data holders for tileset configuration. TilesetDetails holds one tileset's
 * placement, lighting, colour, prefabs, named themes and hazards, and it turns tileset name
 * strings into TileSetType values. TileSet pairs a type with its details, TileSpecificHazard
 * stores a hazard's spawn chances and count range, TilesetPrefabTheme is a named prefab list with
 * a cursor, and TilePrefab is a prefab name with a weight.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileSet
{
    public TileSetType TileSetType;
    public TilesetDetails Details;
}

public class TileSpecificHazard
{
    public HazardsType Type;

    public string HazardPrefab;

    public float ChancePerTile = 1;// per tile
    public float ChanceOnTileSpawn = 1;
    public float ChancePerRound = 1;

    public int NumToSpawnMin = 1;
    public int NumToSpawnMax = 1;


    /// <summary>
    /// The constructor overwrites every field default, so the defaults of 1 apply only to fields
    /// set by other means.
    /// </summary>
    public TileSpecificHazard(HazardsType t, float chancePerTile, float chanceOnTileSpawn, float chancePerRound, int min, int max, string prefab)
    {
        Type = t;

        ChancePerTile = chancePerTile;
        ChanceOnTileSpawn = chanceOnTileSpawn;
        ChancePerRound = chancePerRound;

        NumToSpawnMin = min;
        NumToSpawnMax = max;

        HazardPrefab = prefab;
    }
}

public class TilesetPrefabTheme
{
    /// <summary>
    /// Cursor into StagePrefabNames; nothing here advances it or checks its range.
    /// </summary>
    public int CurTileUsedIndex;
    public List<string> StagePrefabNames = new List<string>();
}

public class TilesetDetails
{
    public TileSetType Type;
    public Vector3 FloorLocation;
    public Vector3 CellGridPosition;

    public bool LockCameraToTile;



    public bool IsCold { get; set; }
    public float AmbientLightIntensity = 1;

    public float VignetteIntensity = 1;

    public Color BackgroundColor = Color.white;

    public bool IsProcedurallyGenerated = true;//Anything not included in any named tile prefab themes are procedurally generated

    public List<GameObject> TilePrefabs = new List<GameObject>();


    /// <summary>
    /// Maps a theme name to its prefab list and cursor.
    /// </summary>
    public Dictionary<string, TilesetPrefabTheme> Themes = new Dictionary<string, TilesetPrefabTheme>();

    public List<TileSpecificHazard> Hazards = new List<TileSpecificHazard>();
    public bool AllowDynamicHazards = true;

    public string Name;

    public bool ReflectionsEnabled;

    public TilesetDetails()
    {
        IsCold = false;

    }

    /// <summary>
    /// Produces one entry per input string, in order, keeping duplicates. Unknown names log an
    /// error and become none, so {"Grass", "ice"} gives {plains, none}. A null array throws when
    /// iterated. Unlike LevelOptions.ParseOptions, "plains" maps to plains alone here.
    /// </summary>
    public static List<TileSetType> GetTilesetFromString(string[] ts)
    {
        var list = new List<TileSetType>();

        foreach (var t in ts)
        {
            var ts2 = t.ToLowerInvariant();

            switch (ts2)
            {
                case "monastery":
                    list.Add(TileSetType.monastery);
                    break;
                case "crypt":
                    list.Add(TileSetType.crypt);
                    break;
                case "fort":
                    list.Add(TileSetType.fort);
                    break;
                // "grass" is accepted as another name for plains.
                case "grass":
                case "plains":
                    list.Add(TileSetType.plains);
                    break;
                case "citygreen":
                    list.Add(TileSetType.cityGreen);
                    break;
                case "citysnow":
                    list.Add(TileSetType.citySnow);
                    break;
                case "prison":
                    list.Add(TileSetType.prison);
                    break;
                case "sewer":
                    list.Add(TileSetType.sewer);
                    break;
                case "snowmountain":
                    list.Add(TileSetType.snowMountain);
                    break;
                case "stone":
                    list.Add(TileSetType.stone);
                    break;
                case "none":
                    list.Add(TileSetType.none);
                    break;
                case "cave":
                    list.Add(TileSetType.cave);
                    break;
                case "snow":
                    list.Add(TileSetType.snow);
                    break;
                case "sand":
                    list.Add(TileSetType.sand);
                    break;
                case "marsh":
                    list.Add(TileSetType.marsh);
                    break;
                default:
                    Debug.LogError("Missing a tile type " + ts2);
                    list.Add(TileSetType.none);
                    break;
            }
        }

        return list;
    }
}

public class TilePrefab
{
    public string prefab;
    public int weight;

    public TilePrefab(string nm, int wght)
    {
        prefab = nm;
        weight = wght;
    }
}
