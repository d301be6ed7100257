/*
 * Drives a quest dungeon marker on the world map. ShowDungeon binds a quest, picks its sprite and
 * activates the object, which starts the inherited overhead-text coroutine that here waits for
 * that quest. A click checks travel guards, parks every other destination under DisabledNodes,
 * retargets and rescans the A* graph, and asks the player icon to search a path; the
 * pathfinding-complete event then calls FinishedSearchingPath, which opens the travel popup and
 * restores the parked nodes by index. Each frame, Update shows an edge-of-screen pointer while the
 * marker is outside the camera view and the city view is closed.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using TMPro;
using TIO.Msgs;
using TIO.Msgs.Msgs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using TIO.Quests;

public class DungeonTravelDestinationObj : TravelDestinationObj
{
    /// <summary>
    /// Cache for ClosestCity, filled lazily by SetClosestCity on first read.
    /// </summary>
    protected string mClosestCity = "";

    public bool IsInCity;

    //used to determine if the tooltip and travelpaths color of the icons
    public bool IsGeneric = true;
    public string mQuestNodeName = "";

    public string Region = "";

    [SerializeField] protected SpriteRenderer Art;
    [SerializeField] protected SpriteRenderer Marker;

    protected CachedQuest Quest;

    /// <summary>
    /// Screen-edge indicator created and positioned by Update; it is destroyed when the marker
    /// comes back into view, when a quest is rebound, or by SetAsInactive.
    /// </summary>
    protected GameObject OffScreenPointer;
    /// <summary>
    /// oldParent and disabledNodes are parallel: entry i of oldParent is the original parent of
    /// disabledNodes[i], written in OnPointerClick and read back in FinishedSearchingPath. The
    /// empty array keeps that loop harmless if it runs before any click.
    /// </summary>
    List<Transform> oldParent = new List<Transform>();
    TravelDestinationObj[] disabledNodes = new TravelDestinationObj[0];

    /// <summary>
    /// Location is the GameObject name, not the display Name that ShowDungeon sets from the quest.
    /// </summary>
    public string Location { get { return name; } }
    public string QuestNodeName { get { return mQuestNodeName; } set { mQuestNodeName = value; } }

    //These are just for when generating Quest Dungeons based on a closest city
    public string ClosestCity
    {
        get
        {
            if (mClosestCity == "")
            {
                SetClosestCity();
            }
            return mClosestCity;
        }
    }

    void SetClosestCity()
    {
        // Linear scan over the counties of the kingdom named by Region, keeping the nearest by
        // world-space distance; on a tie the earlier county wins. The kingdom needs at least one
        // county, or closestCity stays null and reading UniqueId throws.
        float closestDist = 999999;
        CityDetails closestCity = null;
        var region = RealmSimManager.Instance.GetKingdom(Region);
        foreach (var city in region.counties)
        {
            var dist = Vector2.Distance(city.stageObject.transform.position, transform.position);
            if (dist < closestDist)
            {
                closestDist = dist;
                closestCity = city;
            }
        }
        mClosestCity = closestCity.UniqueId;
    }

    public override void AttemptToEnter()
    {
        // The enter-dungeon flow starts only when no scripted scene is triggered for arrival at a
        // quest destination.
        if (!ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_QUEST_DESTINATION_ARRIVAL))
        {
            SystemsManager.Instance.StartEnterDungeonScreenFlow(QuestNodeName, true);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        ShowOverhead(false);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
    }

    public void SetAsInactive()
    {
        if (OffScreenPointer != null)
        {
            Destroy(OffScreenPointer);
            OffScreenPointer = null;
        }

        DestroyOverheadText();
    }

    public virtual void ShowDungeon(CachedQuest quest)
    {
        // Dropping the old pointer makes Update build a new one, so its icons reflect the state of
        // the newly bound quest.
        if (OffScreenPointer != null)
        {
            Destroy(OffScreenPointer);
            OffScreenPointer = null;
        }

        // Quest is set before SetActive below, so the UpdateWhenLoaded coroutine started from
        // OnEnable does not wait on a null quest.
        Quest = quest;

        Name = quest.DungeonLocationName;

        MissionLocationEnum artType = quest.DungeonLocationArtType;
        try
        {
            MissionLocationArt artFile = null;
            // Custom art is looked up by id in the None bucket for this Terrain; otherwise a
            // random entry from the art type's list is used. A missing dictionary key, an empty
            // list (Random.Range(0, 0) gives 0, which is out of range) or an unmatched id all
            // throw and land in the catch, leaving the sprite unchanged.
            if (quest.Quest.DungeonMarkerCustomArt != "")
            {
                artFile = DynamicDataManager.Instance.MissionLocationArtByTerrainType[Terrain][MissionLocationEnum.None].Find((d) => d.Id == quest.Quest.DungeonMarkerCustomArt);
            }
            else
            {
                var list = DynamicDataManager.Instance.MissionLocationArtByTerrainType[Terrain][artType];
                artFile = list[UnityEngine.Random.Range(0, list.Count)];
            }
            
            Art.sprite = artFile.Art.Art;
        }
        catch (Exception)
        {
            UnityEngine.Debug.LogError("Tried to load a dungeon location image but couldn't find one. | " + Region + " " + (artType.ToString()));
        }

        // Activation runs OnEnable, which starts the overhead-text coroutine.
        gameObject.SetActive(true);
    }

    protected override void UpdateTextAndStuff()
    {
        base.UpdateTextAndStuff();
    }

    protected override IEnumerator UpdateWhenLoaded()
    {
        // Unlike the base version, this waits for a bound quest and skips the half-second delay.
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED || !DynamicDataManager.Instance.FinishedLoading || Quest == null)
        {
            yield return null;
        }

        if (mOverheadText == null)
        {
            // The mission text is placed last under UiTop, so it draws over the default texts that
            // the base class places first.
            mOverheadText = (MissionOverheadText)Instantiate(Loader.Instance.LoadAsset("Prefabs/WorldMap/Misc/MissionOverheadText.prefab"), GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<MissionOverheadText>();
            mOverheadText.ShowFrame(false);
            mOverheadText.GetComponent<MissionOverheadText>().SetQuest(Quest);
            mOverheadText.transform.SetAsLastSibling();
        }

        mOverheadText.SetText(this, transform.position);
    }

    public override void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "PlayerMapIcon")
        {

        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while the map is unloaded, the node is not travelable, the player is
        // already moving, or a bound quest is not ACTIVE; an unbound marker (Quest null) passes.
        if (WorldInfo.Instance.WorldMap.WorldMapIsLoaded == false)
        {
            return;
        }

        if (CanClickToTravelTo == false)
        {
            return;
        }

        if (mMap.IsTraveling)
        {
            return;
        }

        if (Quest != null && Quest.CurrentQuestState != QuestState.ACTIVE)
        {
            return;
        }

        // Subscribed before the search starts so the completion event is not missed;
        // FinishedSearchingPath unsubscribes itself.
        EventManager.Instance.OnPathfindingComplete += FinishedSearchingPath;

        //Disable all other travelpath nodes.
        TravelDestinationObj[] nodes = disabledNodes = FindObjectsOfType<TravelDestinationObj>();
        oldParent = new List<Transform>();
        Transform disabledNodesTransform = GameObject.Find("DisabledNodes").transform;
        for (int i = 0; i < nodes.Length; i++)
        {
            // A parent is recorded for every node, including this one, so indices stay aligned
            // with disabledNodes even though this node is not moved.
            oldParent.Add(nodes[i].transform.parent);
            if (nodes[i] != this)
            {
                nodes[i].transform.SetParent(disabledNodesTransform);
            }
        }

        if (mOverheadText != null)
        {
            Destroy(mOverheadText.gameObject);
        }

        //Pathing to destination.
        var pos = transform.position;
        // The TargetPos object is moved onto the marker and the A* graph is rescanned, with the
        // other destinations already parked, before the player icon searches its path.
        GameObject.Find("TargetPos").transform.position = pos;
        GameObject.Find("AStar").GetComponent<AstarPath>().Scan();
        WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().TrySearchPath();
        WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().Destination = this;

        WorldInfo.Instance.RefreshUiInfo();
    }

    private void Update()
    {
        // Bounds are the camera-centred screen rectangle with a 50-unit margin on the left, top
        // and bottom but none on the right. Example: camera x 1000 and width 1920 give a left edge
        // of 40, so a marker at x 80 counts as outside because 80 - 50 < 40.
        float checkLeftEdge = CameraAnimManager.Instance.CameraPosition.x - (Utility.ScreenWidth * 0.5f);
        float checkDownEdge = CameraAnimManager.Instance.CameraPosition.y - (Utility.ScreenHeight * 0.5f);
        bool outsideBounds = false;
        if (transform.position.x > checkLeftEdge + Utility.ScreenWidth)
        {
            outsideBounds = true;
        }
        else if (transform.position.x - 50 < checkLeftEdge)
        {
            outsideBounds = true;
        }
        else if (transform.position.y + 50 > checkDownEdge + Utility.ScreenHeight)
        {
            outsideBounds = true;
        }
        else if (transform.position.y - 50 < checkDownEdge)
        {
            outsideBounds = true;
        }
        // No indicator is shown while the city view is open.
        bool shouldShowWorldIndicator = outsideBounds && CityViewerController.Instance.IsInCity == false;
        if (shouldShowWorldIndicator)
        {
            if (OffScreenPointer == null)
            {
                // Created once per off-screen stretch; child 0 is shown (alpha 1) for a quest in
                // COMPLETE_BUT_STILL_ACTIVE and child 1 for any other state.
                CachedQuest quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(QuestNodeName);

                OffScreenPointer = GameObject.Instantiate(WorldInfo.Instance.WorldMap.OffscreenIndicatorPrefab, GameObject.Find("Canvas").transform);
                OffScreenPointer.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, quest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE ? 1 : 0);
                OffScreenPointer.transform.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, quest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE ? 0 : 1);
            }

            RectTransform canvasRect = GameObject.FindGameObjectWithTag("UiTop").GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            Vector2 pos = (Vector2)Utility.GetScreenPosFromWorldPosWithCanvas(transform.position, canvasRect, false);
            float rotation = 0;

            // The pointer is clamped to the canvas edge it crossed and rotated to face that edge;
            // a vertical clamp overrides the horizontal rotation. Example: pos (-30, -20) first
            // becomes x 50 with rotation 270, then the bottom check sets rotation 0 and, since 50
            // < 205, sets y to 120.
            if (pos.x - 50 < 0)
            {
                pos.x = 50;
                rotation = 270;
            }
            else if (pos.x + 110 > Utility.ScreenWidth)
            {
                pos.x = Utility.ScreenWidth - 110;
                rotation = 90;
            }

            if (pos.y - 70 < 0)
            {
                rotation = 0;
                if (pos.x < 205)
                {
                    pos.y = 120;
                }
                else
                {
                    pos.y = 70;
                }
            }
            else if (pos.y + 70 > Utility.ScreenHeight)
            {
                rotation = 180;

                // Near the top-right corner the pointer sits 150 below the top instead of 80, just
                // as it rises to 120 instead of 70 near the bottom-left.
                if (pos.x > UnityEngine.Screen.width - 414)
                {
                    pos.y = Utility.ScreenHeight - 150;
                }
                else
                {
                    pos.y = Utility.ScreenHeight - 80;
                }
            }

            RectTransform t = OffScreenPointer.GetComponent<RectTransform>();
            t.anchoredPosition = pos;
            // LookRotation(Vector3.forward) is the identity, so the result is a pure z rotation.
            Quaternion quat = Quaternion.LookRotation(Vector3.forward);
            quat *= Quaternion.Euler(0, 0, rotation);
            t.localRotation = quat;
        }
        else
        {
            if (OffScreenPointer != null)
            {
                Destroy(OffScreenPointer);
                OffScreenPointer = null;
            }
        }
    }

    void FinishedSearchingPath()
    {
        // Runs once per click through the pathfinding event: it opens the travel popup for this
        // marker, then puts every parked node back under its recorded parent.
        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().ShowDungeonTravelPop(Name, this);

        EventManager.Instance.OnPathfindingComplete -= FinishedSearchingPath;
        //Re-enabled all other travelpath nodes.
        TravelDestinationObj[] nodes = disabledNodes;
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] != this)
            {
                nodes[i].transform.SetParent(oldParent[i]);
            }
        }
    }
}
