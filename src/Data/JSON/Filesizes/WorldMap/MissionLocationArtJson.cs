/*
 * The JSON form stores terrain and type as strings plus an image name. MissionLocationArt holds
 * typed enum values and a sprite paired with a name.
 */
using UnityEngine;

public class DynamicArt
{
    public Sprite Art;
    public string Name;
}
public class MissionLocationArtJson
{
    public string[] Terrain;
    public string Type;
    public string Image;
}

public class MissionLocationArt
{
    public DynamicArt Art;
    public MissionLocationEnum Type;
    public string Id;
    public WorldMapTerrainType[] Terrain;
}
