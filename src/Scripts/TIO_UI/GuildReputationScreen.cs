/*
 * Shows the guild's reputation with ruling houses, cities or world factions as a striped scroll
 * list, one filter at a time, with a sort mode the player can cycle. CurFilter and CurSort are the
 * shared state. The Show methods and tab inputs set the filter and reset the sort, and the Sort
 * input advances the sort through UpdateSortHint. Each change is followed by BuildList, which
 * clears the list and refills it from the matching data source. Input goes to the scroll list
 * first, and only what it leaves unhandled reaches this screen's own actions.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Linq;

public class GuildReputationScreen : BaseGuildManagementScreen
{
  [SerializeField]
  private TioScrollRect Tsr;
  [SerializeField]
  private GameObject ListItemPrefab;
  [SerializeField]
  private TextMeshProUGUI Header;
  [SerializeField]
  private UiHintObject TopHint;

  /// <summary>
  /// Selects which data source BuildList reads; it is public, so it can be set from outside.
  /// </summary>
  public RepFilter CurFilter;

  /// <summary>
  /// Current sort mode index. Mode 0 puts the highest reputation first and mode 1 the lowest first
  /// for every filter; higher values are filter-specific subsets.
  /// </summary>
  private int CurSort = 0;

  public void Awake()
  {
    this.Header.SetText(I2.Loc.ScriptLocalization.tio_GuildReputationHeader);
  }

  /// <summary>
  /// Builds the list before refreshing the sort label; calling UpdateSortHint with 0 only re-wraps
  /// and relabels the current mode.
  /// </summary>
  public override void OnEnable()
  {
    base.OnEnable();
    Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", this.HandleInput, this));
    Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", this.HandleInput, this));
    Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", this.HandleInput, this));
    Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", this.HandleInput, this));
    Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", this.HandleInput, this));
    Inputs.Add(TioInputManager.Instance.RegisterInput("Details Button", this.HandleInput, this));
    Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", this.HandleInput, this));

    this.HasSoloFocus = true;
    TioInputManager.Instance.SetReticleVisible(false);

    BuildList();
    UpdateSortHint(0);
    Hints = new List<HintObject>();
    Hints.Add(new HintObject("MoveAlt", "Navigate"));
    Hints.Add(new HintObject("Details Button", "Locate On Map"));
    Hints.Add(new HintObject("Sort", "Sort"));
    Hints.Add(new HintObject("Cancel", "Close"));
    UpdateHints();
    Tabs.SetTabSelected(0);

    Tsr.OnFocusOffListLeft = new TioScrollRect.OnFocusOffList(this.OnFocusOffListLeft);
    Tsr.OnFocusList = new TioScrollRect.OnFocusOffList(this.OnFocusList);
  }

  private void OnFocusOffListLeft()
    {
    GuildManagementUiScreen.FocusOnTabs();
    Tsr.SetCurHighlight(null);
  }

  private void OnFocusList()
    {
    GuildManagementUiScreen.AreTabsInFocus = false;
  }

	protected override void FocusOnScreenContent()
	{
		base.FocusOnScreenContent();
        this.Tsr.FocusBasedOnPosition(Vector2.zero);
	}


  /// <summary>
  /// Left empty, so selecting a row has no effect on this screen.
  /// </summary>
  public override void SelectItem(GridListItem item)
  {
  }

  /// <summary>
  /// Adds change to CurSort and wraps it to 0 once it passes the number of modes for the filter: 4
  /// for houses, 3 for cities and 2 for factions. Example: cities at mode 2 plus 1 gives 3, which
  /// wraps to 0 and shows "High Rep".
  /// </summary>
  private void UpdateSortHint(int change)
    {
    CurSort += change;
    switch (CurFilter)
        {
      case RepFilter.Houses:
        if (CurSort >= 4)
        {
          CurSort = 0;
        }
        break;
      case RepFilter.Cities:
        if (CurSort >= 3)
        {
          CurSort = 0;
        }
        break;
      case RepFilter.Factions:
        if (CurSort >= 2)
        {
          CurSort = 0;
        }
        break;
    }

    if(CurSort == 0)
    {
      TopHint.SetHint("Sort", "  Sort: High Rep", TextAlignment.Right);
    }
    else if (CurSort == 1)
    {
      TopHint.SetHint("Sort", "  Sort: Low Rep", TextAlignment.Right);
    }
    else
    {
      // Modes 2 and 3 exist only for houses, and mode 2 only for cities, matching the wrap limits
      // above.
      switch (CurFilter)
      {
        case RepFilter.Houses:
          if (CurSort == 2)
          {
            TopHint.SetHint("Sort", "  Sort: Major Houses Only", TextAlignment.Right);
          }
          else if (CurSort == 3)
          {
            TopHint.SetHint("Sort", "  Sort: Kingdom Rulers", TextAlignment.Right);
          }
          break;
        case RepFilter.Cities:
          if (CurSort == 2)
          {
            TopHint.SetHint("Sort", "  Sort: Capitals Only", TextAlignment.Right);
          }
          break;
      }
    }
  }

  /// <summary>
  /// Each Show method resets the sort to 0, switches the filter, rebuilds and highlights its tab:
  /// houses 0, cities 1, factions 2.
  /// </summary>
  public void ShowCities()
  {
    this.CurSort = 0;
    CurFilter = RepFilter.Cities;
    this.BuildList();
    Tabs.SetTabSelected(1);
  }

  public void ShowHouses()
  {
    this.CurSort = 0;
    CurFilter = RepFilter.Houses;
    this.BuildList();
    Tabs.SetTabSelected(0);
  }

  public void ShowFactions()
  {
    this.CurSort = 0;
    CurFilter = RepFilter.Factions;
    this.BuildList();
    Tabs.SetTabSelected(2);
  }


  /// <summary>
  /// Sets the scrollbar to 1, which is the top of a Unity vertical scrollbar, and destroys the old
  /// rows before refilling.
  /// </summary>
  private void BuildList()
  {
    Tsr.verticalScrollbar.value = 1f;
    foreach (Transform child in Tsr.content.transform)
    {
      GameObject.Destroy(child.gameObject);
    }
    switch (CurFilter)
    {
      case RepFilter.Factions:
        {
          List<WorldFactionDetails> factions = DynamicDataManager.Instance.WorldFactions.Values.ToList();

          // Factions have only the two reputation orders; any other sort value leaves the
          // collection in the order it came back.
          switch (CurSort)
          {
            case 0:
              factions = factions.OrderByDescending(s => s.ReputationWithGuild.Reputation).ToList();
              break;
            case 1:
              factions = factions.OrderBy(s => s.ReputationWithGuild.Reputation).ToList();
              break;
          }

          for (int i = 0; i < factions.Count; i++)
          {
            GameObject newObj = GameObject.Instantiate(ListItemPrefab, Tsr.content);
            // Child 0 of each row is shown only on even indices, which gives alternating stripes.
            newObj.transform.GetChild(0).gameObject.SetActive(i % 2 == 0);
            ReputationGridListItem artifactListItem = newObj.GetComponent<ReputationGridListItem>();
            artifactListItem.SetFaction(factions[i]);
          }
        }
        break;
      case RepFilter.Houses:
        {
          List<SimRulingHouse> houses = SimHouseDataManager.Instance.GetActiveHouses().ToList();

          switch (CurSort)
          {
            case 0:
              houses = houses.OrderByDescending(s => s.GuildReputation.Reputation).ToList();
              break;
            case 1:
              houses = houses.OrderBy(s => s.GuildReputation.Reputation).ToList();
              break;
            // Mode 2 keeps houses that have a seat, and mode 3 keeps only those that are the liege
            // of their seat's kingdom; both are sorted by display name, not by reputation.
            case 2:
              houses = houses.FindAll(s => s.Seat != null).OrderBy(s => s.HouseNameDisplay).ToList();
              break;
            case 3:
              houses = houses.FindAll(s => s.Seat != null && s.Seat.kingdom.Liege == s).OrderBy(s => s.HouseNameDisplay).ToList();
              break;
          }

          for (int i = 0; i < houses.Count; i++)
          {
            GameObject newObj = GameObject.Instantiate(ListItemPrefab, Tsr.content);
            newObj.transform.GetChild(0).gameObject.SetActive(i % 2 == 0);
            ReputationGridListItem artifactListItem = newObj.GetComponent<ReputationGridListItem>();
            artifactListItem.SetHouse(houses[i]);
          }
        }
        break;
      case RepFilter.Cities:
        {
          List<CityDetails> cities = RealmSimManager.Instance.GetCities().ToList();

          switch (CurSort)
          {
            case 0:
              cities = cities.OrderByDescending(s => s.CitizenReputationOfGuild.Reputation).ToList();
              break;
            case 1:
              cities = cities.OrderBy(s => s.CitizenReputationOfGuild.Reputation).ToList();
              break;
            // Mode 2 keeps only cities that are their kingdom's capital, sorted by name.
            case 2:
              cities = cities.FindAll(s => s.kingdom.Capital == s).OrderBy(s => s.CityNameDisplay).ToList();
              break;
          }

          for (int i = 0; i < cities.Count; i++)
          {
            GameObject newObj = GameObject.Instantiate(ListItemPrefab, Tsr.content);
            newObj.transform.GetChild(0).gameObject.SetActive(i % 2 == 0);
            ReputationGridListItem artifactListItem = newObj.GetComponent<ReputationGridListItem>();
            artifactListItem.SetCity(cities[i]);
          }
        }
        break;
    }
  }

  

  /// <summary>
  /// Rows are destroyed on disable, and OnEnable rebuilds them.
  /// </summary>
  protected override void OnDisable()
  {
    foreach (Transform child in Tsr.content.transform)
    {
      GameObject.Destroy(child.gameObject);
    }
    base.OnDisable();
  }

  /// <summary>
  /// Handles the actions the scroll list did not take, and returns false in every case. Sort
  /// advances the mode and rebuilds the list. Details Button locates the highlighted row on the
  /// map.
  /// </summary>
  private bool HandleInput(string action, HandledInputObject inputValue)
  {
    if (!this.Tsr.HandleInput(action, inputValue))
    {
      switch (action)
      {
        case "Details Button":
          if (inputValue.AsBool && this.Tsr.CurrentHighlight != null)
          {
            this.Tsr.CurrentHighlight.GetComponent<ReputationGridListItem>().LocateOnMapClicked();
          }
          break;
        case "Sort":
          if (inputValue.AsBool)
          {
            UpdateSortHint(1);
            this.BuildList();
          }
          break;
        case "Confirm":
          if (inputValue.AsBool)
          {
            this.Tsr.SelectItem();
          }
          break;
        // Tabs move along houses, cities, factions without wrapping, so PrevTab on houses and
        // NextTab on factions do nothing. After a switch, focus is set again from position zero.
        case "PrevTab":
          if (inputValue.AsBool)
          {
            if (CurFilter == RepFilter.Cities)
            {
              ShowHouses();
              Tsr.FocusBasedOnPosition(Vector2.zero);
            }
            else if (CurFilter == RepFilter.Factions)
            {
              ShowCities();
              Tsr.FocusBasedOnPosition(Vector2.zero);
            }

          }
          break;
        case "NextTab":
          if (inputValue.AsBool)
          {
            if (CurFilter == RepFilter.Cities)
            {
              this.ShowFactions();
              Tsr.FocusBasedOnPosition(Vector2.zero);
            }
            else if (CurFilter == RepFilter.Houses)
            {
              this.ShowCities();
              Tsr.FocusBasedOnPosition(Vector2.zero);
            }
          }
          break;
      }
    }


    return false;
  }


}
