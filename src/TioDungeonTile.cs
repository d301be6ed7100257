/*
 * Drives one tile of the dungeon map: its fog, reveal animation, event icon and pointer input. An
 * assigned TileObject supplies the tile's data and sets its depth, while Awake builds the tile
 * image and randomizes the fog shaders. UpdateConnections reveals the tile through the map manager
 * and marks it visible, and that flag gates click and hover handling. SetAsCurrent and MoveToTile
 * run when the party arrives: they record first visits and tween the event icon with a coroutine
 * that uses the shared EventTween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Tiles.DungeonEvents;

public class TioDungeonTile : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] public GameObject Highlight;
    [SerializeField] public GameObject ScoutIcon;
    [SerializeField] public DungeonTileEventIcon EventIcon;
    [SerializeField] public GameObject FogCollision;

    private TileObject mTileObject;
    public TileObject TileObject {
        get => mTileObject;
        set {
            // Depth is -(y - x). For example, x=2, y=5 gives z=-3, and x=5, y=2 gives z=3.
            // Assigning null stores null and leaves the position unchanged.
            mTileObject = value;
            if (value != null)
                transform.position = new Vector3(transform.position.x, transform.position.y, (-1) * (mTileObject.y - mTileObject.x));
        }
    }

    /// <summary>
    /// Reads and writes straight through to TileObject, so TileObject must be assigned first or
    /// this throws.
    /// </summary>
    public bool BeenScouted {
        get => TileObject.wasScouted;
        set => TileObject.wasScouted = value;
    }

    public TioTileImage Image;
    [SerializeField] public Animator AnimController;
    [SerializeField] public Transform ImageHolder;
    
    [SerializeField] public Animator FogAnimator;
    [SerializeField] public Animator FogAnimatorTop;
    [SerializeField] public ParticleSystem FogParticles;
    
    public GameObject TilePathPrefab;

    bool TopFogVisible = true;

    public bool IsVisible;

    [SerializeField]
    private SpriteRenderer[] FogMats;

    TinyTween.Vector2Tween EventTween = new TinyTween.Vector2Tween();

    public Vector3 CachedWorldPosition;

    public void Awake()
    {
        // Always uses the first prefab from the current tile settings. Passing false to SetParent
        // keeps the prefab's local layout under ImageHolder.
        Image = Instantiate(TioDungeons.Instance.GetCurrentTileSettingsDetails().TilePrefabs[0]).GetComponent<TioTileImage>();
        Image.transform.SetParent(ImageHolder, false);
        Highlight.SetActive(false);
        ScoutIcon.SetActive(false);
        FogCollision.SetActive(false);
        FogParticles.gameObject.SetActive(false);
        // Starting at a random normalized time keeps neighbouring tiles' fog out of step.
        FogAnimator.Play("TileFogAnim", 0, Random.Range(0f, 1f));
        //Randomize fog effect on start
        foreach (var item in FogMats)
        {
            // Reading .material gives this renderer its own material instance, so the changes
            // below affect only this tile.
            var mat = item.material;
            // The wave amplitude falls between 4.5 and 6.25 with a random sign. The scroll speed
            // falls between 0.08 and 0.16 with a random direction.
            var intensity = 6.25f - Random.Range(0f, 1.75f);
            if (Random.Range(0f, 1f) > 0.5f)
                intensity *= -1;
            var downward = Random.Range(0f, 1f) > 0.5f ? 1 : -1;
            mat.SetFloat("DistortionUV_WaveY_1", intensity);
            mat.SetFloat("DistortionUV_Speed_1", downward * (0.16f - Random.Range(0f, 0.08f)));
        }
    }

    public void ScoutCheck()
    {
        // The tile is marked scouted even when the perception roll below fails.
        BeenScouted = true;
        if (!TileObject.hasPartyVisitedHere)
        {
            var icon = ScriptedDialogueSceneManager.Instance.GetIconForEvent(TileObject.scriptedEventName);
            bool requiresPerceptionCheck = false;
            if (icon == TileEventIcon.Secret || icon == TileEventIcon.Hazard)
                requiresPerceptionCheck = true;

            if (requiresPerceptionCheck)
            {
                float chanceToDetect = PartyManager.Instance.GetPartyPerceptionChanceToDetect();
                chanceToDetect += GuildManager.Instance.Upgrades.GetScoutingPerceptionBonus();
                // The integer Random.Range gives 0 to 99. With chance 30 and bonus 10, rolls 0 to
                // 40 succeed, which is 41 of 100 outcomes.
                if (Random.Range(0, 100) <= chanceToDetect)
                    EventIcon.ShowIcon(TileObject, true);
                else
                    return;
            }
            else
                EventIcon.ShowIcon(TileObject, true);
        }
    }

    public void UpdateConnections(bool show = true)
    {
        UpdateConnections(show, false);
    }

    public void UpdateConnections(bool show, bool showTilePaths)
    {
        // Collision is switched off when hiding, or when the tile has not been shown yet.
        if (!show || !IsVisible)
            FogCollision.SetActive(false);

        TioDungeons.Instance.MapManager.SetTileVisible(this, show, showTilePaths);

        if (show)
        {
       
            TileEventIcon icon = ScriptedDialogueSceneManager.Instance.GetIconForEvent(TileObject.scriptedEventName);
            // Boss and Mission icons show as soon as the tile is revealed. Other icons wait for
            // scouting or a visit.
            if (icon == TileEventIcon.Boss || icon == TileEventIcon.Mission)
                EventIcon.ShowIcon(TileObject,true);
            
            FogCollision.SetActive(true);
            // IsVisible is only ever set to true here. Calling with show false leaves it
            // unchanged.
            IsVisible = true;
            AnimController.SetBool("Show", true);
            Image.FadeIn();
            FogParticles.gameObject.SetActive(true);
        }
    }

    public void FadeOut()
    {
        AnimController.SetBool("Show", false);
        Image.FadeOut();
    }

    public void FadeIn()
    {
        AnimController.SetBool("Show", true);
        Image.FadeIn();
    }
    
    public void SetAsCurrent(bool isCurrent)
    {
        if (ScoutIcon != null)
            ScoutIcon.SetActive(false);

        // The icon rises to y 145 on the current tile and sits at 71 otherwise.
        StartCoroutine(_PositionEventIcon(isCurrent ? new Vector2(0, 145) : new Vector2(0, 71)));
        if (!TileObject.hasPartyVisitedHere)
        {
            EventIcon.ShowIcon(TileObject, true);
            // NewTileExplored runs before the visited flag is set, so it still sees the tile as
            // unexplored.
            TioDungeons.Instance.NewTileExplored(this);
            TileObject.hasPartyVisitedHere = true;
        }
        else
        {
            TioDungeons.Instance.VisitingOldTile(this);
            EventIcon.MarkAsVisited(isCurrent);
            // A revisit clears the camera-animating flag directly here.
            TioDungeons.Instance.MapManager.IsCamAnimating = false;
        }
        EventManager.Instance.TriggerPlayerMoveToNewTile(this); //Forces the current tile to trigger events like fleeing from combat
    }

    IEnumerator _PositionEventIcon(Vector2 endPos)
    {
        // After a 0.3-second delay, any running tween is stopped in place. The new 0.5-second
        // tween then starts from wherever the icon currently is.
        yield return new WaitForSeconds(0.3f);
        EventTween.Stop(TinyTween.StopBehavior.AsIs);
        yield return new WaitForEndOfFrame();
        EventTween.Start(EventIcon.transform.localPosition, endPos, 0.5f, TinyTween.ScaleFuncs.SineEaseInOut);
        while (EventTween.State == TinyTween.TweenState.Running)
        {
            EventTween.Update(Time.deltaTime);
            EventIcon.transform.localPosition = EventTween.CurrentValue;
            yield return null;
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Only left clicks on visible tiles count. Whether a move actually happens is decided by
        // TioDungeons.
        if (IsVisible && eventData.button == PointerEventData.InputButton.Left)
        {
            TioInputManager.Instance.SetCursor(CursorType.HAND);
            TioDungeons.Instance.IfCanMoveToTileThenDo();
        }
    }
    
    public void ClearFog()
    {
        // TopFogVisible makes clearing happen once. Later calls do nothing.
        if (TopFogVisible)
        {
            TopFogVisible = false;
            FogAnimatorTop.SetTrigger("ClearFog");
            var main = FogParticles.main;
            // Triple speed plus disabled emission lets the existing fog particles finish quickly
            // without spawning new ones.
            main.simulationSpeed = 3;
            var emissionModule = FogParticles.emission;
            emissionModule.enabled = false;
        }
    }

    public void MoveToTile()
    {
        Highlight.SetActive(false);
        TioDungeons.Instance.SetPartyFiguresPosition(this);
        // Uses the same raised icon position as a current tile in SetAsCurrent.
        StartCoroutine(_PositionEventIcon(new Vector2(0, 145)));
        RemoveHints();
    }

    public void RemoveHints()
    {
    }

    public void RemoveScoutHint()
    {
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        // Skipping the tile that is already highlighted stops the hover sound and setup from
        // repeating.
        if (IsVisible && TioDungeons.Instance.CurHighlightedTile != this)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.HoverOverTile);
            Highlight.SetActive(true);
            TioInputManager.Instance.SetCursor(CursorType.MOVE);
            TioDungeons.Instance.SetHighlightedTile(this);
            // The path between this tile and the party's current tile is highlighted only when it
            // is blocked or locked.
            var path = TioDungeons.Instance.MapManager.GetTilePath(this, TioDungeons.Instance.MapManager.CurrentTile);
            if (path != null)
            {
                if (path.Blocked || path.Locked)
                {
                    path.SetHighlightBlockedPath(true);
                    return;
                }
            }
        }
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        if (IsVisible)
        {
            // Undoes the hover state: clears the highlight, hides the scout icon, restores the
            // hand cursor and unhighlights a blocked or locked path.
            TioDungeons.Instance.SetHighlightedTile(null);
            ScoutIcon.SetActive(false);
            Highlight.SetActive(false);
            TioInputManager.Instance.SetCursor(CursorType.HAND);
            var path = TioDungeons.Instance.MapManager.GetTilePath(this, TioDungeons.Instance.MapManager.CurrentTile);
            if (path != null)
            {
                if (path.Blocked || path.Locked)
                {
                    path.SetHighlightBlockedPath(false);
                    return;
                }
            }
        }
    }
}
