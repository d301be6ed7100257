/*
 * Drives the world map screen. Awake marks the game as on the world map, shows the world view and
 * spawns the info UI. It then starts PostInit, which waits until quest data, the map and the realm
 * simulation have loaded and no scene change is running. PostInit then sets up music and the
 * camera, fades in, and runs load-time scripted scenes or an autosave. It finishes by either
 * entering the pending destination or warning about injured members. The remaining public methods
 * open town and faction screens and travel confirmation popups for callers. OnEnable and OnDisable
 * subscribe and unsubscribe the scripted scene panel handlers as a pair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TIO;
using TIO.Quests;
using Pathfinding;
using System.Linq;
using NoodleUtilities;
using TIO.Unity;

public class WorldMapCanvasUi : MonoBehaviour
{
    [SerializeField]
    private GameObject TownHubScreenPrefab;
    /// <summary>
    /// Set by ShowTownHubScreenUi and destroyed by EnterCity, so EnterCity needs a hub screen to
    /// have been shown first.
    /// </summary>
    private TownHubScreen mTownHubScreen;
    public TownScreen mTownScreen;
    [SerializeField]
    private GameObject TravelConfirmPopPrefab;
    [SerializeField]
    private GameObject TravelingPathPrefab;
    [SerializeField]
    private GameObject WorldUiPrefab;
    [SerializeField]
    public HouseMapLegend HouseMapLegend;

    /// <summary>
    /// Created in Awake. UpdateUiInfo and OnStartSim check it for null before use.
    /// </summary>
    private WorldInfoUi WorldInfoUi;

    public void Awake()
    {
        // SceneInit is skipped only during the intro loading flow when neither the prologue nor
        // the tutorial is skipped. In every other case it runs.
        if (!Loader.Instance.DoingIntroLoadingFlow || (Loader.Instance.DifficultyOptionsSelected.SkipPrologue || Loader.Instance.DifficultyOptionsSelected.SkipTutorial))
        {
            GlobalPrefabs.Instance.SceneInit("WorldMap");
        }

        GameSceneManager.Instance.CurrentWorldState = WorldState.WORLD_MAP;
        SystemsManager.Instance.WorldViewGameObject.SetActive(true);
        // The info UI is created under this canvas's parent, which makes it a sibling of this
        // canvas rather than a child.
        WorldInfoUi = Instantiate(WorldUiPrefab, transform.parent).GetComponent<WorldInfoUi>();
        // The remaining setup depends on data that may still be loading, so it runs in a
        // coroutine.
        StartCoroutine(PostInit());
    }
    public void ForceWorldInfoUiToLastSiblingIndex()
    {
        // A destroyed Unity object also tests false here, so a torn-down info UI is skipped.
        if (WorldInfoUi)
        {
            // As the last sibling, the info UI draws above the other children of the same parent.
            WorldInfoUi.transform.SetAsLastSibling();
        }
    }
    public void OnEnable()
    {
        // These handlers enable and disable the BlockInput image while a scripted scene panel is
        // open. OnDisable removes the same handlers so they do not fire while this object is
        // inactive.
        EventManager.Instance.OnScriptedSceneUiPanelClose += OnCloseScriptedEvent;
        EventManager.Instance.OnScriptedSceneUiPanelOpen += OnShowScriptedEvent;
    }
    public void OnDisable()
    {
        EventManager.Instance.OnScriptedSceneUiPanelClose -= OnCloseScriptedEvent;
        EventManager.Instance.OnScriptedSceneUiPanelOpen -= OnShowScriptedEvent;
    }
    private void OnShowScriptedEvent()
    {
        // The image is looked up by path on every call, and the close handler turns the same image
        // off again.
        GameObject.Find("Canvas/BlockInput").GetComponent<Image>().enabled = true;
    }
    private void OnCloseScriptedEvent()
    {
        GameObject.Find("Canvas/BlockInput").GetComponent<Image>().enabled = false;
    }
    private IEnumerator PostInit()
    {
        // Cleared first so the map counts as not loaded until the whole sequence below finishes
        // and sets it true again.
        WorldInfo.Instance.WorldMap.WorldMapIsLoaded = false;
        // Polls once per frame until all four loading conditions are satisfied.
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED || !WorldInfo.Instance.WorldMap.IsLoaded || !RealmSimManager.Instance.WorldFinishedLoading || GameSceneManager.Instance.IsChangingScenes)
        {
            yield return null;
        }
        GuildManager.Instance.CheckForQuestsWithoutDungeons();
        FModSounds.Instance.PlayRegionalSpecificMusic(false);
        yield return new WaitForEndOfFrame();
        WorldInfo.Instance.UpdateCurrentDestinationNode(null);
        UpdateUiInfo();
        WorldInfo.Instance.WorldMap.SetCameraPos(GuildManager.Instance.GuildWorldMapLocation);
        CameraAnimManager.Instance.Effects.ZoomOut(1.5f, 0.2f, 0f, TinyTween.ScaleFuncs.Linear);
        Loader.Instance.FadeIn((Loader.OnFadeComplete)null, 3f, .65f);
        yield return new WaitForSeconds(2f);
        // A defeat outside a dungeon plays the lose-battle scene on arrival at the map.
        if (GuildManager.Instance.LastCombatEncounterResult == EndOfCombatReason.DEFEAT && !GuildManager.Instance.LastEncounterInDungeon)
        {
            ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_WORLDMAP_LOSE_BATTLE);
        }
        // The stored result is reset to VICTORY so the lose-battle scene is not triggered again on
        // the next map load.
        GuildManager.Instance.LastCombatEncounterResult = EndOfCombatReason.VICTORY;
        // An autosave runs only when no load-time scripted scene was triggered.
        if (!ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_WORLD_MAP_LOAD))
        {
            SaveLoadManager.Instance.DoAutoSave();
        }
        GuildManager.Instance.CheckForBountiesComplete();
        WorldInfo.Instance.WorldMap.WorldMapIsLoaded = true;
        // Entering the destination and the injury warning are mutually exclusive: the warning runs
        // only when nothing is being entered.
        if (GuildManager.Instance.EnterClosestFactionOnWorldMapLoad)
        {
            GuildManager.Instance.DestinationNode.AttemptToEnter();
        }
        else
        {
            StartCoroutine(_injuryWarningCheck());
        }
    }
    /// <summary>
    /// Waits half a second, then waits until no scripted event or popup is active. It pauses
    /// briefly and checks again, because a popup can open as the result of a scripted event. If the
    /// map is still showing, it then warns about each roster member in turn.
    /// </summary>
    private IEnumerator _injuryWarningCheck()
    {
        yield return new WaitForSeconds(.5f);
        while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent || PopupManager.Instance.DoesPopupExist)
        {
            yield return null;
        }
        yield return new WaitForSeconds(.1f);
        //make sure again that it's not another popup that startec up because of something that happened in a scripted event
        while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent || PopupManager.Instance.DoesPopupExist)
        {
            yield return null;
        }
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            string text = "";
            foreach (BaseClass member in GuildManager.Instance.GetRoster(true))
            {
                IList<BodyPartInjuryTier> injuries = member.GetInjuries();
                if (injuries.Count > 0)
                {
                    bool found = false;
                    // The text is rebuilt for each member, so every message covers a single
                    // member's injuries.
                    text = member.CharacterInfo.FirstLastName + " needs to immediately seek treatment for their critical injuries. If you don't treat these injuries they will get worse. Some injuries can lead to death if left untreated.\n";
                    for (int i = 0; i < injuries.Count; i++)
                    {
                        BodyPartInjuryTier tier = injuries[i];
                        // Injuries whose worsening countdown is zero or less are not listed. A
                        // member with only such injuries gets no message.
                        if (tier.DaysUntilInjuryWorsens > 0)
                        {
                            found = true;
                            // Remaining days are DaysUntilInjuryWorsens minus NumDaysInjured. For
                            // example, 5 minus 3 gives "2 days", and a difference of exactly 1
                            // gives "1 day".
                            string daysLeft = (tier.DaysUntilInjuryWorsens - tier.NumDaysInjured) == 1 ? "1 day" : (tier.DaysUntilInjuryWorsens - tier.NumDaysInjured) + " days";
                            text += "\n" + tier.InjuryLabel + " : " + daysLeft + " left";
                        }
                    }
                    if (found)
                    {
                        QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Critical Injuries", "", text, "Let's get them some help immediately.");
                        // Waits for this member's advisor popup to close before moving on, so only
                        // one warning is open at a time.
                        while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent || PopupManager.Instance.DoesPopupExist)
                        {
                            yield return null;
                        }
                    }
                }
            }
        }
    }
    public void ShowTownScreenUi(string city)
    {
        mTownScreen.SetCityId(city);
        mTownScreen.ShowHide(true);
    }
    public void ShowTownHubScreenUi(string city)
    {
        ShowTownHubScreenUi(city, true);
    }
    /// <summary>
    /// Each call instantiates a new hub screen and replaces the stored reference. The one-argument
    /// overload passes allowEntry as true.
    /// </summary>
    public void ShowTownHubScreenUi(string city, bool allowEntry)
    {
        mTownHubScreen = Instantiate(TownHubScreenPrefab, transform).GetComponent<TownHubScreen>();
        mTownHubScreen.SetCityId(city, allowEntry);
    }
    public void ShowFactionHubScreenUi(string faction)
    {
        StartCoroutine(_factionHubQuestCheck(faction));
    }
    /// <summary>
    /// First turns in, one at a time, every active quest whose turn-in location matches this
    /// faction's UniqueId. It then lists the faction's available contracts in a popup, or shows a
    /// welcome message when there are none.
    /// </summary>
    private IEnumerator _factionHubQuestCheck(string faction)
    {
        WorldFactionDetails factionDetails = DynamicDataManager.Instance.WorldFactions[faction];
        // Quests are refreshed before the list of available contracts below is read.
        factionDetails.UpdateQuests();
        // The quest list is snapshotted with ToList, so removing entries here does not affect the
        // guild's own list.
        List<CachedQuest> quests = GuildManager.Instance.GetAllActiveQuests().Where(d => d.TurnInLocation == factionDetails.UniqueId).ToList();
        while (quests.Count > 0)
        {
            bool continueOn = false;
            // TurnInQuest reports completion through this callback. The loop below polls the flag
            // every half second before handling the next quest.
            GuildManager.Instance.TurnInQuest(quests[0], () => {
                continueOn = true;
                return;
            }, false, false);
            while (!continueOn)
            {
                yield return new WaitForSeconds(.5f);
            }
            quests.RemoveAt(0);
        }
        if (factionDetails.Quests.Count > 0)
        {
            GenPop popUp = PopupManager.Instance.SpawnGenPop(factionDetails.DisplayName + " Contracts", "", 808, "Prefabs/UI/Popup/Popup.prefab", true);
            popUp.SetListCellHeight(128f);
            popUp.ListSpacingY = 40f;
            popUp.MaxHeight = 580f;
            foreach (Quest quest in factionDetails.Quests)
            {
                // Each contract button receives its quest, the faction and the popup it sits in.
                GameObject button = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/City/QuestContractButton.prefab"));
                button.GetComponent<QuestContractButton>().SetQuest(quest.CreateCachedQuest(), quest.QuestGiverLocation);
                button.GetComponent<QuestContractButton>().Faction = factionDetails;
                button.GetComponent<QuestContractButton>().Popup = popUp;
                popUp.AddCustomButton(button);
            }
            popUp.Show(true);
        }
        else
        {
            string text = "Welcome! I don't currently have any work for you but if you want to come back another time maybe we can find something for you.";
            GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop(factionDetails.DisplayName, text, true);
            genPop.AddCloseButton();
            genPop.Show(true);
        }
    }
    public void EnterCity(string cityId)
    {
        // The hub screen is destroyed before the town loads, which needs ShowTownHubScreenUi to
        // have run first.
        Destroy(mTownHubScreen.gameObject);
        GameSceneManager.Instance.LoadTown(RealmSimManager.Instance.GetCityDetails(cityId));
    }
    /// <summary>
    /// Sums the lengths of the player's current path segments and drops a path marker on every
    /// fifth point (indices 0, 5, 10 and so on). A path with fewer than two points gives a distance
    /// of 0. Trips of 15 or less arrive at once without a popup. Longer trips show an estimate in
    /// days; for example, a distance of 42 with 10 per day gives 4.2, which rounds to 4 days.
    /// </summary>
    public void ShowTravelPop(string city, TravelDestinationObj destinationNode)
    {
        string cityName = city;
        List<Vector3> path = WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().CurrentPath;
        float travelDist = 0f;
        Transform tempHolder = GameObject.FindGameObjectWithTag("TempTravelPathVisual").transform;
        for (int i = 0; i < path.Count - 1; i++)
        {
            travelDist += Vector3.Distance(path[i], path[i + 1]);
            if (i % 5 == 0)
            {
                Instantiate(TravelingPathPrefab, tempHolder).transform.position = path[i];
            }
        }
        if (travelDist <= 15)
        {
            WorldInfo.Instance.UpdateCurrentDestinationNode(WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().Destination);
            WorldInfo.Instance.WorldMap.ArrivedAtDestination();
        }
        else
        {
            // Days are the total distance divided by the guild's daily travel distance, rounded by
            // Utility.RoundToInt.
            int days = Utility.RoundToInt(travelDist / GuildManager.Instance.Upgrades.GetDistanceWeCanTravelInDay());
            string message = LocalizationManager.GetTranslation("tio_TravelTimeEstimate", days.ToString(), cityName);
            TravelConfirmPop pop = Instantiate(TravelConfirmPopPrefab, GameObject.Find("Canvas").transform).GetComponent<TravelConfirmPop>();
            pop.SetTravelDestination(message, destinationNode);
            pop.Show(true);
        }
        // The camera is recentred on the guild location in both branches, with a second argument
        // of 0.5.
        WorldInfo.Instance.WorldMap.SetCameraPos(GuildManager.Instance.GuildWorldMapLocation, .5f);
    }
    /// <summary>
    /// Same flow as ShowTravelPop, except the estimate names the dungeon and the final camera call
    /// passes no second argument.
    /// </summary>
    public void ShowDungeonTravelPop(string dungeon, TravelDestinationObj destinationNode)
    {
        List<Vector3> path = WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().CurrentPath;
        float travelDist = 0f;
        Transform tempHolder = GameObject.FindGameObjectWithTag("TempTravelPathVisual").transform;
        for (int i = 0; i < path.Count - 1; i++)
        {
            travelDist += Vector3.Distance(path[i], path[i + 1]);
            if (i % 5 == 0)
            {
                Instantiate(TravelingPathPrefab, tempHolder).transform.position = path[i];
            }
        }
        if (travelDist <= 15)
        {
            WorldInfo.Instance.UpdateCurrentDestinationNode(WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().Destination);
            WorldInfo.Instance.WorldMap.ArrivedAtDestination();
        }
        else
        {
            int days = Utility.RoundToInt(travelDist / GuildManager.Instance.Upgrades.GetDistanceWeCanTravelInDay());
            TravelConfirmPop pop = Instantiate(TravelConfirmPopPrefab, GameObject.Find("Canvas").transform).GetComponent<TravelConfirmPop>();
            string message = LocalizationManager.GetTranslation("tio_TravelTimeEstimate", days.ToString(), dungeon);
            pop.SetTravelDestination(message, destinationNode);
            pop.Show(true);
        }
        WorldInfo.Instance.WorldMap.SetCameraPos(GuildManager.Instance.GuildWorldMapLocation);
    }
    public void UpdateUiInfo()
    {
        if (WorldInfoUi != null)
        {
            WorldInfoUi.UpdateUiInfo();
        }
    }
    /// <summary>
    /// Spins the wheel animation and then refreshes the info UI, doing nothing if the info UI is
    /// missing.
    /// </summary>
    public void OnStartSim()
    {
        if (WorldInfoUi != null)
        {
            WorldInfoUi.SpinWheelAnim();
            WorldInfoUi.UpdateUiInfo();
        }
    }
}
