/*
 * Hosts the guild management window and keeps exactly one tab screen at a time as a child of
 * Views, opening Roster in Awake. Clicks and controller input both end in _ChangeTab, which asks
 * the current screen through CanWeChangeScreens whether it may be replaced. When the Upgrades
 * screen refuses, a popup asks the player to confirm first. CurScreen tracks the open screen,
 * while CurFocusIndex tracks which tab button a controller has highlighted. FocusOnTabByIndex
 * changes screens only when that index moves. OnClose restores the reticle and destroys the
 * window.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuildManagementUi : MonoBehaviour
{
  public RectTransform CurrentSelection;
  public GuildMenuButton RosterButton;
  public GuildMenuButton StorageButton;
  public GuildMenuButton ReputationButton;
  public GuildMenuButton CouncilButton;
  public GuildMenuButton UpgradesButton;
  public GuildMenuButton HistoryButton;
  /// <summary>
  /// Starts at the enum default, Roster, which matches the screen opened in Awake.
  /// </summary>
  private GuildManagementUi.GuildScreenEnum CurScreen;
  [SerializeField]
  public Transform Views;
  [SerializeField]
  private GameObject GuildStorageScreenPrefab;
  [SerializeField]
  private GameObject GuildReputationScreenPrefab;
  [SerializeField]
  private GameObject RosterScreenPrefab;
  [SerializeField]
  private GameObject CouncilScreenPrefab;
  [SerializeField]
  private GameObject HistoryScreenPrefab;
  [SerializeField]
  private GameObject GuildPerkUpgradeScreenPrefab;
  public BaseGuildManagementScreen CurrentScreen;
  /// <summary>
  /// Starts at 0, matching Roster, so a first FocusOnTabByIndex(0) highlights the Roster tab
  /// without reopening the screen.
  /// </summary>
  private int CurFocusIndex;

  public void Awake()
  {
    this.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
    this.OnRoster();
  }

  /// <summary>
  /// Destroys the tracked screen and any other children left under Views, so the next screen always
  /// starts in an empty container.
  /// </summary>
  private void HideScreens()
  {
    if ((UnityEngine.Object) this.CurrentScreen != (UnityEngine.Object) null)
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) this.CurrentScreen.gameObject);
      this.CurrentScreen = (BaseGuildManagementScreen) null;
    }
    foreach (Component component in this.Views)
      UnityEngine.Object.Destroy((UnityEngine.Object) component.gameObject);
  }

  public void NextCategory()
  {
    // Steps CurScreen forward, clamped at 6 (the value of Count), then opens the matching screen.
    this.CurScreen = (GuildManagementUi.GuildScreenEnum) Mathf.Min(6, (int) (this.CurScreen + 1));
    this.SetScreen();
  }

  public void PrevCategory()
  {
    this.CurScreen = (GuildManagementUi.GuildScreenEnum) Mathf.Max(0, (int) (this.CurScreen - 1));
    this.SetScreen();
  }

  /// <summary>
  /// Turns the open screen's type into its tab index in enum order. An unrecognised screen or no
  /// screen falls back to 0, which is Roster.
  /// </summary>
  public void FocusOnTabs()
  {
    int index = 0;
    if (this.CurrentScreen is GuildManagementRoster)
      index = 0;
    else if (this.CurrentScreen is GuildManagementStorageScreen)
      index = 1;
    else if (this.CurrentScreen is GuildReputationScreen)
      index = 2;
    else if (this.CurrentScreen is GuildManagementCouncil)
      index = 3;
    else if (this.CurrentScreen is GuildPerkUpgradeScreen)
      index = 4;
    else if (this.CurrentScreen is GuildHistoryScreen)
      index = 5;
    this.FocusOnTabByIndex(index);
  }

  /// <summary>
  /// Moves the tab focus by dir within 0..5. For example, focus on 5 with dir +1 stays on 5, and
  /// since the index does not change, no screen is reopened.
  /// </summary>
  public void ChangeToScreenFocus(int dir) => this.FocusOnTabByIndex(Mathf.Max(0, Mathf.Min(5, this.CurFocusIndex + dir)));

  public void ClearTabsFromFocus()
  {
    // Calling OnPointerExit with a null event removes the hover highlight from every tab button,
    // so only one tab looks focused afterwards.
    this.RosterButton.OnPointerExit((PointerEventData) null);
    this.StorageButton.OnPointerExit((PointerEventData) null);
    this.ReputationButton.OnPointerExit((PointerEventData) null);
    this.CouncilButton.OnPointerExit((PointerEventData) null);
    this.UpgradesButton.OnPointerExit((PointerEventData) null);
    this.HistoryButton.OnPointerExit((PointerEventData) null);
    this.AreTabsInFocus = false;
  }

  public bool AreTabsInFocus { get; set; }

  public void FocusOnTabByIndex(int index)
  {
    this.ClearTabsFromFocus();
    // Compared before CurFocusIndex is overwritten, this tells whether the focus really moved.
    // Refocusing the same tab only restores its highlight.
    bool flag = this.CurFocusIndex != index;
    this.CurFocusIndex = index;
    // Indexes outside 0..5 leave CurScreen and the highlights unchanged, but they are still stored
    // in CurFocusIndex.
    switch (index)
    {
      case 0:
        this.CurScreen = GuildManagementUi.GuildScreenEnum.Roster;
        this.RosterButton.OnPointerEnter((PointerEventData) null);
        break;
      case 1:
        this.CurScreen = GuildManagementUi.GuildScreenEnum.Storage;
        this.StorageButton.OnPointerEnter((PointerEventData) null);
        break;
      case 2:
        this.CurScreen = GuildManagementUi.GuildScreenEnum.Reputation;
        this.ReputationButton.OnPointerEnter((PointerEventData) null);
        break;
      case 3:
        this.CurScreen = GuildManagementUi.GuildScreenEnum.Council;
        this.CouncilButton.OnPointerEnter((PointerEventData) null);
        break;
      case 4:
        this.CurScreen = GuildManagementUi.GuildScreenEnum.Upgrades;
        this.UpgradesButton.OnPointerEnter((PointerEventData) null);
        break;
      case 5:
        this.CurScreen = GuildManagementUi.GuildScreenEnum.History;
        this.HistoryButton.OnPointerEnter((PointerEventData) null);
        break;
    }
    this.AreTabsInFocus = true;
    if (!flag)
      return;
    this.SetScreen();
  }

  private void SetScreen()
  {
    // Council goes to OnCouncil, which only shows a popup. Count has no case and does nothing.
    switch (this.CurScreen)
    {
      case GuildManagementUi.GuildScreenEnum.Roster:
        this.OnRoster();
        break;
      case GuildManagementUi.GuildScreenEnum.Storage:
        this.OnStorage();
        break;
      case GuildManagementUi.GuildScreenEnum.Reputation:
        this.OnReputation();
        break;
      case GuildManagementUi.GuildScreenEnum.Council:
        this.OnCouncil();
        break;
      case GuildManagementUi.GuildScreenEnum.Upgrades:
        this.OnUpgrades();
        break;
      case GuildManagementUi.GuildScreenEnum.History:
        this.OnHistory();
        break;
    }
  }

  public void OnClose()
  {
    // Shows the world reticle again, which the storage screen hides while it is open.
    TioInputManager.Instance.SetReticleVisible(true);
    this.HideScreens();
    UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
  }

  private void _ChangeTab(GuildManagementUi.GuildScreenEnum screen)
  {
    FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
    // The current screen may refuse to be replaced, for example while it has changes that are not
    // yet applied.
    if ((UnityEngine.Object) this.CurrentScreen == (UnityEngine.Object) null || this.CurrentScreen.CanWeChangeScreens())
    {
      this.HideScreens();
      switch (screen)
      {
        case GuildManagementUi.GuildScreenEnum.Roster:
          this.CurrentScreen = (BaseGuildManagementScreen) UnityEngine.Object.Instantiate<GameObject>(this.RosterScreenPrefab, this.Views).GetComponent<GuildManagementRoster>();
          // Moves the selection marker to a fixed x of 507, level with the chosen button's y plus
          // 4.
          this.CurrentSelection.anchoredPosition = new Vector2(507f, this.RosterButton.GetComponent<RectTransform>().anchoredPosition.y + 4f);
          break;
        case GuildManagementUi.GuildScreenEnum.Storage:
          this.CurrentScreen = (BaseGuildManagementScreen) UnityEngine.Object.Instantiate<GameObject>(this.GuildStorageScreenPrefab, this.Views).GetComponent<GuildManagementStorageScreen>();
          this.CurrentSelection.anchoredPosition = new Vector2(507f, this.StorageButton.GetComponent<RectTransform>().anchoredPosition.y + 4f);
          break;
        case GuildManagementUi.GuildScreenEnum.Reputation:
          this.CurrentScreen = (BaseGuildManagementScreen) UnityEngine.Object.Instantiate<GameObject>(this.GuildReputationScreenPrefab, this.Views).GetComponent<GuildReputationScreen>();
          this.CurrentSelection.anchoredPosition = new Vector2(507f, this.ReputationButton.GetComponent<RectTransform>().anchoredPosition.y + 4f);
          break;
        case GuildManagementUi.GuildScreenEnum.Upgrades:
          this.CurrentScreen = (BaseGuildManagementScreen) UnityEngine.Object.Instantiate<GameObject>(this.GuildPerkUpgradeScreenPrefab, this.Views).GetComponent<GuildPerkUpgradeScreen>();
          this.CurrentSelection.anchoredPosition = new Vector2(507f, this.UpgradesButton.GetComponent<RectTransform>().anchoredPosition.y + 4f);
          break;
        case GuildManagementUi.GuildScreenEnum.History:
          this.CurrentScreen = (BaseGuildManagementScreen) UnityEngine.Object.Instantiate<GameObject>(this.HistoryScreenPrefab, this.Views).GetComponent<GuildHistoryScreen>();
          this.CurrentSelection.anchoredPosition = new Vector2(507f, this.HistoryButton.GetComponent<RectTransform>().anchoredPosition.y + 4f);
          break;
      }
      // Storing the target here keeps CurScreen correct when a tab is opened by mouse click
      // instead of through FocusOnTabByIndex.
      this.CurScreen = screen;
    }
    else
    {
      // Only the Upgrades screen gets a confirm popup. A refusal from any other screen leaves the
      // current screen open without notice.
      if (this.CurScreen != GuildManagementUi.GuildScreenEnum.Upgrades)
        return;
      GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Confirm Upgrades", "Are you sure you want to apply your upgrades and change screens?", true);
      pop.AddButton("Apply Upgrades", (PopupManager.PopupButtonCallback) (() =>
      {
        // Destroying the current screen first leaves CurrentScreen null, so the recursive
        // _ChangeTab passes the CanWeChangeScreens check and opens the target.
        this.HideScreens();
        this._ChangeTab(screen);
        pop.Shutdown();
      }));
      pop.AddCancelButton((PopupManager.PopupButtonCallback) (() => pop.Shutdown()));
      pop.Show(true);
    }
  }

  public void OnRoster() => this._ChangeTab(GuildManagementUi.GuildScreenEnum.Roster);

  public void OnStorage() => this._ChangeTab(GuildManagementUi.GuildScreenEnum.Storage);

  public void OnReputation() => this._ChangeTab(GuildManagementUi.GuildScreenEnum.Reputation);

  /// <summary>
  /// Never opens a Council screen; it only shows a popup, whose text depends on Boot.DEMO_MODE.
  /// </summary>
  public void OnCouncil()
  {
    FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
    if (Boot.DEMO_MODE)
    {
      GenPop pop = PopupManager.Instance.SpawnGenPop("Unavailable", "Not available in this build.");
      pop.AddOkButton();
      pop.Show(true);
    }
    else
    {
      GenPop pop = PopupManager.Instance.SpawnGenPop("Coming Soon", "Council will be added in a future early access update");
      pop.AddOkButton();
      pop.Show(true);
    }
  }

  public void OnUpgrades() => this._ChangeTab(GuildManagementUi.GuildScreenEnum.Upgrades);

  public void OnHistory() => this._ChangeTab(GuildManagementUi.GuildScreenEnum.History);

  /// <summary>
  /// The member order matches the tab indices 0..5 used by FocusOnTabs and FocusOnTabByIndex. Count
  /// comes last, with value 6.
  /// </summary>
  private enum GuildScreenEnum
  {
    Roster,
    Storage,
    Reputation,
    Council,
    Upgrades,
    History,
    Count,
  }
}
