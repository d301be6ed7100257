/*
 * Base for clickable world-map destinations. Start replaces TravelPathNode.Start without calling
 * it, so destinations keep their sprite visible and are neither registered for events nor given a
 * trigger collider. Enabling or hovering runs UpdateWhenLoaded as a coroutine, which waits for
 * quest, dialogue and dynamic data, pauses half a second, then creates an overhead text once (the
 * faction prefab for WorldFactionStageObject) and positions it. Hover adds an outline for dungeon
 * markers and shows the text frame, and exit removes both.
 */
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TravelDestinationObj : TravelPathNode
{
    private string mName = "";
    private string mUniqueId = "";
    protected GameObject mOutline;
    /// <summary>
    /// Created lazily by UpdateWhenLoaded and null until then, so callers check it first.
    /// </summary>
    protected OverheadText mOverheadText;

    //used to determine if the tooltip and travelpaths color of the icons
    protected bool AllowDefaultOverheadText = true;

    bool IsAnimating = false;
    bool IsWaitingToAnimate = false;

    protected override void Start()
    {
        mMap = WorldInfo.Instance.WorldMap;

        SpriteRenderer render = gameObject.GetComponent<SpriteRenderer>();
        if (render)
        {
            render.enabled = true;
        }
    }

    /// <summary>
    /// No-op hook; subclasses define what arrival does.
    /// </summary>
    public virtual void AttemptToEnter()
    {
        
    }

    public  void OnEnable()
    {
        UpdateTextAndStuff();
    }

    public virtual string Name
    {
        get { return mName; }
        set { mName = value; }
    }

    public virtual string UniqueId
    {
        get { return mUniqueId; }
        set { mUniqueId = value; }
    }

    protected virtual void UpdateTextAndStuff()
    {
        // Each call starts a new coroutine; the null check on mOverheadText keeps an existing text
        // from being recreated.
        StartCoroutine(UpdateWhenLoaded());
    }

    public void RefreshOverheadTextAndGraphics()
    {
        UpdateTextAndStuff();
    }

    protected virtual IEnumerator UpdateWhenLoaded()
    {
        while (!TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED || !DynamicDataManager.Instance.FinishedLoading)
        {
            yield return null;
        }

        //Wait for faction queries to come back... could result in a little pop
        yield return new WaitForSeconds(0.5f);

        if (mOverheadText == null && AllowDefaultOverheadText)
        {
            // Default texts go first under UiTop, so later siblings such as mission texts draw
            // over them.
            if (this is WorldFactionStageObject)
            {
                mOverheadText = (OverheadText)Instantiate(Loader.Instance.LoadAsset("Prefabs/WorldMap/Misc/FactionOverheadText.prefab"), GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<OverheadText>();
            }
            else
            {
                mOverheadText = (OverheadText)Instantiate(Loader.Instance.LoadAsset("Prefabs/WorldMap/Misc/OverheadText.prefab"), GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<OverheadText>();
            }

            mOverheadText.ShowFrame(false);
            mOverheadText.transform.SetAsFirstSibling();
        }

        //Show tavern entrance button
        if (GuildManager.Instance.DestinationNode == this)
        {
            // Checked here because ShowEnterButton does nothing before the text exists.
            ShowEnterButton(true);
        }

        if (mOverheadText != null)
        {
            mOverheadText.SetText(this, transform.position);
        }

      
    }

    public void SetOverheadTextAlphaIsVisible(bool vis)
    {
        if (mOverheadText != null)
        {
            if (vis)
            {
                mOverheadText.FadeIn();
            }
            else
            {
                mOverheadText.FadeOut();
            }
        } 
    }

    void OnDisable()
    {
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        ShowOverhead(false);
    }

    protected void ShowOverhead(bool checkForDestRequirements)
    {
        // Hover effects are skipped for non-travelable nodes and while the player is travelling.
        if (CanClickToTravelTo == false)
        {
            return;
        }

        if (mMap.IsTraveling)
        {
            return;
        }

        ShowOutline();

        UpdateTextAndStuff();

        if (mOverheadText != null)
        {
            mOverheadText.ShowFrame(true);
        }
    }

    protected void ShowOutline()
    {
        //Create outline
        if (this is DungeonTravelDestinationObj)
        {
            mOutline = Instantiate(GlobalPrefabs.Instance.ObjectOutline, Vector3.zero, Quaternion.identity);
            mOutline.transform.SetParent(transform, false);
        }
    }

    protected virtual bool DestinationAllowedTravelTo()
    {
        var world = WorldInfo.Instance.WorldMap;

        // An empty allow-list permits every destination; otherwise Name must be listed. Example:
        // the list {A} allows A and rejects B.
        if (world.DestinationsAllowedTravel.Count == 0)
        {
            return true;
        }

        if (world.DestinationsAllowedTravel.Contains(Name) == false)
        {
            return false;
        }

        return true;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (mOutline != null)
        {
            Destroy(mOutline);
        }

        if (mOverheadText != null)
        {
            mOverheadText.ShowFrame(false);
        }
    }

    public void DestroyOverheadText()
    {
        if (mOverheadText != null)
        {
            Destroy(mOverheadText.gameObject);
            mOverheadText = null;
        }
    }

    public void ShowEnterButton(bool vis)
    {
        if (mOverheadText != null)
        {
            mOverheadText?.ShowEnterButton(vis);
        }
    }

    /// <summary>
    /// No-op here; subclasses may react to the player icon.
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D col)
    {
    }
}
