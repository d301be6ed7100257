/*
 * Ties one city marker on the world map to its CityDetails, found in RealmSimManager by the
 * lower-cased GameObject name, and drives its visuals and travel. Art, lights, hover states,
 * regional text and an off-screen turn-in pointer all read Data, which stays null until
 * SetInitialData finds the entry. A click starts pathfinding: every other TravelDestinationObj,
 * and _SEA for land trips, is parked under DisabledNodes, the A* graph is rescanned and a search
 * begins. The OnPathfindingComplete handler then restores parents from the parallel oldParent and
 * oldParentDestinations, unsubscribes itself, and either shows the travel popup or departs by sea.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using TIO.Debugger;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine.Experimental.Rendering.Universal;
using TIO.Quests;

public class CityStageObject : TravelDestinationObj
{
    public CityDetails Data;

    [SerializeField]
    private TextMeshProUGUI RegionalEventsText;
    [SerializeField]
    private TextMeshProUGUI RegionalEventsTextPrefab;
    [SerializeField]
    private Transform RegionalEventsWorldLoc;
    [SerializeField]
    private GameObject CapitalArt;
    [SerializeField]
    private GameObject MediumArt;
    [SerializeField]
    private GameObject SmallArt;
    [SerializeField]
    public RegionBorder Border;
    GameObject CurrentArtObject;

    [SerializeField]
    private GameObject HoverArt;
    [SerializeField]
    private GameObject DestroyedHoverArt;
    [SerializeField]
    private GameObject DestroyedArt;

    [SerializeField]
    private Transform CityLights;

    /// <summary>
    /// Candidate anchors for battle visuals; a spot counts as free while it has no child
    /// transforms.
    /// </summary>
    [SerializeField]
    private Transform[] PotentialBattleSpots;

    GameObject OffScreenPointer;
    int indexOfHouseToCheckAgainst;

    /// <summary>
    /// Scans in inspector order and returns the first spot with no children, so anything parented
    /// under a returned spot makes it taken for later calls.
    /// </summary>
    public Transform GetBattleSpot()
    {
        foreach (Transform battleSpot in PotentialBattleSpots)
        {
            if (battleSpot.childCount == 0)
            {
                return battleSpot;
            }
        }

        //None of the battle spots are empty
        return null;
    }

    WorldMap Map;

    /// <summary>
    /// Opens the town hub for this city only when Data is bound with a non-empty UniqueId and an
    /// object tagged WorldMapCanvas exists; otherwise the call does nothing.
    /// </summary>
    public override void AttemptToEnter()
    {
        var data = Data;
        if (data != null && data.UniqueId != "")
        {
            var wmui = GameObject.FindGameObjectWithTag("WorldMapCanvas");
            if (wmui != null)
            {
                wmui.GetComponent<WorldMapCanvasUi>().ShowTownHubScreenUi(data.UniqueId);
            }
        }
    }

    /// <summary>
    /// Set once the regional text has been parented to UiTop; LateUpdate keeps repositioning it
    /// only after that.
    /// </summary>
    bool RegionalEventsCanvasIsSet = false;





    /// <summary>
    /// Polls once per frame until RealmSimManager lists a city under this object's lower-cased
    /// name, so an object named Andilon binds to the key andilon; it waits indefinitely if no such
    /// entry appears.
    /// </summary>
    IEnumerator SetInitialData()
    {
        while (RealmSimManager.Instance.CitiesDictionary.ContainsKey(this.name.ToLowerInvariant()) == false)
        {
            yield return null;
        }
        Data = RealmSimManager.Instance.CitiesDictionary[this.name.ToLowerInvariant()];
        UpdateCityArt();
    }

    public void SetLightsVisible(bool turnOn)
    {
        StartCoroutine(_updateLights(turnOn));
    }

    IEnumerator _updateLights(bool vis)
    {
        // Nothing happens when the lights are already in the requested state; otherwise the change
        // waits one frame before applying.
        if(CityLights.gameObject.activeInHierarchy != vis)
        {
            yield return null;
            // A destroyed city always ends with its lights off, even when asked to turn them on.
            if (Data.Status == CityStatus.DESTROYED)
            {
                vis = false;
            }
            CityLights.gameObject.SetActive(vis);
            SpriteRenderer sprite = null;
            // Only the child named after this city's lower-cased UniqueId stays active, and its
            // SpriteRenderer is faded together with the Light2D.
            if (vis)
            {
                var lowerName = UniqueId.ToLowerInvariant();
                foreach (Transform child in CityLights)
                {
                    if (child.name != lowerName)
                    {
                        child.gameObject.SetActive(false);
                    }
                    else
                    {
                        sprite = child.GetComponent<SpriteRenderer>();
                    }
                }
            }

            // Turning on fades intensity and sprite alpha from 0 to 1 over 1.5 seconds with sine
            // ease-out; turning off runs from 1 to 0.
            float startingValue = vis ? 0 : 1;
            float endingValue = vis ? 1 : 0;
            TinyTween.FloatTween fader = new TinyTween.FloatTween();
            var light = CityLights.GetComponent<Light2D>();

            fader.Start(startingValue, endingValue, 1.5f, TinyTween.ScaleFuncs.SineEaseOut);
            light.intensity = startingValue;
            if (sprite != null)
            {
                sprite.color = new Color(1, 1, 1, startingValue);
            }
            // Each frame advances the tween by the frame time and copies its value to both the
            // light and the sprite alpha until the tween stops running.
            while (fader.State == TinyTween.TweenState.Running)
            {

                fader.Update(Time.deltaTime);
                light.intensity = fader.CurrentValue;
                if (sprite != null)
                {
                    sprite.color = new Color(1, 1, 1, fader.CurrentValue);
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Shows DestroyedArt only for a DESTROYED city; Data must already be bound.
    /// </summary>
    public void UpdateCityArt()
    {
        if (Data.Status == CityStatus.DESTROYED)
        {
            DestroyedArt.SetActive(true);
        }
        else
        {
            DestroyedArt.SetActive(false);
        }

    }

    public void Awake()
    {
        Map = WorldInfo.Instance.WorldMap;

        // If the city is already registered, the coroutine binds Data before StartCoroutine
        // returns; otherwise Data stays null for at least one frame.
        StartCoroutine(SetInitialData());
    }

    protected override void UpdateTextAndStuff()
    {
        // Unity refuses to start coroutines on an inactive GameObject, so refreshes are skipped
        // while the city is hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateTextOnDelay());
        }
    }

    public void OnRulingHouseUpdated()
    {
        // Passes the city and its new ruler to the border before refreshing the text.
        if (Border != null)
        {
            Border.SetHouseControl(Data, Data.Ruler);
        }
        UpdateTextAndStuff();
    }

    IEnumerator UpdateTextOnDelay()
    {
        // Waits until all dynamic data has loaded and the whole chain Data, Ruler, Ruler.Data and
        // kingdom is non-null, since the code below reads through it.
        while (DynamicDataManager.Instance.FinishedLoading == false ||
            Data == null || Data.Ruler == null || Data.Ruler.Data == null || Data.kingdom == null)
        {
            yield return null;
        }
        if (Data.kingdom != null && Data.kingdom.IsVisible)
        {
            string regionalDescription = "";
            Kingdom kingdomruler = Data.kingdom;
            if (RegionalEventsText != null && RegionalEventsWorldLoc != null && regionalDescription != "")
            {
                // UiTop may not exist yet, so this waits for it before moving the regional text
                // under it and projecting the world anchor into its local space.
                while (GameObject.FindGameObjectWithTag("UiTop") == null)
                {
                    yield return null;
                }
                RegionalEventsText.SetText(regionalDescription);
                RegionalEventsText.transform.SetParent(GameObject.FindGameObjectWithTag("UiTop").transform);
                RegionalEventsText.rectTransform.localPosition = Utility.GetScreenPosFromWorldPosWithCanvas(RegionalEventsWorldLoc.position, RegionalEventsText.transform.parent.GetComponent<RectTransform>(), true);
                RegionalEventsCanvasIsSet = true;
            }
            base.UpdateTextAndStuff();
        }
    }
    private void Update()
    {
        if (mOverheadText != null && mOverheadText.HasMissionTurnInIcon())
        {
            // The camera view is centred on CameraPosition: with camera x 1000 and ScreenWidth
            // 1920, the left border is 40 and the right border 1960.
            float mapLeftBorder = CameraAnimManager.Instance.CameraPosition.x - (Utility.ScreenWidth * 0.5f);
            float mapDownBorder = CameraAnimManager.Instance.CameraPosition.y - (Utility.ScreenHeight * 0.5f);
            bool showOffScreenIndicator = false;
            Vector2 point = Vector2.zero;

            // The left, top and bottom tests use a 50-unit margin and the right test none; a city
            // at x 80 gives 80 - 50 = 30, below 40, so it counts as offscreen to the left.
            if (this.transform.position.x > mapLeftBorder + Utility.ScreenWidth)
            {//Offscreen to the right
                showOffScreenIndicator = true;
            }
            else if (this.transform.position.x - 50f < mapLeftBorder)
            {//Offscreen to the left
                showOffScreenIndicator = true;
            }
            else if (this.transform.position.y + 50f > mapDownBorder + Utility.ScreenHeight)
            {//Offscreen above
                showOffScreenIndicator = true;
            }
            else if (this.transform.position.y - 50f < mapDownBorder)
            {//Offscreen below
                showOffScreenIndicator = true;
            }

            // The pointer only appears while the city is offscreen and the player is not inside a
            // city view.
            if (showOffScreenIndicator && CityViewerController.Instance.IsInCity == false)
            {
                // Created lazily: an active quest in COMPLETE_BUT_STILL_ACTIVE whose
                // TurnInLocation is this city must exist, otherwise Update returns and tries again
                // next frame.
                if (OffScreenPointer == null)
                {
                    CachedQuest turnInQuest = null;
                    foreach (CachedQuest tQ in GuildManager.Instance.GetAllActiveQuests())
                    {
                        if (tQ.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE && tQ.TurnInLocation == UniqueId)
                        {
                            turnInQuest = tQ;
                            break;
                        }
                    }

                    if (turnInQuest == null)
                    {
                        return;
                    }

                    OffScreenPointer = Instantiate(WorldInfo.Instance.WorldMap.OffscreenIndicatorPrefab, GameObject.Find("Canvas").transform);
                    // Since only a COMPLETE_BUT_STILL_ACTIVE quest can be selected above, child 0
                    // gets alpha 1 and child 1 alpha 0.
                    OffScreenPointer.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, turnInQuest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE ? 1 : 0);
                    OffScreenPointer.transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, turnInQuest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE ? 0 : 1);
                }

                RectTransform uiTop = GameObject.FindGameObjectWithTag("UiTop").GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                Vector2 screenPos = Utility.GetScreenPosFromWorldPosWithCanvas(this.transform.position, uiTop, false);

                // Clamps x between 50 and ScreenWidth - 110, facing 270 at the left edge and 90 at
                // the right; a vertical clamp then overrides the rotation. For example, screen
                // position (-20, 500) on a 1920 by 1080 screen becomes (50, 500) facing 270.
                float angleToRotateBox = 0f;
                if (screenPos.x - 50f < 0f)
                {
                    screenPos.x = 50f;
                    angleToRotateBox = 270f;
                }
                else if (screenPos.x + 110f > Utility.ScreenWidth)
                {
                    screenPos.x = Utility.ScreenWidth - 110;
                    angleToRotateBox = 90f;
                }

                // Near the bottom the pointer faces 0 and sits at y 120 when x is under 205, else
                // at 70; near the top it faces 180 and sits 150 or 80 below the top edge,
                // depending on whether x is within 414 of the right edge.
                if (screenPos.y - 70f < 0f)
                {
                    angleToRotateBox = 0f;
                    if (screenPos.x < 205)
                    {
                        screenPos.y = 120;
                    }
                    else
                    {
                        screenPos.y = 70f;
                    }
                }
                else if (screenPos.y + 70f > Utility.ScreenHeight)
                {
                    angleToRotateBox = 180f;
                    if (screenPos.x > Screen.width - 414)
                    {
                        screenPos.y = Utility.ScreenHeight - 150;
                    }
                    else
                    {
                        screenPos.y = Utility.ScreenHeight - 80;
                    }
                }

                RectTransform rect = OffScreenPointer.GetComponent<RectTransform>();
                rect.anchoredPosition = screenPos;

                var dir = Quaternion.LookRotation(Vector3.forward);
                dir *= Quaternion.Euler(0, 0, angleToRotateBox);
                rect.localRotation = dir;
            }
            else
            {
                // Destroyed once the city is back in view or the player is in a city, so the next
                // offscreen frame builds a fresh one.
                if (OffScreenPointer != null)
                {
                    Destroy(OffScreenPointer);
                    OffScreenPointer = null;
                }
            }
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

    /// <summary>
    /// Once the regional text is placed, this rebuilds it from the prefab if it was destroyed and
    /// reprojects its world anchor every frame so it follows the camera.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (RegionalEventsCanvasIsSet)
        {


            if (RegionalEventsText == null)
            {
                RegionalEventsText = Instantiate(RegionalEventsTextPrefab);
                RegionalEventsText.transform.SetParent(GameObject.FindGameObjectWithTag("UiTop").transform);
            }
            RegionalEventsText.rectTransform.localPosition = Utility.GetScreenPosFromWorldPosWithCanvas(RegionalEventsWorldLoc.position, RegionalEventsText.transform.parent.GetComponent<RectTransform>(), true);

            // With the debug console allowed, PageUp forces a text refresh.
            if(ConsoleInitializer.mAllowDebuggerConsole && UnityEngine.InputSystem.Keyboard.current.pageUpKey.wasPressedThisFrame)
            {
                Debug.Log("City Regional Text stuff updated");
                UpdateTextAndStuff();
            }
        }
    }


    /// <summary>
    /// Parallel to oldParentDestinations: index i holds the parent that destination i had before
    /// pathfinding moved it, and the completion handlers restore by that index.
    /// </summary>
    List<Transform> oldParent = new List<Transform>();
    TravelDestinationObj[] oldParentDestinations = new TravelDestinationObj[0];

    /// <summary>
    /// In demo mode only the city with UniqueId andilon may be travelled to; otherwise the base
    /// rule decides.
    /// </summary>
    protected override bool DestinationAllowedTravelTo()
    {
        bool originalValue = base.DestinationAllowedTravelTo();
        if (Boot.DEMO_MODE)
        {
            if (Data.UniqueId != "andilon")
            {
                return false;
            }
        }
        return originalValue;
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Clicks are ignored until the map is loaded, while the scourge attack camera animates,
        // and for cities in kingdoms that are not visible.
        if (WorldInfo.Instance.WorldMap.WorldMapIsLoaded && WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera == false && Data.kingdom.IsVisible)
        {
            TioInputManager.Instance.ActionsUsedThisFrame.Add("Confirm");
            // Only a left click on a clickable city while not already traveling starts anything.
            if (CanClickToTravelTo && !mMap.IsTraveling && eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
            {
                if (DestinationAllowedTravelTo())
                {
                    // A destroyed city, or a closed kingdom border while the party is at a border,
                    // each show a popup and stop before any pathfinding.
                    if (Data.Status == CityStatus.DESTROYED)
                    {
                        GenPop gpop = PopupManager.Instance.SpawnGenPop(Data.CityNameDisplay + " Destroyed", "Unable to travel to " + Data.CityNameDisplay + " because it is currently in ruins. We will need to wait for it to be rebuilt before we can head there.");
                        gpop.AddOkButton();
                        gpop.Show(true);
                        return;
                    }

                    if(BorderWallTravelDestinationObj.AtBorder && Data.kingdom.BordersOpen == false)
                    {
                        GenPop gpop = PopupManager.Instance.SpawnSimpleGenPop("Alert", "The border to " + Data.kingdom.Name + " is closed and you are unable to pass.", true);
                        gpop.AddOkButton();
                        gpop.Show(true);
                        return;
                    }
                    FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);
                    TryToFindPathToDestination();
                }
                else
                {
                    // A disallowed destination gets an advisor message naming the first entry of
                    // DestinationsAllowedTravel.
                    string message = "";
                    if (WorldInfo.Instance.WorldMap.DestinationsAllowedTravel.Count == 1)
                    {
                        message = "Before we head anywhere else, we should tend to our business in " + RealmSimManager.Instance.GetCityDetails(WorldInfo.Instance.WorldMap.DestinationsAllowedTravel[0].ToLowerInvariant()).CityNameDisplay + " first.";
                    }
                    else
                    {
                        message = "Before we head anywhere else, we should tend to our business in " + RealmSimManager.Instance.GetCityDetails(WorldInfo.Instance.WorldMap.DestinationsAllowedTravel[0].ToLowerInvariant()).CityNameDisplay + " first.";
                    }



                    FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);
                    QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Important Message", "", message, "That's a good idea.");
                }
            }
        }
    }

    public void TryToFindPathToDestination()
    {
        TryToFindPathToDestination(true);
    }

    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Reacts only to pointers over an object tagged City once Data is bound and the kingdom is
        // visible, showing destroyed or normal hover art to match the status.
        if (eventData.pointerEnter.tag == "City" && Data != null && Data.kingdom.IsVisible)
        {

            if (Data.Status == CityStatus.DESTROYED)
            {
                DestroyedHoverArt.SetActive(true);
            }
            else
            {
                HoverArt.SetActive(true);
            }
            base.OnPointerEnter(eventData);
        }
    }
    public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (eventData.pointerEnter.tag == "City" && Data != null && Data.kingdom.IsVisible)
        {
            // Both hover arts are hidden regardless of status, so a status change while hovered
            // still leaves neither shown.
            DestroyedHoverArt.SetActive(false);
            HoverArt.SetActive(false);
            base.OnPointerExit(eventData);
        }

    }

    /// <summary>
    /// Static variant that searches a path between startNode and endNode. It subscribes the
    /// callback, parks every other destination and _SEA under DisabledNodes, moves TargetPos to
    /// startNode and the InvisibleDistanceMarker to endNode, rescans, and has the marker search.
    /// Original parents are appended to oldParentList in FindObjectsOfType order; this method
    /// neither restores them nor unsubscribes the callback.
    /// </summary>
    public static void FindPathBetweenTwoCities(CityStageObject startNode, CityStageObject endNode, EventManager.PathfindingComplete callback, List<Transform> oldParentList)
    {
        EventManager.Instance.OnPathfindingComplete += callback;
        var originalLoc = startNode.transform.position;
        TravelDestinationObj[] travDestinations = FindObjectsOfType<TravelDestinationObj>();
        Transform disabledNodes = GameObject.Find("DisabledNodes").transform;
        for (int i = 0; i < travDestinations.Length; ++i)
        {
            oldParentList.Add(travDestinations[i].transform.parent);
            if (travDestinations[i] != startNode)
            {
                travDestinations[i].transform.SetParent(disabledNodes, true);
            }
        }
        RealmSimManager.Instance.InvisibleDistanceMarker.transform.position = endNode.transform.position;
        GameObject.Find("_SEA").transform.SetParent(disabledNodes, true);
        GameObject.Find("TargetPos").transform.position = originalLoc;
        GameObject.Find("AStar").GetComponent<AstarPath>().Scan();
        RealmSimManager.Instance.InvisibleDistanceMarker.TrySearchPath();
    }

    public void TryToFindPathToDestination(bool travelingByLand)
    {
        // Within 25 units the town hub opens directly; with the guild at (10, 0) and the city at
        // (30, 0) the distance is 20, so no path is searched.
        if (Vector2.Distance(GuildManager.Instance.GuildWorldMapLocation, this.transform.position) > 25f)
        {
            // The handler picked here receives OnPathfindingComplete and undoes the reparenting
            // below.
            if (travelingByLand)
                EventManager.Instance.OnPathfindingComplete += ShowPop;
            else
                EventManager.Instance.OnPathfindingComplete += TravelBySeaGo;

            var originalLoc = this.transform.position;
            TravelDestinationObj[] travDestinations = FindObjectsOfType<TravelDestinationObj>();
            // The snapshot and a fresh parent list are stored together so their indices line up
            // for the handler.
            oldParentDestinations = travDestinations;
            oldParent = new List<Transform>();
            Transform disabledNodes = GameObject.Find("DisabledNodes").transform;
            for (int i = 0; i < travDestinations.Length; ++i)
            {
                oldParent.Add(travDestinations[i].transform.parent);
                if (travDestinations[i] != this)
                {
                    travDestinations[i].transform.SetParent(disabledNodes, true);
                }
            }
            // Parking _SEA keeps the sea object out of the land search; sea travel leaves it in
            // place.
            if (travelingByLand)
            {
                GameObject.Find("_SEA").transform.SetParent(disabledNodes, true);
            }
            // TargetPos marks this city, the graph is rescanned after the reparenting, and the
            // player icon starts its search.
            GameObject.Find("TargetPos").transform.position = originalLoc;
            GameObject.Find("AStar").GetComponent<AstarPath>().Scan();
            WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().TrySearchPath();
        }
        else
        {
            var wmui = GameObject.FindGameObjectWithTag("WorldMapCanvas");
            if (wmui != null)
            {
                wmui.GetComponent<WorldMapCanvasUi>().ShowTownHubScreenUi(Data.UniqueId);
            }
        }
    }

    /// <summary>
    /// Sea completion handler: restores every moved destination by index (this city was never
    /// moved), returns _SEA under the map's path nodes, and unsubscribes itself so it runs once. It
    /// then starts travel.
    /// </summary>
    private void TravelBySeaGo()
    {
        TravelDestinationObj[] travDestinations = oldParentDestinations;
        for (int i = 0; i < travDestinations.Length; ++i)
        {
            if (travDestinations[i] != this)
            {
                travDestinations[i].transform.SetParent(oldParent[i], true);
            }
        }
        GameObject.Find("_SEA").transform.SetParent(Map.PathNodesParent.transform, true);
        EventManager.Instance.OnPathfindingComplete -= TravelBySeaGo;

        RealmSimManager.Instance.TravelToDestination(this);
    }

    /// <summary>
    /// Land completion handler: restores parents and _SEA the same way and unsubscribes itself
    /// before reading the player's computed path.
    /// </summary>
    private void ShowPop()
    {
        TravelDestinationObj[] travDestinations = oldParentDestinations;
        for (int i = 0; i < travDestinations.Length; ++i)
        {
            if (travDestinations[i] != this)
            {
                travDestinations[i].transform.SetParent(oldParent[i], true);
            }
        }
        GameObject.Find("_SEA").transform.SetParent(Map.PathNodesParent, true);
        EventManager.Instance.OnPathfindingComplete -= ShowPop;


        var path = WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().CurrentNodePath;
        for (int i = 0; i < path.Count; ++i)
        {
            var node = path[i] as PointNode;
            if (node.gameObject != null)
            {
                var travelNode = node.gameObject.GetComponent<TravelPathNode>();
                if (travelNode != null && travelNode.IsNodeOnWater)
                {
                    PointNode nodeRef = path[i] as PointNode;
                    RealmSimManager.Instance.GetClosestCity(nodeRef.gameObject.transform.position, new List<CityStatus>());
                    break;
                }
            }
        }
        // The popup shows when the path is empty, when its last node has no GameObject, or when
        // that node's TravelDestinationObj is this city.
        bool canShowPopup = true;
        if (path.Count > 0)
        {
            var lastNode = path[path.Count - 1] as PointNode;
            if (lastNode.gameObject != null && lastNode.gameObject.GetComponent<TravelDestinationObj>() != this)
            {
                canShowPopup = false;
            }
        }
        if (canShowPopup)
        {
            RealmSimManager.Instance.SetPlayerMovementSpeed(1f);
            var wmui = GameObject.FindGameObjectWithTag("WorldMapCanvas");
            if (wmui != null)
            {
                wmui.GetComponent<WorldMapCanvasUi>().ShowTravelPop(Data.CityNameDisplay, this);
            }
            else
            {
                Debug.LogError("Critical error, can't find UI elements");
            }
        }
    }
}
