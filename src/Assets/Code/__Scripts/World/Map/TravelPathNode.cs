/*
 * Invisible path node for world-map travel: Start hides its sprite and, for nodes flagged for
 * events or encounters, registers the node in NodesWithPotentialEvents and ensures a 3 by 3
 * BoxCollider2D. The pointer handlers are empty hooks for subclasses.
 */
using Pathfinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;

public class TravelPathNode : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool CanClickToTravelTo = false;
    public bool CanTriggerEvents = false;

    public bool CanTriggerEncounters = false;
    public bool IsNodeOnWater = false;

    public bool IsDungeonTravelpath = false;

    public WorldMapTerrainType Terrain;

    protected WorldMap mMap;

    protected virtual void Start()
    {
        mMap = WorldInfo.Instance.WorldMap;

        SpriteRenderer render = gameObject.GetComponent<SpriteRenderer>();
        if (render)
        {
            render.enabled = false;
        }

        //Add nodes that have collider based encounters
        if (CanTriggerEvents || CanTriggerEncounters) 
        {
            WorldInfo.Instance.NodesWithPotentialEvents.Add(this);

            var boxCol = gameObject.GetComponent<BoxCollider2D>();
            if (boxCol == null)
            {
                // A collider added here is a trigger, while an existing one keeps its own
                // isTrigger setting; both get the 3 by 3 size.
                boxCol = gameObject.AddComponent<BoxCollider2D>();
                boxCol.isTrigger = true;
            }
            boxCol.size = new Vector2(3, 3);
        }
    }

    public TileSetType GetRegionalTileset()
    {
        // Snow, Sand and Marsh map to their own tilesets; every other terrain gives plains.
        switch (Terrain)
        {
            case WorldMapTerrainType.Snow:
                return TileSetType.snow;
            case WorldMapTerrainType.Sand:
                return TileSetType.sand;
            case WorldMapTerrainType.Marsh:
                return TileSetType.marsh;
        }

        return TileSetType.plains;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        return;
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }
}
