/*
 * Drives the town hub screen for one city. EnterCity spawns the background art, looks up the city
 * in RealmSimManager, activates the object and builds the quest, bounty and event notifications.
 * The button callbacks close any open sub-screen and then either spawn a new merchant, inn,
 * infirmary or bounty view under the object tagged Canvas, or show the reused port view.
 * UpdateNotifications runs again after quest changes and whenever a scripted scene's UI panel
 * closes, and it reuses the objects kept in NotificationObjects. A raid starts an NPC event;
 * CombatFinished then restores the canvas, pays out the pillage and posts a bounty against the
 * roster.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InTownHubScreen
  : MonoBehaviour
{
  /// <summary>
  /// Holds the id passed to EnterCity, which is also the key into RealmSimManager's
  /// CitiesDictionary.
  /// </summary>
  public string CityName { get; private set; }

  /// <summary>
  /// The CitiesDictionary entry for CityName. It is null until EnterCity runs, and the event icons,
  /// RemoveQuest, the view callbacks, the bounty notices and the raid bounty all read it.
  /// </summary>
  public CityDetails City { get; private set; }

  public Button PortButton;

  // prefabs to spawn
  [SerializeField]
  private MerchantScreen MerchantScreenPrefab;
  [SerializeField]
  private TownInnScreen InnScreenPrefab;
  [SerializeField]
  private InfirmaryScreen InfirmaryScreenPrefab;
  [SerializeField]
  private BountyView BountyViewPrefab;

  [SerializeField]
  private Image HouseFlagSmall;
  [SerializeField]
  private TioMeter HouseRepMeter;
  [SerializeField]
  private TioMeter CityRepMeter;
  [SerializeField]
  private TextMeshProUGUI EventIcons;
  [SerializeField]
  private LinkText EventIconsLinkText;

  // UI vars
  [SerializeField]
  private TextMeshProUGUI CityNameText;
  
  // views
  public MerchantScreen MerchantView;
  /// <summary>
  /// Each view field holds the instance spawned by the last button callback. CloseScreens destroys
  /// whichever are non-null, and Unity's null check makes a destroyed one read as null afterwards.
  /// </summary>
  public TownInnScreen InnView;
  public InfirmaryScreen InfirmaryView;
  public BountyView BountyView;
  public PortView PortView;
  public Transform NotificationParent;

  /// <summary>
  /// Set by _startRaid and read and cleared by CombatFinished, so only the combat that follows a
  /// raid pays out pillage.
  /// </summary>
  public bool IsRaiding = false;

  /// <summary>
  /// Instance_OnCombatStart hides the hub through this group and CombatFinished restores it.
  /// </summary>
  public CanvasGroup CanvasGroup;

  // artwork
  [SerializeField]
  public Animator CityAnimator;
  [SerializeField]
  public GameObject BgArtPrefab;

  // prefabs
  public GameObject CompleteQuestNotificationPrefab;
  public GameObject NewQuestNotificationPrefab;
  public GameObject NewQuestHouseNotificationPrefab;
  public GameObject NewBountyHouseNotificationPrefab;
  public GameObject NewQuestVanguardNotificationPrefab;

  /// <summary>
  /// Holds every spawned notification object so UpdateNotifications can reuse one per kind instead
  /// of stacking duplicates. Entries destroyed elsewhere become null and are pruned there.
  /// </summary>
  private List<GameObject> NotificationObjects = new List<GameObject>();

  /// <summary>
  /// Assigns a city to be controlled by this window and shows the window.
  /// </summary>
  /// <param name="cityId"></param>
  public void EnterCity(string cityId)
  {
    // Spawning with worldPositionStays true and then zeroing localPosition centres the art on the
    // world-space canvas, whatever the prefab's saved position.
    GameObject bg = GameObject.Instantiate(BgArtPrefab, GameObject.FindGameObjectWithTag("WorldSpaceCanvas").transform,true );
    bg.transform.localPosition = Vector3.zero;
    // Replaced with the Animator of the newly spawned art. OnDisable destroys that object, so each
    // entry's spawn is matched by one destroy on exit.
    CityAnimator = bg.GetComponent<Animator>();
    FModSounds.Instance.PlayAmbience(FModEvents.VillageAmbience);
    CityName = cityId;
    // Throws KeyNotFoundException if cityId is not a key. City has to be set before the scripted
    // scene, activation, quest check and notification steps below.
    City = RealmSimManager.Instance.CitiesDictionary[CityName];
    ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ENTER_TOWN_HUB);
    // Activating runs OnEnable, which hides the overhead city labels and subscribes to the
    // scripted-scene and combat events.
    gameObject.SetActive(true);
    // check if this city is a quest goal
    GuildManager.Instance.OnEnterCityQuestCheck(City);
    // The port button is hidden again on every entry.
    PortButton.gameObject.SetActive(false);
    UpdateNotifications();     
  }

  /// <summary>
  /// Builds a rich-text string with one link-wrapped sprite per regional event that has an icon. It
  /// fills OverrideLinkedText with the matching descriptions in the same order, so the nth link
  /// maps to the nth description.
  /// </summary>
  public void UpdateEventIcons()
  {
    List<RegionalWorldEvent> eventList = new List<RegionalWorldEvent>();
    string iconsString = "";
    // A fresh list each call keeps descriptions from an earlier refresh from piling up.
    EventIconsLinkText.OverrideLinkedText = new List<string>();

    if( WorldInfo.Instance.ActiveRegionalWorldEvents.TryGetValue( City.UniqueId, out eventList ) )
    {
      foreach ( RegionalWorldEvent worldEvent in eventList )
      {
        // An event with an empty icon adds neither a sprite nor a description, which keeps links
        // and descriptions aligned.
        if (worldEvent.EventData.EventIcon != "")
        {
          iconsString += "<link=\"Event\"><sprite name=\"" + worldEvent.EventData.EventIcon + "\"></link>";  
          iconsString += " ";             
          EventIconsLinkText.OverrideLinkedText.Add(worldEvent.EventData.Description);
        }        
      }

      if (EventIcons != null)
      {
        // Hover is enabled only when the city has at least one event.
        EventIcons.raycastTarget = eventList !=null && eventList.Count>0;
        // The width is 55 units per event in the list, including events without icons; three
        // events give a width of 165, and the height is kept.
        EventIcons.rectTransform.sizeDelta = new Vector2(55 * eventList.Count, EventIcons.rectTransform.sizeDelta.y);
        EventIcons.SetText( iconsString );
      }


    }
    else 
    {
      // When the city has no entry, the icon text is cleared.
      EventIcons.SetText( "" );
    }

  }

  /// <summary>
  /// Removes entries from the city's list for the quest's giver location: first every entry with
  /// the same NodeName, then any remaining entry with the same ID. Notifications are then
  /// refreshed. Throws if QuestByLoc has no key for that location.
  /// </summary>
  public void RemoveQuest (Quest q)
  {
    City.QuestByLoc[q.QuestGiverLocation].RemoveAll(d => d.NodeName == q.NodeName);
    for (var i = 0; i < City.QuestByLoc[q.QuestGiverLocation].Count; i++)
    {
      if (City.QuestByLoc[q.QuestGiverLocation][i].ID == q.ID)
      {
        // Stepping i back means the element that shifts into slot i after RemoveAt is also
        // checked.
        City.QuestByLoc[q.QuestGiverLocation].RemoveAt(i--);
      }
    }
    UpdateNotifications();    
  }

  /// <summary>
  /// Hides the hub and stops it catching clicks while combat runs; CombatFinished reverses both.
  /// </summary>
  private void Instance_OnCombatStart()
  {
    CanvasGroup.alpha = 0;
    CanvasGroup.blocksRaycasts = false;
  }

  public void OnEnable()
  {
    // Overhead city labels stay invisible while the hub is active and are restored in OnDisable.
    // Each tagged object needs a CanvasGroup, or the alpha assignment throws.
    var gameObjects = GameObject.FindGameObjectsWithTag("OverheadCityText");
    foreach (var gameObject in gameObjects)
    {
      gameObject.GetComponent<CanvasGroup>().alpha = 0;
    }

    // Subscribed here and removed in OnDisable, so the handlers fire only while the hub is active
    // and are not added twice across re-entries.
    EventManager.Instance.OnScriptedSceneUiPanelClose += OnScriptedEventOver;
    EventManager.Instance.OnCombatStart += Instance_OnCombatStart;

    HouseRepMeter.GetComponent<UiElementWithTooltip>().SetTooltip( "Our reputation with the local ruling House" );
    CityRepMeter.GetComponent<UiElementWithTooltip>().SetTooltip( "Our reputation with the local civilian population" );

  }

  protected void OnDisable()
  {
    var gameObjects = GameObject.FindGameObjectsWithTag("OverheadCityText");
    foreach (var gameObject in gameObjects)
    {
      gameObject.GetComponent<CanvasGroup>().alpha = 1;
    }

    // Destroys the background art spawned by EnterCity, reached through its Animator.
    if (CityAnimator != null && CityAnimator.gameObject != null)
    {
      Destroy(CityAnimator.gameObject);
    }        

    EventManager.Instance.OnScriptedSceneUiPanelClose -= OnScriptedEventOver;
    EventManager.Instance.OnCombatStart -= Instance_OnCombatStart;
  }

  /// <summary>
  /// Destroys every spawned sub-view so at most one is open at a time. The port view is reused
  /// rather than destroyed, so callers hide it separately.
  /// </summary>
  private void CloseScreens()
  {

    if (InfirmaryView != null)
    {
      Destroy(InfirmaryView.gameObject);
    }

    if (MerchantView != null)
    {
      Destroy(MerchantView.gameObject);
    }

    if (InnView != null)
    {
      Destroy(InnView.gameObject);
    }

    if (BountyView != null)
    {
      Destroy(BountyView.gameObject);
    }

  }

  private void _TownViewShow()
  {
    CloseScreens();
    PortView.ShowHide(false);
  }

  #region ButtonCallbacks

  /// <summary>
  /// Each view callback closes the other screens and hides the port before spawning, so opening a
  /// view replaces the previous one.
  /// </summary>
  public void OnTavernButtonClicked()
  {
    CloseScreens();
    PortView.ShowHide( false );
    InnView = Instantiate(InnScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
    InnView.SetCity( City );
  }

  public void OnInfirmaryButtonClicked()
  {
    // While an event blocks the infirmary, a popup explains why and the method returns before any
    // open screen is closed.
    if (GuildManager.Instance.GetHasEventEffect(WorldEventEffectsEnum.InfirmaryUnavailable))
    {
      var evt = GuildManager.Instance.GetFirstEventWithEffect(WorldEventEffectsEnum.InfirmaryUnavailable);
      var text = "";
      // Besieged and Plague get fixed text; any other event shows its name after a blank line.
      switch (evt.EventData.EventId)
      {
        case RegionalWorldEventEnum.Besieged:
          {
            text = "The city is currently under attack so the infirmary is unavailable as all doctors are dealing with locals.";
            break;
          }
        case RegionalWorldEventEnum.Plague:
          {
            text = "The infirmary is unavailable due to the plague effecting this region. The doctors are all busy dealing with the locals.";
            break;
          }
        default:
          {
            text = "The infirmary is unavailable due to the following regional activity..." + "\n\n" + evt.EventData.Name;
            break;
          }

      }
      var gp = PopupManager.Instance.SpawnSimpleGenPop("Infirmary Unavailable", text, true);
      gp.AddOkButton();
      gp.Show( true );
      return;
    }

    CloseScreens();
    PortView.ShowHide( false );
    InfirmaryView = Instantiate(InfirmaryScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
  }

  public void OnMerchantButtonClicked()
  {
    CloseScreens();
    PortView.ShowHide( false );
    MerchantView = Instantiate(MerchantScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
    MerchantView.SetCity( City );
  }

  public void OnBountyButtonClicked()
  {
    CloseScreens();
    BountyView = Instantiate(BountyViewPrefab, GameObject.FindGameObjectWithTag("Canvas").transform );
    BountyView.SetCity( City );
    PortView.ShowHide( false );
  }

  public void OnPortButtonClicked()
  {
    // The port view is shown and reinitialised with the city looked up again by CityName.
    CloseScreens();
    PortView.ShowHide( true );
    PortView.InitView( RealmSimManager.Instance.CitiesDictionary[ CityName ] );
  }

  public void OnExitClicked()
  {    
    // Exiting is gated by a feature flag. When the flag is disabled, a tooltip shows its stored
    // reason instead.
    if (QuestAndDialogueLoader.Instance.FeatureEnabled[FeatureNameEnum.ExitCity].CheckIfEnabled())
    {
      CityViewerController.Instance.ExitCity(false);
    }
    else
    {
      TutorialTooltip.CreateTutorialTooltip(QuestAndDialogueLoader.Instance.FeatureEnabled[FeatureNameEnum.ExitCity].ReasonForBeingDisabled, "Suggestion");
    }
  }

  public void OnRaidButtonClicked()
  {
    // While town quests are locked out, a raid is refused with a tutorial message.
    if (QuestEngine.Instance.LockoutTownQuests)
    {
      QuestAndDialogueLoader.Instance.StartTutorial("", "", "Suggestion", "We probably shouldn't do this for now. No need to upset the locals just yet.");
    }
    else
    {
      _startRaid();
    }
  }

  #endregion

  #region Raid
  private void _startRaid()
  {
    IsRaiding = true;
    // Starts the raid scene. The combat it leads to ends in CombatFinished, which checks
    // IsRaiding.
    NpcEventManager.Instance.StartNpcEvent(null, "SE.TownEventRaid1");
  }

  /// <summary>
  /// Restores the hub after any combat. After a raid it also clears IsRaiding, rolls the pillage
  /// from $PillagedFrom, shows a result popup, credits the gold and posts a realm bounty whose
  /// reward text uses the same amount.
  /// </summary>
  public void CombatFinished()
  {
    CanvasGroup.alpha = 1;
    CanvasGroup.blocksRaycasts = true;

    if ( IsRaiding )
    {
      IsRaiding = false;
      var pillageResult = QuestAndDialogueLoader.Instance.GetVariable( "$PillagedFrom" );
      // "none" ends the raid with no gold, popup or bounty; IsRaiding has already been cleared.
      if (pillageResult == "none")
      {
        return;
      } 
      var amount = 0;
      if (pillageResult == "civilians")
      {
        // Integer Random.Range excludes the upper bound, so civilians give 750 to 999, nobles give
        // 1000 to 1499, and any other value gives 1500 to 1999.
        amount = UnityEngine.Random.Range(750, 1000);
      }
      else if (pillageResult == "nobles")
      {
        amount = UnityEngine.Random.Range(1000, 1500);
      }
      else
      {
        amount = UnityEngine.Random.Range(1500, 2000);
      }
      var reason = EndOfCombatReason.VICTORY;
      switch (reason)
      {          
        case EndOfCombatReason.VICTORY:
          {
            GenPop successPop = PopupManager.Instance.SpawnSimpleGenPop("Success", "We managed to pillage " + amount + Utility.CoinAbbrev + "! We better quickly get out of here before more guards arrive.");
            // OK exits the city through _PostRaid and then closes the popup. The gold and bounty
            // below are applied at once, before the player clicks.
            successPop.AddOkButton( () => { _PostRaid(); successPop.Shutdown(); } );
            successPop.Show( );
            break;
          }
        case EndOfCombatReason.DEFEAT:
          {
            // Halves the amount and truncates to int, so 1200 becomes 600.
            amount = (int)((float)amount * .5f);
            GenPop successPop = PopupManager.Instance.SpawnSimpleGenPop("Defeated", "Your raid ended poorly but we still managed to get " + amount + Utility.CoinAbbrev + ". We probably should probably run away for now and be careful before returning anytime soon." );
            successPop.AddOkButton( () => { _PostRaid(); successPop.Shutdown(); } );
            successPop.Show( );
            break;
          }
        default:
          {
            // Keeps a fifth of the amount, truncated, so 1200 becomes 240.
            amount = (int)((float)amount * .2f);
            GenPop successPop = PopupManager.Instance.SpawnSimpleGenPop("Ran Away", "You were able to get away but were only able to secure " + amount + Utility.CoinAbbrev + "." );
            successPop.AddOkButton( () => { _PostRaid(); successPop.Shutdown(); } );
            successPop.Show( );
            break;
          }
      }
      GuildManager.Instance.ModifyGold(amount, GuildManager.GoldOriginType.Stolen);
      // The bounty covers a copy of the current guild roster and targets this city's kingdom.
      RealmSimManager.Instance.BountiesManager.AddBounty(new List<BaseClass>(GuildManager.Instance.GetRoster()), BountySource.REALM, BountySeverity.MEDIUM, new List<Kingdom>() { this.City.kingdom }, "A bounty has been issues for any member of " + GuildManager.Instance.GuildName + ". They have been named the enemy of the city of " + City.CityNameDisplay, City.CityNameDisplay + ". Upon verification of completion of this bounty you will be paid the reward of " + amount + Utility.CoinAbbrev + ".", "");
    }
  }

  private void _PostRaid()
  {
    // Leaving after a raid passes through the same feature gate as the exit button. If exiting is
    // disabled, the player stays and sees the tooltip.
    OnExitClicked();
  }

  /// <summary>
  /// Scripted scenes can change quests, so notifications are refreshed whenever one's UI panel
  /// closes.
  /// </summary>
  private void OnScriptedEventOver()
  {
    UpdateNotifications();
  }
  #endregion

  public void CheckForNextQuestComplete()
  {
    StartCoroutine(DoCheckForNextQuestComplete());
  }

  /// <summary>
  /// Waits one frame before searching. Unity destroys objects at the end of the frame, so by then
  /// the destroyed ones compare as null and are skipped.
  /// </summary>
  private IEnumerator DoCheckForNextQuestComplete()
  {
    yield return null;
    for (int i = 0; i < NotificationObjects.Count; ++i)
    {
      if ( NotificationObjects[i] != null && NotificationObjects[i].TryGetComponent<CompleteQuestNotification>(out var complete))
      {
        complete.TurnInQuest();
        // Only the first live complete-quest notification is turned in per call.
        break;
      }
    }
  }

  #region Notifications
  /// <summary>
  /// Refreshes the city header, reputation meters, house flag and event icons. It then keeps at
  /// most one notification object per kind, spawning one only when its kind has something to show.
  /// An existing object is always updated, even with an empty list.
  /// </summary>
  public void UpdateNotifications()
  {
    // The header and quest lists use GuildManager's current city, while the event icons and bounty
    // notices use City.
    var city = GuildManager.Instance.GetCurrentCity();
    var activeQuests = GuildManager.Instance.GetAllActiveQuests();
    var completeQuests = new List<CachedQuest>();
    UpdateEventIcons();
    CityNameText.SetText( city.CityNameDisplayWithIcons );
    CityRepMeter.SetFillPercent( city.CitizenReputationOfGuild.GetStatusString(), city.CitizenReputationOfGuild.ReputationPercent  );
    HouseRepMeter.SetFillPercent( city.Ruler.GuildReputation.GetStatusString(), city.Ruler.GuildReputation.ReputationPercent );
    HouseFlagSmall.overrideSprite = city.GetHouseFlagImage();

    for (var i = 0; i < activeQuests.Count; i++)
    {
      var quest = activeQuests[i];
      // A quest qualifies only if it is complete but still active, needs a manual turn-in, and is
      // turned in at this city.
      if (quest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE && quest.Quest.TurnInType == QuestTurnInType.REQUIRES_MANUAL_TURN_IN && quest.TurnInLocation == city.UniqueId)
      {
        completeQuests.Add(quest);
      }
    }
    CompleteQuestNotification complete = null;
    NewQuestNotification citizenQuest = null;
    NewQuestNotification houseQuest = null;
    NewBountyNotification bountyQuest = null;

    for (var i = 0; i < NotificationObjects.Count; ++i)
    {
      if (NotificationObjects[i] == null )
      {
         // Destroyed notifications compare equal to null. Removing them and stepping i back
         // ensures the next element is still checked.
         NotificationObjects.RemoveAt(i--);
      } 
      else if ( NotificationObjects[i].TryGetComponent<CompleteQuestNotification>(out var c) )
      {
        complete = c;
      }
      else if ( NotificationObjects[i].TryGetComponent<NewBountyNotification>(out var b) )
      {
        bountyQuest = b;
      }
      else if ( NotificationObjects[i].TryGetComponent<NewQuestNotification>(out var nq) )
      {
        // Any location other than Citizen fills the house slot; if several objects of one kind
        // exist, the last one found wins.
        if (nq.QuestGiverLoc == QuestGiverLoc.Citizen)
        {
          citizenQuest = nq;
        } 
        else
        {
          houseQuest = nq;
        }
      }
    }
    // init new icons if required                
    if (complete == null)
    {
      if (completeQuests.Count > 0)
      {
        GameObject go = GameObject.Instantiate(CompleteQuestNotificationPrefab, Vector3.zero, Quaternion.identity);
        complete = go.GetComponent<CompleteQuestNotification>();
        complete.Screen = this;
        // Passing false keeps the prefab's local layout under NotificationParent.
        go.transform.SetParent(NotificationParent, false);
        NotificationObjects.Add(go);

      }
    }

    // check if complete quest ui is active
    if (complete != null)
    {
      // Runs even when completeQuests is empty, so an existing notification can update to nothing.
      complete.GetComponent<CompleteQuestNotification>().SetQuest(completeQuests, QuestGiverLoc.None);
    }
    

    // While town quests are locked out, only vanguard quests that the scripted scene manager
    // allows are offered, and they take the citizen slot. House and bounty notifications are not
    // refreshed in this branch.
    if (QuestEngine.Instance.LockoutTownQuests)
    {                  
      // Copied into a new list so the removals below do not change the list QuestEngine returned.
      var cityQuests = new List<CachedQuest>(QuestEngine.Instance.GetCachedQuestsForCity(city, QuestGiverLoc.Vanguard));
      for ( var i = 0; i < cityQuests.Count; ++i) 
      {
        if ( !ScriptedDialogueSceneManager.Instance.CheckIfAllowedEventsFromQuest( cityQuests[i].Quest.NodeName ) )
        {
          // Stepping i back keeps the entry that shifts into slot i from being skipped.
          cityQuests.RemoveAt( i-- );
        }
      }                   
      if (citizenQuest == null)
      {
        if (cityQuests.Count > 0)
        {
          GameObject go = GameObject.Instantiate(NewQuestVanguardNotificationPrefab, Vector3.zero, Quaternion.identity);
          go.transform.SetParent(NotificationParent, false);
          citizenQuest = go.GetComponent<NewQuestNotification>();
          citizenQuest.Screen = this;
          NotificationObjects.Add(go);
        }
      }
      if (citizenQuest != null)
      {
        citizenQuest.SetQuest(cityQuests, QuestGiverLoc.Citizen);
      }
    }
    else
    {
      // get all available quests
      #region QuestGiver.Citizen
      List<CachedQuest> questsInLoc = QuestEngine.Instance.GetCachedQuestsForCity(city, QuestGiverLoc.Citizen);

      if (citizenQuest == null)
      {
        if (questsInLoc.Count > 0)
        {
          GameObject go = GameObject.Instantiate(NewQuestNotificationPrefab, Vector3.zero, Quaternion.identity);
          go.transform.SetParent(NotificationParent, false);
          citizenQuest = go.GetComponent<NewQuestNotification>();
          citizenQuest.Screen = this;
          NotificationObjects.Add(go);
        }        
      }
      if (citizenQuest != null)
      {
        citizenQuest.SetQuest(questsInLoc, QuestGiverLoc.Citizen);
      }
      #endregion

      #region QuestGiver.Noble
      // Noble quests appear only once the council has an emissary and renown reaches
      // UNLOCK_NOBLE_QUEST_LV.
      if (GuildManager.Instance.GuildCouncil.Emissary != null && GuildManager.Instance.Upgrades.RenownLevel >= GuildUpgrades.UNLOCK_NOBLE_QUEST_LV )
      {
        questsInLoc = QuestEngine.Instance.GetCachedQuestsForCity(city, QuestGiverLoc.Noble);
        if (houseQuest == null)
        {
          if (questsInLoc.Count > 0)
          {
            GameObject go = GameObject.Instantiate(NewQuestHouseNotificationPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(NotificationParent, false);
            houseQuest = go.GetComponent<NewQuestNotification>();
            houseQuest.Screen = this;
            NotificationObjects.Add(go);
          }          
        }
        if (houseQuest != null)
        {
          houseQuest.SetQuest(questsInLoc, QuestGiverLoc.Noble);
        }
      }
      #endregion

      if (bountyQuest == null)
      {
        if (City.BountyBoardNotices.Count > 0)
        {
          GameObject go = GameObject.Instantiate(NewBountyHouseNotificationPrefab, Vector3.zero, Quaternion.identity);
          go.transform.SetParent(NotificationParent, false);
          bountyQuest = go.GetComponent<NewBountyNotification>();
          bountyQuest.Screen = this;
          NotificationObjects.Add(go);
        }        
      }
      if (bountyQuest != null)
      {
        bountyQuest.SetQuest(City.BountyBoardNotices, QuestGiverLoc.None);
      }
    }                
  }
  #endregion
}
