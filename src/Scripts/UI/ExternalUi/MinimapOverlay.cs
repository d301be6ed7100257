/*
 * Builds a tile map of the explored dungeon, shown either as a corner minimap or as a full-screen
 * map view, and fades it in and out. CreateMinimap spawns one tile image for each occupied dungeon
 * tile under the render canvas and shifts them so the lowest tile sits at the origin. It then
 * renders the tiles once into a texture and renders a second fog-of-war mask from the visited
 * tiles. UpdateFogOfWar re-renders that mask as the party explores, and SetPartyDirection rotates
 * the player icon. The list of spawned tiles is static, so all overlays share it and each
 * CreateMinimap call destroys the previous set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using RandomchaosLtd.SAUIM;
using UnityEngine.UI;

/// <summary>
/// Pairs a spawned minimap tile with the dungeon grid coordinates it was built from. oldObjPos
/// holds the tile's local position after CreateMinimap's centring offset.
/// </summary>
public class MinimapGameObject
{
    public GameObject obj;
    public int mapX;
    public int mapY;
    public Vector3 oldObjPos;
    public bool revealed;

    public MinimapGameObject(GameObject o, int x, int y)
    {
        this.obj = o;
        this.mapX = x;
        this.mapY = y;
    }
}

/// <summary>
/// IsMinimap chooses between the always-visible corner map and the full-screen map, which takes
/// over game state while shown. The pointer handlers only record press state and cursor position.
/// </summary>
public class MinimapOverlay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private bool mIsShowing = false;

    private bool mIsMouseDown = false;
    private Vector2 mLastPosition = Vector3.zero;
    private Vector2 mOffset = Vector3.zero;

    private Vector2 mLowestXYCoord;

    private GameObject mPlayerIcon;

    private SoftMaskScript mMaskScript;
    
    private List<TileObject> mTilesVisited = new List<TileObject>();

    public bool IsMinimap = true;

    
    
    /// <summary>
    /// Set when the dungeon has only one occupied tile. It forces SetVisbility to hide and stops
    /// fog updates, and nothing in this class clears it.
    /// </summary>
    private bool HideFromView = false;
    
    
    private DungeonTile CurrentTile;

    /// <summary>
    /// Static, so CreateFogOfWarMask on any instance reads the tiles from the latest CreateMinimap
    /// call on any instance.
    /// </summary>
    private static List<MinimapGameObject> mMiniMapObjects = new List<MinimapGameObject>();

    /// <summary>
    /// Tiles are placed mTileSize plus 2 units apart (18 at the defaults), scaled by mMinMapSize,
    /// which leaves a 2-unit gap between tiles.
    /// </summary>
    private float mTileSize = 16f;
    private float mMinMapSize = 1.0f;

    private bool mPlayerIsVertical;
    /// <summary>
    /// Setting the orientation re-applies the icon rotation as if the party moved in the positive
    /// direction.
    /// </summary>
    public bool PlayerIsVertical { get { return mPlayerIsVertical;} 
        set { mPlayerIsVertical = value; 
                SetPartyDirection(1); }  
    }

    /// <summary>
    /// The render camera uses this orthographic size for both the map image and the fog mask, so
    /// the two textures line up.
    /// </summary>
    private static float orthoSizeForRender = 7.95f;

    public void OnEnable()
	{
	}

	public void OnDisable()
	{
	}

    void Awake()
    {
        // In CreateFogOfWarMask, this soft mask on the map content receives the rendered fog
        // texture as its alpha mask.
        mMaskScript = this.transform.Find("MapContainer/FogOfWar/Draggable/Content").GetComponent<SoftMaskScript>();

        if (mPlayerIcon == null)
        {
            mPlayerIcon = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/PlayerMinimapIcon.prefab"), Vector3.zero, Quaternion.identity);
            mPlayerIcon.transform.SetParent(transform.Find("MapContainer/FogOfWar/"), false);
        }

        // The full map is centred on screen and starts hidden at zero alpha. SetVisbility(false)
        // here also sets the game state to PlayerControl and disables this component.
        if (IsMinimap)
        {
            SetVisbility(true);
        }
        else
        {
            transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            SetVisbility(false);
            GetComponent<CanvasGroup>().alpha = 0f;
        }

        // After a 3 second delay, turns on the Mask and Image of MapContainer, which clips the map
        // to the container's shape.
        StartCoroutine(FuckingShit());
    }

    IEnumerator FuckingShit()
    {
        yield return new WaitForSeconds(3f);
        var trans = transform.Find("MapContainer");
        trans.GetComponent<Mask>().enabled = true;
        trans.GetComponent<Image>().enabled = true;
    }

    public void SetVisbility(bool visibility)
    {
        // A toggle that arrives during a fade is dropped without changing mIsShowing, so
        // ShowHideMapView needs a second press once the fade ends.
        if (IsAnimatingInOrOut)
        {
            return;
        }
        
        
        
        if (HideFromView)
        {
            visibility = false;
        }
        
        
        mIsShowing = visibility;

        // Only the full map changes game state and input. When shown, it enters ViewMap, blocks
        // raycasts and redraws the fog mask. When hidden, it returns to PlayerControl and lets
        // clicks through.
        if (!IsMinimap)
        {
            if (visibility)
            {
	            StateManager.Instance.ChangeGameState(GameState.ViewMap);
                GetComponent<CanvasGroup>().blocksRaycasts = true;
                enabled = true;

                mOffset = new Vector2(-270, 20);
                CreateFogOfWarMask();
                OnPlayerMoveToNewTile(TioDungeons.Instance.CurrentTile);
            }
            else
            {
	            StateManager.Instance.ChangeGameState(GameState.PlayerControl);
				GetComponent<CanvasGroup>().blocksRaycasts = false;
                enabled = false;
            }
        }

        StartCoroutine(ShowHide(visibility, GetComponent<CanvasGroup>(), 3f));
    }

    /// <summary>
    /// Alpha changes by 3 per second whatever speed is passed, so a full fade takes about a third
    /// of a second: at 60 frames a second each step is about 0.05, or roughly 20 frames. The final
    /// assignment clamps any overshoot, and IsAnimatingInOrOut stays set until the fade finishes.
    /// </summary>
    IEnumerator ShowHide(bool show, CanvasGroup group, float speed)
    {
        IsAnimatingInOrOut = true;
        if (show)
        {
            while (group.alpha < 1f)
            {
	            group.alpha += 3f * Time.deltaTime;
				yield return null;
            }

            group.alpha = 1;
        }
        else
        {
            while (group.alpha > 0)
            {
	            group.alpha -= 3f * Time.deltaTime;
				yield return null;
            }

            group.alpha = 0;
        }

        IsAnimatingInOrOut = false;
    }
    
    private bool IsAnimatingInOrOut;

    void UnloadMinimap()
    {
        for (int i = 0; i < mMiniMapObjects.Count; i++)
        {
            GameObject.Destroy(mMiniMapObjects[i].obj);
        }
    }

    /// <summary>
    /// The mask redraw reads each tile's hasPartyVisitedHere flag, not mTilesVisited, so the tile's
    /// flag must already be set before this call.
    /// </summary>
    public void UpdateFogOfWar(TileObject obj)
    {
        mTilesVisited.Add(obj);
        if (!HideFromView)
        {
	        CreateFogOfWarMask();
        }
    }

    public void CreateMinimap(List<TileObject> occupiedTiles, TileObject[,] tileGrid)
    {
        // Destroys the previous tiles first, even when the early return below then leaves the map
        // hidden.
        UnloadMinimap();

        // A dungeon of one tile has nothing to map, so the overlay is hidden for good.
        if (occupiedTiles.Count == 1)
        {
	        HideFromView = true;
			SetVisbility(false);
	        return;
		}

        var mapContent = transform.Find("MapContainer/FogOfWar/Draggable/Content").gameObject;
        var currentMapContent = gameObject;

        List<MinimapGameObject> miniMapObjs = new List<MinimapGameObject>();

        // oldXYCoord and newXYCoord collect the minimum and maximum pixel positions.
        // mLowestXYCoord collects the minimum grid indices.
        Vector2 oldXYCoord = new Vector2(99999, 99999);
        Vector2 newXYCoord = new Vector2(-99999, -99999);

        mLowestXYCoord = new Vector2(99999, 99999);

        var i = 0;
        foreach (TileObject tile in occupiedTiles)
        {
            // Example: at the defaults, tile (3,5) lands at x = 3 * 18 = 54 and y = 5 * 18 = 90.
            float x = tile.x * (mTileSize + 2) * mMinMapSize;
            float y = tile.y * (mTileSize + 2) * mMinMapSize;

            if (tile.x < mLowestXYCoord.x)
            {
                mLowestXYCoord.x = tile.x;
            }

            if (tile.y < mLowestXYCoord.y)
            {
                mLowestXYCoord.y = tile.y;
            }

            if (x < oldXYCoord.x)
                oldXYCoord.x = x;

            if (x > newXYCoord.x)
                newXYCoord.x = x;

            if (y < oldXYCoord.y)
                oldXYCoord.y = y;

            if (y > newXYCoord.y)
                newXYCoord.y = y;

            
            // A neighbour along x picks the horizontal tile prefab, and neighbours only along y
            // pick the vertical one. A tile with no neighbours falls back to horizontal.
            bool n = TioDungeons.Instance.IsTileOccupied(tile.x - 1, tile.y);
            bool so = TioDungeons.Instance.IsTileOccupied(tile.x + 1, tile.y);
            bool w = TioDungeons.Instance.IsTileOccupied(tile.x, tile.y - 1);
            bool e = TioDungeons.Instance.IsTileOccupied(tile.x, tile.y + 1);
            

            GameObject miniTile = null;

            if (n || so)
            {
                miniTile =
                    (GameObject) Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/MinimapHoriz.prefab"),
                        Vector3.zero, Quaternion.identity);
            }
            else if (w || e)
            {
                miniTile =
                    (GameObject) Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/MinimapVert.prefab"),
                        Vector3.zero, Quaternion.identity);
            }

            if (miniTile == null)
            {
                miniTile =
                    (GameObject) Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/MinimapHoriz.prefab"),
                        Vector3.zero, Quaternion.identity);
            }

            miniTile.GetComponent<RectTransform>()
                .SetParent(GameObject.Find("RenderCanvas/Map").transform, false);
            // y is negated, so larger grid y values sit lower on screen.
            miniTile.GetComponent<RectTransform>()
                .localPosition = new Vector3(x, -y);


            MinimapGameObject miniGO = new MinimapGameObject(miniTile, tile.x, tile.y);


            miniMapObjs.Add(miniGO);

            if (IsMinimap)
            {
                miniGO.revealed = true;
            }

            i++;
        }

        mMiniMapObjects = miniMapObjs;

        // Shifts every tile by the minimum positions so the top-left tile sits at the origin. With
        // minimum tile (2,4), tile (3,5) moves from (54,-90) to (54-36, -90+72) = (18,-18). The z
        // offset gives each tile its own depth by list index.
        float xPos = -oldXYCoord.x;
        float yPos = oldXYCoord.y;

        for (int l = 0; l < miniMapObjs.Count; l++)
        {
            RectTransform rect = miniMapObjs[l].obj.GetComponent<RectTransform>();
            rect.localPosition = rect.localPosition + new Vector3(xPos, yPos, l);
            miniMapObjs[l].oldObjPos = miniMapObjs[l].obj.GetComponent<RectTransform>().localPosition;
        }


        // The image is rendered only after the tiles are positioned, and the mask render then
        // reuses the same tiles.
        CreateImageOfMap();
        CreateFogOfWarMask();
    }

    public void ShowHideMapView()
    {
        SetVisbility(!mIsShowing);
    }

    /// <summary>
    /// Rotation in degrees: vertical and positive dir gives 270, vertical and negative gives 90,
    /// horizontal and negative gives 180, and horizontal and positive gives 0. A dir of 0 leaves it
    /// at 0.
    /// </summary>
    public void SetPartyDirection(int dir)
    {
        if (mPlayerIcon == null)
        {
            return;
        }

        float curRot = 0;


        if (PlayerIsVertical && dir > 0)
        {
            curRot = 270;
        }
        else if (PlayerIsVertical && dir < 0)
        {
            curRot = 90;
        }
        else if (!PlayerIsVertical && dir < 0)
        {
            curRot = 180;
        }
        else if (!PlayerIsVertical && dir > 0)
        {
            curRot = 0;
        }

        mPlayerIcon.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, curRot);
    }

    private void OnPlayerMoveToNewTile(DungeonTile tile)
	{

	}
	
	private void Update()
	{
    }

	/// <summary>
	/// Renders the render camera once into the content RawImage's RenderTexture with a transparent
	/// background. It then detaches and disables the camera, so the camera draws only on demand.
	/// </summary>
	public void CreateImageOfMap()
	{
		RawImage rawImage = transform.Find("MapContainer/FogOfWar/Draggable/Content").GetComponent<RawImage>();
        rawImage.enabled = true;
        int txWidth = rawImage.texture.width;
        int txHeight = rawImage.texture.height;


        float orthoSize = orthoSizeForRender;



        Camera cam = GameObject.Find("RenderCamera").GetComponent<Camera>();
        cam.enabled = true;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0, 0, 0, 0);
        cam.orthographicSize = orthoSize;
        RenderTexture rt = rawImage.texture as RenderTexture;
        cam.targetTexture = rt;
        cam.Render();
        cam.targetTexture = null;
        cam.enabled = false;
	}

	/// <summary>
	/// Pairs each occupied tile with the minimap object at the same index, so mMiniMapObjects must
	/// hold at least as many entries, in the same order. Tile images are hidden, and each FogOfWar
	/// child shows only on visited tiles, so the render captures just the explored area.
	/// </summary>
	public void CreateFogOfWarMask()
	{
        List<TileObject> occupiedTiles = TioDungeons.Instance.OccupiedTiles;

        for (int i = 0; i < occupiedTiles.Count; i++)
        {
            TileObject tile = occupiedTiles[i];
            MinimapGameObject minimapGo = mMiniMapObjects[i];

            minimapGo.obj.GetComponent<Image>().enabled = false;
            minimapGo.obj.transform.Find("FogOfWar").gameObject.SetActive(tile.hasPartyVisitedHere);
        }
        
		RawImage rawImage = transform.Find("MapContainer/FogOfWar/Draggable/Mask").GetComponent<RawImage>();
		rawImage.SetNativeSize();
		rawImage.enabled = true;
        int txWidth = rawImage.texture.width;
        int txHeight = rawImage.texture.height;

        float orthoSize = orthoSizeForRender;


        Camera cam = GameObject.Find("RenderCamera").GetComponent<Camera>();
        cam.enabled = true;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0, 0, 0, 0);
        cam.orthographicSize = orthoSize;
        RenderTexture rt = rawImage.mainTexture as RenderTexture;
        cam.targetTexture = rt;
        cam.Render();

        // The rendered texture is handed to the soft mask as its alpha before the camera is
        // released.
        RenderTexture.active = rt;
        mMaskScript.AlphaMask = rawImage.texture;

        cam.targetTexture = null;
        RenderTexture.active = null;
        cam.enabled = false;
        rawImage.enabled = false;
    }

	/// <summary>
	/// Stores the cursor position at press time and marks the pointer as held until OnPointerUp.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
        mIsMouseDown = true;
        mLastPosition = TioInputManager.Instance.CursorPosition;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        mIsMouseDown = false;
    }
}
