/*
 * Runs the dungeon map view. It builds tile visuals from level tile data and tracks the party's
 * current tile. It also handles moving, scouting, camera focus and animating the map in and out.
 * Tiles and the paths between them share TioDungeons.Instance.TileGrid: a path sits one cell from
 * a tile and the next tile sits two cells away. All neighbour lookups go through
 * GetTileInDirection, which maps grid objects back to visuals through TilesFromObject, so
 * DisplayMap must run first. A move runs TryMoveToMapTile, then SetNewCurrentTile, then the
 * FocusOnTile coroutine. IsIdle combines the flags these coroutines set. Save and load read and
 * write fields in matching order.
 */
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class DungeonMapManager
{
	public DungeonTime DungeonTime { get; private set; }

    public BountyTile BountyEvent { get; protected set; }

    public bool IsReadyToMove;
    /// <summary>
    /// True only when every listed condition holds at once: no scripted event running, movement
    /// allowed, camera still, map shown, party visuals hidden, time not animating, no scouting, and
    /// no enabled battle encounter on the current tile. The intro audio and autosave coroutines
    /// poll it before acting.
    /// </summary>
    public bool IsIdle
    {
        get
        {
            return  !ScriptedDialogueSceneManager.Instance.IsEventRunning && 
                    IsReadyToMove && !IsCamAnimating && ShowingMap && 
                    !TioDungeons.Instance.PartyTileVisualsShowing && 
                    !DungeonTime.IsAnimating && !IsScouting &&
                    CurrentTile.TileObject.battleEncounter.Find(d => d.battleEnabled) == null;
        }
    }
    public bool TilesAnimating;
    public bool ShowingMap;
    public Transform MapTransform;
    public TilePathObject LastTilePathAccessed;
    private bool CurrentPathBlocked;

    /// <summary>
    /// Static, so it is shared by all instances. GetTileInDirection sets it whenever it crosses a
    /// blocked or locked path, and the scouting loop stops on it.
    /// </summary>
    public static bool AbortScouting = false;
    /// <summary>
    /// Seconds the camera takes to tween onto a newly focused tile.
    /// </summary>
    public static float MoveToTileTimeLength = .5f;
    private static float ANIM_OUT_OFFSET = 2500;
    /// <summary>
    /// Holds a per-tile delay and position tween for map animations.
    /// </summary>
    private class TweenTileObj
    {
        public float Delay;
        public TioDungeonTile Tile;
        public TinyTween.Vector3Tween Tween = new TinyTween.Vector3Tween();
    }
    public LevelData LevelData;

    /// <summary>
    /// Looks up the scene object named MapGrid. Range(0, 2) on ints yields 0 or 1, so each map
    /// multiplier is set to -1 or 1 at random.
    /// </summary>
    public DungeonMapManager(DungeonTime time)
    {
        DungeonTime = time;
        MapTransform = GameObject.Find("MapGrid").transform;
        MapMultiplierX = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        MapMultiplierY = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
    }

    /// <summary>
    /// Asks the bounties manager for a dungeon event. When one comes back, the event's name is put
    /// on a random tile so the tile can trigger it. With no tile found, the event stays in
    /// BountyEvent but is attached nowhere.
    /// </summary>
    public void SetBountyEvent()
    {
        BountyEvent = new BountyTile();
        BountyEvent.Event = RealmSimManager.Instance.BountiesManager.DoDungeonEventCheck();
        if (BountyEvent.Event != null)
        {
            BountyEvent.Tile = TioDungeons.Instance.GetRandomTile(true);
            if (BountyEvent.Tile != null)
                BountyEvent.Tile.scriptedEventName = BountyEvent.Event.EventName;
        }
    }

    public List<TilePathObject> TilesPaths = new List<TilePathObject>();
    private List<TioDungeonTile> Tiles = new List<TioDungeonTile>();
    private Dictionary<TileObject, TioDungeonTile> TilesFromObject = new Dictionary<TileObject, TioDungeonTile>();
    public List<TioDungeonTile> VisibleTiles = new List<TioDungeonTile>();
    public TioDungeonTile CurrentTile { get; private set; }

    private bool IsScouting;
    public float MapMultiplierX = 1;
    public float MapMultiplierY = 1;
    public bool LastMoveToRight = true;
    public bool IsCamAnimating;
    private Vector3 FocusOnPosition;

    /// <summary>
    /// Scouting only starts from a tile next to the current one that has not been scouted or
    /// visited. The hint is removed before the animation coroutine starts.
    /// </summary>
    public void ScoutTile(TioDungeonTile tile)
    {
        if (tile.BeenScouted || tile.TileObject.hasPartyVisitedHere || !GetNeighborTiles(tile).Contains(CurrentTile))
            return;

        tile.RemoveScoutHint();
        SystemsManager.Instance.StartChildCoroutine(RunScoutingAnimations(tile));
    }

    /// <summary>
    /// Hiding only drops the tile from VisibleTiles. Showing adds it at most once, and can also
    /// reveal its adjacent paths. VisibleTiles drives the camera bounds in Update.
    /// </summary>
    public void SetTileVisible(TioDungeonTile tile, bool visible, bool showPathsOffTile)
    {
        if (!visible)
        {
            VisibleTiles.Remove(tile);
            return;
        }
        if (!VisibleTiles.Contains(tile))
            VisibleTiles.Add(tile);

        if (showPathsOffTile)
            ShowTilePaths(tile);
    }

    /// <summary>
    /// The path looked up is the grid cell beside the target tile, on the side facing the current
    /// tile. A blocked or locked path never allows the move and instead starts the path's scripted
    /// NPC event, but only when the map is ready and the camera is still. A free move also needs
    /// the target to be a direct neighbour, and it spends one MoveTile of dungeon time.
    /// </summary>
    public bool TryMoveToMapTile(TioDungeonTile tile)
    {
        LastTilePathAccessed = GetTilePath(tile, CurrentTile);
        if (LastTilePathAccessed != null && (LastTilePathAccessed.Blocked || LastTilePathAccessed.Locked))
        {
            if(!IsCamAnimating && IsReadyToMove)
                NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest,
                    LastTilePathAccessed.scriptedEventName);
            return false;
        }

        if (tile != null && !IsCamAnimating && IsReadyToMove && 
            GetNeighborTiles(CurrentTile).Contains(tile))
        {
            SetNewCurrentTile(tile);
            DungeonTime.AdvanceTime(TimeActionEnum.MoveTile);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns where b lies relative to a by testing the four neighbours in order: left, right, up,
    /// down. Negative y counts as up.
    /// </summary>
    private Directions GetTileDirection(TioDungeonTile a, TioDungeonTile b)
    {
        TioDungeonTile adjacent = GetTileInDirection(a, -1, 0);
        if (adjacent != null && adjacent == b)
            return Directions.Left;
        adjacent = GetTileInDirection(a, 1, 0);
        if (adjacent != null && adjacent == b)
            return Directions.Right;

        adjacent = GetTileInDirection(a, 0, -1);
        if (adjacent != null && adjacent == b)
            return Directions.Up;
        adjacent = GetTileInDirection(a, 0, 1);
        if (adjacent != null && adjacent == b)
            return Directions.Down;

        return Directions.None;
    }

    /// <summary>
    /// Picks the cell next to a that faces b, testing the x difference before the y difference.
    /// Example: a at (6,4) and b at (4,4) gives 6-4 &gt; 0, so cell (5,4) is returned. The cast
    /// yields null when that cell is not a path. Returns null for equal or null tiles.
    /// </summary>
    public TilePathObject GetTilePath(TioDungeonTile a, TioDungeonTile b)
    {
        if (a == b || a == null || b == null)
            return null;

        if (a.TileObject.x - b.TileObject.x > 0)
        {
            return TioDungeons.Instance.TileGrid[a.TileObject.x - 1, a.TileObject.y] as TilePathObject;
        }
        else if (a.TileObject.x - b.TileObject.x < 0)
        {
            return TioDungeons.Instance.TileGrid[a.TileObject.x + 1, a.TileObject.y] as TilePathObject;
        }
        else if (a.TileObject.y - b.TileObject.y < 0)
        {
            return TioDungeons.Instance.TileGrid[a.TileObject.x, a.TileObject.y + 1] as TilePathObject;
        }
        else if (a.TileObject.y - b.TileObject.y > 0)
        {
            return TioDungeons.Instance.TileGrid[a.TileObject.x, a.TileObject.y - 1] as TilePathObject;
        }

        return null;
    }

    /// <summary>
    /// The scout direction is the grid offset to the chosen neighbour, normalised. Neighbours are
    /// two cells apart, so (2,0) becomes (1,0), and the int casts below step exactly one axis.
    /// </summary>
    IEnumerator RunScoutingAnimations(TioDungeonTile tile)
    {
        IsScouting = true;
        AbortScouting = false;
        Vector2 dir = new Vector2(tile.TileObject.x - CurrentTile.TileObject.x, tile.TileObject.y - CurrentTile.TileObject.y);
        dir.Normalize();

        List<TioDungeonTile> tilesToScout = new List<TioDungeonTile>();

        FModSounds.Instance.PlayOneShot(FModEvents.LightTorch);
        yield return new WaitForSeconds(.3f);
        FModSounds.Instance.PlayOneShot(FModEvents.ScoutingTile);
        PlayScoutingAnim(tile);
        tilesToScout.Add(tile);
        tile.UpdateConnections();
        tile.ScoutCheck();
        yield return new WaitForSeconds(.4f);
        // The guild upgrade sets how many further steps scouting may try. A step that only turns
        // still uses up one of them.
        int numLeftToScout = GuildManager.Instance.Upgrades.GetScoutingDistance();
        while (numLeftToScout > 0 && !AbortScouting)
        {
            // Continues from the last tile scouted, so scouting runs in a line away from the
            // party.
            TioDungeonTile newTile = GetTileInDirection(tilesToScout[tilesToScout.Count - 1], (int)dir.x, (int)dir.y);
            if (newTile == null)
            {
                // GetNeighborTiles returns slots in the order up, right, down, left. When moving
                // horizontally hits a dead end, scouting turns toward whichever of up or down is
                // the only open side. Example: up empty and down present gives (0,1), which is
                // down. When both or neither are open, scouting stops.
                List<TioDungeonTile> neighbors = GetNeighborTiles(tilesToScout[tilesToScout.Count - 1]);
                if (dir.x != 0)
                {
                    if (neighbors[0] == null && neighbors[2] != null)
                        dir = new Vector2(0, 1);
                    else if (neighbors[2] == null && neighbors[0] != null)
                        dir = new Vector2(0, -1);
                    else
                        break;
                }
                else if (dir.y != 0)
                {
                    // The vertical case works the same way with the right and left slots. Left
                    // empty and right present turns to (1,0).
                    if (neighbors[3] == null && neighbors[1] != null)
                        dir = new Vector2(1, 0);
                    else if (neighbors[1] == null && neighbors[3] != null)
                        dir = new Vector2(-1, 0);
                    else
                        break;
                }
            }
            else
            {
                // Stops at ground that is already known, so scouting never re-reveals tiles.
                if (newTile.BeenScouted || newTile.TileObject.hasPartyVisitedHere)
                    break;

                if(newTile.TileObject.secret != null)
                {
                    newTile.TileObject.secret.DoSearch();
                }

                FModSounds.Instance.PlayOneShot(FModEvents.ScoutingTile);
                PlayScoutingAnim(newTile);
                newTile.UpdateConnections();
                newTile.ScoutCheck();
                tilesToScout.Add(newTile);
                yield return new WaitForSeconds(.4f);
            }
            --numLeftToScout;
        }

        IsScouting = false;
        // Time is charged per tile scouted, including the first, capped at 3. Five tiles scouted
        // cost 3 units.
        DungeonTime.AdvanceTime(TimeActionEnum.Scouting, Mathf.Min(3, tilesToScout.Count));
    }

    /// <summary>
    /// Spawns the scouting effect prefab at the tile's world position. Nothing here destroys it.
    /// </summary>
    void PlayScoutingAnim(TioDungeonTile tile)
    {
        MonoBehaviour.Instantiate(
            Loader.Instance.LoadAsset("Prefabs/Dungeons/_Exploration/ScoutingAnimation.prefab", BundleEnum.Dungeons),
            tile.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// The first call has no previous tile, so it snaps the camera straight to the new tile instead
    /// of tweening. Later calls clear the old tile's current mark and record whether the move went
    /// right in world x.
    /// </summary>
    public void SetNewCurrentTile(TioDungeonTile tile)
    {
        if(CurrentTile == null)
        {
            CameraAnimManager.Instance.ForceCameraPositionImmediately(tile.CachedWorldPosition);
            SetParticlesEnabled(true);
        }

        if (CurrentTile != null)
        {
            CurrentTile.SetAsCurrent(false);
            LastMoveToRight = CurrentTile.transform.position.x < tile.transform.position.x;
        }
        CurrentTile = tile;

        if (CurrentTile != null)
        {
            // Setting the focus target before the coroutine starts keeps FocusOnPosition correct
            // even while the coroutine is still waiting on time animations.
            FocusOnPosition = CurrentTile.CachedWorldPosition;
            SystemsManager.Instance.StartChildCoroutine(FocusOnTile(CurrentTile));

            CurrentTile.UpdateConnections();
            CurrentPathBlocked = ShowTilePaths(CurrentTile);
        }
    }

    /// <summary>
    /// Collects the four cells next to the tile, in the order right, left, up, down. Cells that are
    /// not paths are dropped, so the list has zero to four entries.
    /// </summary>
    public List<TilePathObject> GetNeighborPaths(TioDungeonTile tile)
    {
        List<TilePathObject> tileList = new List<TilePathObject>()
        {
            TioDungeons.Instance.TileGrid[tile.TileObject.x+1, tile.TileObject.y] as TilePathObject,
            TioDungeons.Instance.TileGrid[tile.TileObject.x-1, tile.TileObject.y] as TilePathObject,
            TioDungeons.Instance.TileGrid[tile.TileObject.x, tile.TileObject.y - 1] as TilePathObject,
            TioDungeons.Instance.TileGrid[tile.TileObject.x, tile.TileObject.y + 1] as TilePathObject,
        };
        tileList.RemoveAll(d => d == null);
        return tileList;
    }

    /// <summary>
    /// Marks every adjacent path as shown, then refreshes the neighbour tiles. It passes whether
    /// this tile is the current one, so neighbours of the current tile refresh differently from
    /// neighbours of a tile that is only scouted.
    /// </summary>
    public bool ShowTilePaths(TioDungeonTile tile)
    {
        bool pathBlocked = false;
        foreach(TilePathObject path in GetNeighborPaths(tile))
        {
            path.HasShown = true;
            path.Show(true);
        }

        foreach(TioDungeonTile neighborTile in GetNeighborTiles(tile))
        {
            if(neighborTile != null)
                neighborTile.UpdateConnections( CurrentTile == tile );
        }
        return pathBlocked;
    }

    /// <summary>
    /// Sets IsCamAnimating, which blocks TryMoveToMapTile and IsIdle. It waits before and after the
    /// camera move while DungeonTime blocks input.
    /// </summary>
    IEnumerator FocusOnTile(TioDungeonTile tile)
    {
        IsCamAnimating = true;

        while (DungeonTime.IsBlockingInput())
            yield return null;

        Vector3Tween tween = new Vector3Tween();
        tween.Start(CameraAnimManager.Instance.CameraPosition, tile.CachedWorldPosition,
            MoveToTileTimeLength, ScaleFuncs.Linear);
        FocusOnPosition = tile.CachedWorldPosition;

        // A first arrival at the entrance snaps the camera instead of tweening. It also hides the
        // party figures when the tile carries a scripted event, which then plays over an empty
        // tile.
        if (tile.TileObject.isEntrance && !tile.TileObject.hasPartyVisitedHere)
        {
            CameraAnimManager.Instance.CameraPosition = tile.CachedWorldPosition;
            if(tile.TileObject.scriptedEventName != "")
                TioDungeons.Instance.PartyFigures.gameObject.SetActive(false);
        }
        else
        {
            TioDungeons.Instance.PartyFigures.gameObject.SetActive(true);
            // Steps the linear tween one frame at a time until it finishes, writing each value to
            // the camera.
            while(tween.State == TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                CameraAnimManager.Instance.CameraPosition = tween.CurrentValue;
                yield return 0;
            }
        }

        while (DungeonTime.IsBlockingInput())
            yield return null;

        tile.SetAsCurrent(true);

        // The blocked-path dialogue uses the first living party member as speaker. It plays only
        // while the tile's DialoguePlayed flag is unset.
        if (CurrentPathBlocked && !CurrentTile.TileObject.DialoguePlayed)
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.BLOCKED_PATH_TILE, 
                PartyManager.Instance.GetCurrentAliveParty()[0]);
            DynamicDialogueManager.Instance.PlayDialogue();
        }
    }

    /// <summary>
    /// Looks one cell away for a path, then two cells away for the tile behind it. Example: tile
    /// (4,6) with offset (1,0) checks path (5,6) and returns the tile at (6,6). A blocked or locked
    /// path still returns its tile, but it sets the static AbortScouting as a side effect, even for
    /// callers that are not scouting. The dictionary lookup throws if the far cell holds an object
    /// DisplayMap never registered.
    /// </summary>
    public TioDungeonTile GetTileInDirection(TioDungeonTile tile, int x, int y)
    {
        TileObject object0 = tileInDir(tile, x, y);
        if (object0 is TilePathObject)
        {
            TilePathObject path = (TilePathObject)object0;
            if (path.Blocked || path.Locked)
                AbortScouting = true;

            TileObject object1 = tileInDir(tile, x * 2, y * 2);
            if (object1 != null)
                return TilesFromObject[object1];
        }
        return null;
    }

    /// <summary>
    /// Bounds test on the grid. Index 0 on either axis fails the &gt; 0 check, so that row and
    /// column always read as empty.
    /// </summary>
    TileObject tileInDir(TioDungeonTile tile, int x, int y)
    {
        TioDungeons tio = TioDungeons.Instance;

        if (tile.TileObject.x + x > 0 && tile.TileObject.x + x < tio.TileGrid.GetLength(0) &&
            tile.TileObject.y + y > 0 && tile.TileObject.y + y < tio.TileGrid.GetLength(1))
            return tio.TileGrid[tile.TileObject.x + x, tile.TileObject.y + y];

        return null;
    }

    /// <summary>
    /// Always returns four entries in the order up, right, down, left, with null for a missing
    /// neighbour. Callers index these slots by position.
    /// </summary>
    public List<TioDungeonTile> GetNeighborTiles(TioDungeonTile tile)
    {
        List<TioDungeonTile> list = new List<TioDungeonTile>();
        TioDungeons tio = TioDungeons.Instance;

        TioDungeonTile up = GetTileInDirection(tile, 0, -1);
        TioDungeonTile right = GetTileInDirection(tile, 1, 0);
        TioDungeonTile down = GetTileInDirection(tile, 0, 1);
        TioDungeonTile left = GetTileInDirection(tile, -1, 0);

        if (up != null)
            list.Add(up);
        else
            list.Add(null);

        if (right != null)
            list.Add(right);
        else
            list.Add(null);

        if (down != null)
            list.Add(down);
        else
            list.Add(null);

        if (left != null)
            list.Add(left);
        else
            list.Add(null);


        return list;
    }
    /// <summary>
    /// Linear search over the built tiles. Returns null before DisplayMap has run or when no tile
    /// is an exit.
    /// </summary>
    public TioDungeonTile GetExitTile()
    {
        foreach (TioDungeonTile tile in Tiles)
        {
            if (tile.TileObject.isExit.Value)
                return tile;
        }
        return null;
    }

    /// <summary>
    /// Returns null instead of throwing when the object has no visual.
    /// </summary>
    public TioDungeonTile GetMapTile(TileObject tile)
    {
        TioDungeonTile output = null;
        TilesFromObject.TryGetValue(tile, out output);
        return output;
    }

    /// <summary>
    /// Clamps the camera to the visible tiles' extent, plus 35% of the screen size on each side,
    /// whenever it is not tweening. Example: one visible tile at x 500 on a 1000-wide screen keeps
    /// camera x within 150 to 850. On the Y axis the names are swapped: maxY tracks the lower bound
    /// and minY the upper.
    /// </summary>
    public void Update()
    {
        if (!IsCamAnimating)
        {
            float minX = 99999;
            float maxX = -99999;

            float minY = -99999;
            float maxY = 99999;
            foreach (TioDungeonTile tile in VisibleTiles)
            {
                if (tile.transform.position.x < minX)
                    minX = tile.transform.position.x - Screen.width * 0.35f;
                if (tile.transform.position.x > maxX)
                    maxX = tile.transform.position.x + Screen.width * 0.35f;


                if (tile.transform.position.y < maxY)
                    maxY = tile.transform.position.y - Screen.height * 0.35f;
                if (tile.transform.position.y > minY)
                    minY = tile.transform.position.y + Screen.height * 0.35f;
            }

            Vector3 camPos = CameraAnimManager.Instance.CameraPosition;

            camPos = new Vector3(Mathf.Min(maxX, Mathf.Max(minX, camPos.x)),
                                Mathf.Min(minY, Mathf.Max(maxY, camPos.y)),
                                camPos.z);

            CameraAnimManager.Instance.CameraPosition = camPos;
        }
    }

    /// <summary>
    /// The first call builds all tile objects. Any later call, with Tiles already filled, only
    /// plays the fade-in animation again.
    /// </summary>
    public void DisplayMap(List<TileObject> occupiedTiles, TileObject curTile)
    {
        TioDungeons.Instance.READY_TO_TRANSITION_IN = true;
        if (Tiles == null || Tiles.Count == 0)
        {
            Tiles = new List<TioDungeonTile>();
            int xMod = 174;
            int yMod = 106;
            Transform grid = GameObject.Find("MapGrid").transform;
            TioDungeonTile FinalTileToExit = null;
            
            GameObject normalTilePrefab = Loader.Instance.LoadAsset("Prefabs/Dungeons/_Tiles/MapTileNormal.prefab", BundleEnum.Dungeons);

            int i = 0;

            foreach (TileObject t in occupiedTiles)
            {
                float mappedXAxis = t.x;
                float mappedYAxis = t.y;

                // Projects grid coordinates onto an isometric layout. Example: t at (4,2) gives x
                // = (4+2)*0.5*174 = 522 and y = (4-2)*0.5*106 = 106. Flooring keeps tiles on whole
                // units.
                float x = (mappedXAxis + mappedYAxis) * 0.5f * xMod;
                float y = (mappedXAxis - mappedYAxis) * 0.5f * yMod;

                GameObject newTile = MonoBehaviour.Instantiate(normalTilePrefab, grid);
                newTile.transform.position = new Vector3(Mathf.Floor(x), Mathf.Floor(y));

                TioDungeonTile mapTile = newTile.GetComponent<TioDungeonTile>();
                mapTile.TileObject = t;
                mapTile.CachedWorldPosition = newTile.transform.position;

                Tiles.Add(mapTile);
                TilesFromObject[t] = mapTile;
                mapTile.UpdateConnections(false);

                // The tile matching curTile by coordinates becomes the starting tile. On the level
                // named 1x1, the party's pending load event moves onto it and is cleared so it
                // fires once.
                if (curTile.x == t.x && curTile.y == t.y)
                {
                    FinalTileToExit = mapTile;

                    if(LevelData.Options.NameIdentifier == "1x1")
                    {
                        FinalTileToExit.TileObject.scriptedEventName = PartyManager.Instance.EventToPlayOnLoad;
                        PartyManager.Instance.EventToPlayOnLoad = "";
                    }
                }

                ++i;
            }

            // Runs only after every tile is registered, so each TilesFromObject lookup here finds
            // its tile. Visited tiles get their connections, icon and cleared fog back.
            foreach (TileObject t in occupiedTiles)
            {
                if (t.hasPartyVisitedHere)
                {
                    TilesFromObject[t].UpdateConnections(true);
                    TilesFromObject[t].EventIcon.ShowIcon(t);
                    TilesFromObject[t].ClearFog(); 
                }
            }
            SetNewCurrentTile(FinalTileToExit);
            TioDungeons.Instance.SetPartyFiguresPosition(FinalTileToExit);

            SystemsManager.Instance.StartCoroutine(_playDungeonIntroAudio());
            IsReadyToMove = true;
            ShowingMap = true;
            DungeonTime.SetVisible(true);
        }
        else
            SystemsManager.Instance.StartCoroutine(AnimateTilesIn());
    }

    /// <summary>
    /// Waits half a second, then polls every 0.1 s until the map is idle or the world leaves the
    /// dungeon. It plays the floor sound and music only if still in the dungeon.
    /// </summary>
    private IEnumerator _playDungeonIntroAudio()
    {
        yield return new WaitForSeconds(.5f);

        while (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON &&
            !IsIdle)
        {
            yield return new WaitForSeconds(.1f);
        }

        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.EnterNewFloorTextUi);
            FModSounds.Instance.PlayRegionalSpecificMusic();
        }

    }

    /// <summary>
    /// Shown again after AnimateTilesOut. Resetting the scale undoes the growth from
    /// ShowCurTileAnimOut, and only tiles already marked visible fade in. Movement stays disabled
    /// until the paths are shown again.
    /// </summary>
    public IEnumerator AnimateTilesIn()
    {
        IsReadyToMove = false;
        List<Vector3Tween> tweens = new List<Vector3Tween>();
        List<TioDungeonTile> tempTileList = new List<TioDungeonTile>(Tiles);

        foreach (TioDungeonTile tile in Tiles)
        {
            tile.transform.localScale = Vector3.one;
            if (tile.IsVisible)
                tile.FadeIn();
        }
        TioDungeons.Instance.SetPartyFiguresPosition(CurrentTile);

        SystemsManager.Instance.StartCoroutine(FocusOnTile(CurrentTile));

        while (tweens.Count > 0)
        {
            for (int i = 0; i < tweens.Count; ++i)
            {
                Vector3Tween v = tweens[i];
                if (v.State != TweenState.Running)
                {
                    tweens.RemoveAt(i);
                    tempTileList.RemoveAt(i--);
                    continue;
                }

                if (tempTileList[i] == null)
                    break;

                v.Update(Time.deltaTime);
                tempTileList[i].transform.position = v.CurrentValue;
            }
            yield return null;
        }

        foreach (TilePathObject path in TilesPaths)
            path.Show(true);

        IsReadyToMove = true;

        // A tile's sprite shows if it was visited, scouted or is visible.
        foreach (TioDungeonTile tile in Tiles)
        {
            bool showSprite = tile.TileObject.hasPartyVisitedHere || tile.BeenScouted || tile.IsVisible;
            tile.UpdateConnections(showSprite, showSprite);
        }

        DungeonTime.SetVisible(true);
        ShowingMap = true;

        // After the map-display dialogue, waits for idle and then autosaves. The save is skipped
        // if an object tagged ExpeditionSummary appears during the wait, or if the party is no
        // longer in a dungeon. With no living party members, the dialogue, save and music are all
        // skipped.
        if (PartyManager.Instance.GetCurrentAliveParty().Count > 0)
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.DISPLAY_MAP, 
                PartyManager.Instance.GetCurrentAliveParty()[0]);
            DynamicDialogueManager.Instance.PlayDialogue();

            bool doAutoSave = true;
            while (!IsIdle)
            {
                if (GameObject.FindGameObjectWithTag("ExpeditionSummary") != null)
                {
                    doAutoSave = false;
                    break;
                }

                yield return null;
            }

            if (doAutoSave && !TioDungeons.Instance.NotInADungeon)
            {
                SaveLoadManager.Instance.DoAutoSave();
            }
            if (!TioDungeons.Instance.NotInADungeon)
            {
                FModSounds.Instance.PlayRegionalSpecificMusic();
            }
        }
    }

    public int CurrentTime { get { return DungeonTime.CurrentTime; } }
    public int MaxTime { get; private set; }

    /// <summary>
    /// Straight-line grid distance, truncated to an int. The grid interleaves paths and tiles, so
    /// adjacent tiles are 2 apart, and (0,0) to (3,4) gives 5.
    /// </summary>
    public int TileDistance(TioDungeonTile t0, TioDungeonTile t1)
    {
        return (int)Vector2.Distance(new Vector2(t1.TileObject.x, t1.TileObject.y),
            new Vector2(t0.TileObject.x, t0.TileObject.y));
    }

    private void SetParticlesEnabled(bool enabled)
    {
    }

    /// <summary>
    /// Hides the time display and paths and blocks movement. It waits half a second only when still
    /// in a dungeon, then starts the current tile's grow animation without waiting for it.
    /// </summary>
    public IEnumerator AnimateTilesOut()
    {
        DungeonTime.SetVisible(false);
        ShowingMap = false;
        IsReadyToMove = false;
        TilesAnimating = true;
        foreach (TilePathObject path in TilesPaths)
        {
            path.Show(false);
        }

        List<TweenTileObj> tweeningTiles = new List<TweenTileObj>();

        List<TioDungeonTile> tempList = new List<TioDungeonTile>(Tiles);
        tempList.Remove(CurrentTile);
        CurrentTile.UpdateConnections(false);
        if(!TioDungeons.Instance.NotInADungeon)
            yield return new WaitForSeconds(.5f);

        SystemsManager.Instance.StartChildCoroutine(ShowCurTileAnimOut());
        TilesAnimating = false;
    }

    /// <summary>
    /// Grows the current tile by 3 on every axis over one second with a sine ease-in, so a scale of
    /// 1 ends at 4. AnimateTilesIn resets the scale afterwards.
    /// </summary>
    IEnumerator ShowCurTileAnimOut()
    {
        Vector3Tween animTween = new Vector3Tween();
        Transform mapTransform = CurrentTile.transform;
        animTween.Start(mapTransform.localScale, mapTransform.localScale + (Vector3.one * 3), 
            1, ScaleFuncs.SineEaseIn);

        while(animTween.State == TweenState.Running)
        {
            animTween.Update(Time.deltaTime);
            mapTransform.localScale = animTween.CurrentValue;
            yield return null;
        }
    }

    /// <summary>
    /// Write order must match LoadData exactly: level data, both multipliers, time, then the three
    /// flags. Paths are written separately by SavePathsData.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        LevelData.SaveData(writer);
        writer.Write(MapMultiplierX);
        writer.Write(MapMultiplierY);
        DungeonTime.SaveData(writer);
        writer.Write(TilesAnimating);
        writer.Write(ShowingMap);
        writer.Write(CurrentPathBlocked);
    }

    /// <summary>
    /// Writes a count first so LoadPathsData knows how many paths to read back.
    /// </summary>
    public void SavePathsData(ES2Writer writer)
    {
        writer.Write(TilesPaths.Count);
        foreach (TilePathObject path in TilesPaths)
            path.SaveData(writer);
    }

    /// <summary>
    /// Creates a fresh LevelData before reading, replacing any previous one.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        LevelData = new LevelData();
        LevelData.LoadData(reader);  
        MapMultiplierX = reader.Read<float>();
        MapMultiplierY = reader.Read<float>();
        DungeonTime.LoadData(reader);
        TilesAnimating = reader.Read<bool>();
        ShowingMap = reader.Read<bool>();
        CurrentPathBlocked = reader.Read<bool>();
    }

    /// <summary>
    /// Adds the loaded paths onto TilesPaths without clearing it first. TileGrid must already be
    /// filled, because each path is linked back to its tiles through the grid.
    /// </summary>
    public void LoadPathsData(ES2Reader reader)
    {
        int paths = reader.Read<int>();
        for (int i = 0; i < paths; ++i)
        {
            TilePathObject path = new TilePathObject();
            path.LoadData(reader);
            TilesPaths.Add(path);
        }

        foreach (TilePathObject path in TilesPaths)
        {
            // Candidate cells are left, right, up, down. The first two non-null cells become the
            // path's ends, so at least two must exist, or the indexing throws.
            List<TileObject> connectedTiles = new List<TileObject>();
            connectedTiles.Add(TioDungeons.Instance.TileGrid[path.x - 1, path.y]);
            connectedTiles.Add(TioDungeons.Instance.TileGrid[path.x + 1, path.y]);
            connectedTiles.Add(TioDungeons.Instance.TileGrid[path.x, path.y - 1]);
            connectedTiles.Add(TioDungeons.Instance.TileGrid[path.x, path.y + 1]);
            connectedTiles = connectedTiles.FindAll(d => d != null);
            path.InitTilePath(connectedTiles[0], connectedTiles[1]);
        }

        // Refreshes the neighbours of each visited or scouted tile so revealed connections and
        // icons appear again. With no tiles built yet, this loop does nothing.
        foreach (TioDungeonTile tile in Tiles)
        {
            if (tile.TileObject.hasPartyVisitedHere ||
                tile.BeenScouted)
            {
                foreach (TioDungeonTile newtile in GetNeighborTiles(tile))
                {
                    if (newtile != null)
                    {
                        newtile.UpdateConnections(true);
                        newtile.EventIcon.ShowIcon(newtile.TileObject, false);
                        if (newtile.TileObject.hasPartyVisitedHere)
                            newtile.EventIcon.MarkAsVisited(false);
                    }
                }
            }
        } 
    }
}
