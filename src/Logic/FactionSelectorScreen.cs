/*
 * Shows a scrollable list of ruling houses, cities or world factions, with the guild's reputation
 * for each, and reports picks back to the guild council screen. FactionSelectorScreen rebuilds its
 * rows from the matching data manager whenever the tab or sort mode changes. Each row is a
 * FactionRowItem filled through one of its Set methods, which records the source object, sets the
 * reputation meter and writes the name label. Row clicks come back through SelectCallback, which
 * tracks the current and previous pick and forwards them to the council. Highlighting a row moves
 * the world map camera to it, and focus changes refresh the description text.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class FactionRowItem : GridListItem
{
    [SerializeField] TioMeter Meter;

    /// <summary>
    /// BuildList calls just one Set method per new row, so one of these three is filled. OnSelect
    /// and LocateOnMapClicked test them in City, House, Faction order to tell what kind of row this
    /// is.
    /// </summary>
    public CityDetails City;
    public SimRulingHouse House;
    public WorldFactionDetails Faction;

    /// <summary>
    /// Flipped by FactionSelectorScreen.SelectCallback, not by the row itself; OnSelect only reads
    /// it to draw the check mark.
    /// </summary>
    public bool IsSelected = false;

    public void SetCity(CityDetails city)
    {
        City = city;

        Meter.SetFillPercent(city.CitizenReputationOfGuild.GetStatusString(), city.CitizenReputationOfGuild.ReputationPercent);
        // Child index 2 of the row prefab is the name label; every Set method and OnSelect writes
        // there, so the prefab's child order must keep it at that index.
        transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(city.CityNameDisplay);
    }

    public override void OnSelect()
    {
        // base.OnSelect runs SelectedCallback first, and that flips IsSelected, so the label below
        // shows the new state: a first click adds the check sprite and a second click on the same
        // row removes it.
        base.OnSelect();

        string selected = IsSelected ? "<sprite name=\"checkCircle\"> " : "";

        if (City != null)
        {
            transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(selected + City.CityNameDisplay);
        }
        else if (House != null)
        {
            transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(selected + House.HouseNameDisplay);
        }
        else if (Faction != null)
        {
            transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(selected + Faction.DisplayName);
        }
    }

    public void SetFaction(WorldFactionDetails faction)
    {
        Faction = faction;

        Meter.SetFillPercent(faction.ReputationWithGuild.GetStatusString(), faction.ReputationWithGuild.ReputationPercent);
        transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(faction.DisplayName);
    }

    public void SetHouse(SimRulingHouse house)
    {
        House = house;

        Meter.SetFillPercent(house.GuildReputation.GetStatusString(), house.GuildReputation.ReputationPercent);
        transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(house.HouseNameDisplay); 
    }

    public override void SetHighlight(bool visible, bool updateFocusPos)
    {
        base.SetHighlight(visible, updateFocusPos);

        // Every visible highlight, whether from pointer hover or keyboard focus, recenters the map
        // on this row's location.
        if (visible)
        {
            LocateOnMapClicked();
        }
    }
    public void LocateOnMapClicked()
    {
        WorldMap map = WorldInfo.Instance.WorldMap;
        if (map != null)
        {
            // A city row uses its own node. A house row uses its seat's city node and does nothing
            // without a seat. A faction row uses its stage object's position and does nothing if
            // that is absent.
            if (City != null) //no house selected
            {
                map.SetCameraPos(map.CityNodes[City.UniqueId].transform.position, 0.2f);
            }
            else if (House != null && House.Seat != null)
            {
                map.SetCameraPos(map.CityNodes[House.Seat.UniqueId].transform.position, 0.2f);
            }
            else if (Faction != null && Faction.StageObject != null)
            {
                map.SetCameraPos(Faction.StageObject.transform.position, 0.2f);
            }
        }
    }

}

public class FactionSelectorScreen : InputHandlerBase
{
    [SerializeField] TioScrollRect Tsr;
    [SerializeField] GameObject ListItemPrefab;

    [SerializeField] TextMeshProUGUI Header;
    [SerializeField] UiHintObject TopHint;
    [SerializeField] protected TioTabs Tabs;
    [SerializeField] TextMeshProUGUI Description;

    public GuildManagementCouncil Screen;

    FactionRowItem CurItem;

    /// <summary>
    /// Chooses which list BuildList fills and how many sort modes UpdateSortHint cycles through.
    /// </summary>
    public RepFilter CurFilter;
    /// <summary>
    /// 0 means high reputation first and 1 means low first; 2 and 3 are filters whose meaning
    /// depends on CurFilter (see BuildList). OnEnable does not reset it, so the last mode carries
    /// over to the next opening.
    /// </summary>
    int CurSort = 0;

    /// <summary>
    /// When true, the description is fixed to the two-house text and SelectCallback reports only
    /// once a second, different row is picked.
    /// </summary>
    public bool Pick2 = false;

    /// <summary>
    /// SelectCallback keeps both so the council receives the newest pick and the one before it.
    /// </summary>
    FactionRowItem PrevSelection;
    FactionRowItem CurSelection;

    /// <summary>
    /// Once the tabs are destroyed, the Tabs reference compares equal to null under Unity's object
    /// equality. Tab switching from input and every SetTabSelected call then do nothing.
    /// </summary>
    public void HideTabs()
    {
        Object.Destroy(Tabs.gameObject);
    }

    public void Awake()
    {
        Header.SetText(I2.Loc.ScriptLocalization.tio_GuildReputationHeader);
        // Keeps the description in step with focus moving across rows.
        Tsr.FocusChangeCallback = UpdateDescription;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // All six actions share HandleInput, which dispatches on the action name.
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", HandleInput, this));

        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);

        // The list is built for whatever CurFilter and CurSort already hold. UpdateSortHint(0)
        // then wraps CurSort into range for that filter without advancing it and writes the hint
        // text.
        BuildList();
        UpdateSortHint(0);

        if (Tabs != null)
        {
            // Index 0 is the houses tab; ShowHouses selects 0, ShowCities 1 and ShowFactions 2.
            Tabs.SetTabSelected(0);
        }

        Hints = new List<HintObject>
        {
            new HintObject("MoveAlt", "Navigate"),
            new HintObject("Sort", "Sort"),
            new HintObject("Cancel", "Close")
        };
        UpdateHints();
    }

    public void SelectCallback(GridListItem item)
    {
        // The flip happens before any test. A click on an already selected row therefore deselects
        // it and clears CurSelection without notifying the council.
        item.GetComponent<FactionRowItem>().IsSelected = !item.GetComponent<FactionRowItem>().IsSelected;
        bool changed = true;

        // In two-pick mode the first pick is only stored. Example: click A, so CurSelection is
        // null and no call is made. Then click B, and FactionSelectedForTask gets B as current and
        // A as previous. Outside this mode every pick is reported, with the earlier pick, possibly
        // null, as previous.
        if (Pick2)
        {
            if (CurSelection == null || CurSelection == item.GetComponent<FactionRowItem>())
            {
                changed = false;
            }
        }

        if (!item.GetComponent<FactionRowItem>().IsSelected)
        {
            CurSelection = null;
            changed = false;
            return;
        }

        // PrevSelection must be taken before CurSelection is overwritten, or both would point at
        // the new row.
        PrevSelection = CurSelection;
        CurSelection = item.GetComponent<FactionRowItem>();

        if (changed)
        {
            Screen.FactionSelectedForTask(CurSelection, PrevSelection);
        }
        
    }

    void UpdateSortHint(int change)
    {
        // Advances the mode and wraps it to 0 after the last mode for the current filter: four
        // modes for houses, three for cities, two for factions. Example: on cities at mode 2, one
        // Sort press gives 3, which wraps to 0 and shows High Rep.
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
            default:
                break;
        }

        if (CurSort == 0)
        {
            TopHint.SetHint("Sort", "  Sort: High Rep");
        }
        else if (CurSort == 1)
        {
            TopHint.SetHint("Sort", "  Sort: Low Rep");
        }
        else
        {
            // Modes 2 and 3 are filters, labelled per list; factions have no filter modes.
            switch (CurFilter)
            {
                case RepFilter.Houses:
                    if (CurSort == 2)
                    {
                        TopHint.SetHint("Sort", "  Sort: Major Houses Only");
                    }
                    else if (CurSort == 3)
                    {
                        TopHint.SetHint("Sort", "  Sort: Kingdom Rulers");
                    }
                    break;
                case RepFilter.Cities:
                    if (CurSort == 2)
                    {
                        TopHint.SetHint("Sort", "  Sort: Capitals Only");
                    }
                    break;
                case RepFilter.Factions:
                    break;
                default:
                    break;
            }
        }

    }

    public void ShowCities()
    {
        // Each Show method resets the sort to high reputation, rebuilds the list, empties the
        // description and marks its own tab.
        CurSort = 0;
        CurFilter = RepFilter.Cities;
        BuildList();

        UpdateDescription(null);
        if (Tabs != null)
        {
            Tabs.SetTabSelected(1);
        }
    }
    public void ShowHouses()
    {
        CurSort = 0;
        CurFilter = RepFilter.Houses;
        BuildList();
        UpdateDescription(null);

        if (Tabs != null)
        {
            Tabs.SetTabSelected(0);
        }
    }
    public void ShowFactions()
    {
        CurSort = 0;
        CurFilter = RepFilter.Factions;
        BuildList();
        UpdateDescription(null);

        if (Tabs != null)
        {
            Tabs.SetTabSelected(2);
        }
    }

    public void UpdateDescription(GridListItem listItem)
    {
        string desc = "";
        // The Pick2 text takes precedence over any row. A null item, as the Show methods pass,
        // leaves the text empty, and faction rows get no text either.
        if (Pick2)
        {

            desc += "\n\nSelect 2 Houses to send your spies. They will spread rumors and try to pit their leaders against each other."; 
        }
        else if (listItem != null)
        {
            // Reads item.City or item.House by CurFilter. These match the row's kind because
            // BuildList fills rows only for the current filter.
            FactionRowItem item = listItem as FactionRowItem;
            switch (CurFilter)
            {
                case RepFilter.Factions:
                    break;
                case RepFilter.Cities:
                    desc += "\n\nIt will take " + GuildManager.Instance.GuildCouncil.Emissary.GetDaysToWorkWithCity(item.City) + " days for your emissary to improve relations with " + item.City.CityNameDisplay + ".";
                    break;
                case RepFilter.Houses:
                    desc += "\n\nIt will take " + GuildManager.Instance.GuildCouncil.Emissary.GetDaysToWorkWithHouse(item.House) + " days for your emissary to improve relations with " + item.House.HouseNameDisplay + ".";
                    break;
                default:
                    break;
            }
        }

        Description.SetText(desc);
    }

    void BuildList()
    {
        // A value of 1 puts the vertical scrollbar at the top, so each rebuilt list starts from
        // its first row.
        Tsr.verticalScrollbar.value = 1;

        // Destroy takes effect at the end of the frame, so the old rows are still children while
        // the new ones are added this frame.
        foreach (Transform child in Tsr.content.transform)
        {
            Object.Destroy(child.gameObject);
        }

        switch (CurFilter)
        {
            case RepFilter.Factions:

                List<WorldFactionDetails> factions = DynamicDataManager.Instance.WorldFactions.Values.ToList();

                // Mode 0 sorts by reputation descending and mode 1 ascending; any other value
                // keeps the manager's order.
                switch (CurSort)
                {
                    case 0: //high
                        factions = factions.OrderByDescending(s => s.ReputationWithGuild.Reputation).ToList();
                        break;
                    case 1: //low
                        factions = factions.OrderBy(s => s.ReputationWithGuild.Reputation).ToList();
                        break;
                    default:
                        break;
                }

                for (int i = 0;i < factions.Count; i++)
                {
                    GameObject li = Instantiate(ListItemPrefab, Tsr.content);
                    // Rows 0, 2, 4 and so on show the background strip, which gives alternating
                    // shading.
                    li.transform.GetChild(0).gameObject.SetActive(i % 2 == 0); //every other bg
                    li.GetComponent<FactionRowItem>().SelectedCallback = SelectCallback;
                    li.GetComponent<FactionRowItem>().SetFaction(factions[i]);
                }
                break;
            case RepFilter.Cities:

                List<CityDetails> cds = RealmSimManager.Instance.GetCities().ToList();
                switch (CurSort)
                {
                    case 0: //high
                        cds = cds.OrderByDescending(s => s.CitizenReputationOfGuild.Reputation).ToList();
                        break;
                    case 1: //low
                        cds = cds.OrderBy(s => s.CitizenReputationOfGuild.Reputation).ToList();
                        break;
                    case 2: //capital only
                        // Keeps only cities that are their own kingdom's capital, ordered by
                        // display name rather than reputation.
                        cds = cds.FindAll(s => s.kingdom.Capital == s).OrderBy(s => s.CityNameDisplay).ToList();
                        break;
                    default:
                        break;
                }

                for (int i = 0; i < cds.Count; i++)
                {
                    GameObject li = Instantiate(ListItemPrefab, Tsr.content);
                    li.transform.GetChild(0).gameObject.SetActive(i % 2 == 0); //every other bg

                    FactionRowItem item = li.GetComponent<FactionRowItem>();
                    item.SetCity(cds[i]);
                    item.SelectedCallback = SelectCallback;
                }
                break;
            case RepFilter.Houses:
                List<SimRulingHouse> rs = SimHouseDataManager.Instance.GetActiveHouses().ToList();
                switch (CurSort)
                {
                    case 0: //high
                        rs = rs.OrderByDescending(s => s.GuildReputation.Reputation).ToList();
                        break;
                    case 1: //low
                        rs = rs.OrderBy(s => s.GuildReputation.Reputation).ToList();
                        break;
                    case 2: //house seats
                        // Keeps houses that hold a seat city, ordered alphabetically.
                        rs = rs.FindAll(s => s.Seat != null).OrderBy(s => s.HouseNameDisplay).ToList();
                        break;
                    case 3: //kingdom seats
                        // Keeps houses that are liege of their seat's kingdom, alphabetically. The
                        // Seat null check comes first so Seat.kingdom is never read through null.
                        rs = rs.FindAll(s => s.Seat != null && s.Seat.kingdom.Liege == s).OrderBy(s => s.HouseNameDisplay).ToList();
                        break;
                    default:
                        break;
                }

                for (int i = 0; i < rs.Count; i++)
                {
                    GameObject li = Instantiate(ListItemPrefab, Tsr.content);
                    li.transform.GetChild(0).gameObject.SetActive(i % 2 == 0); 
                    li.GetComponent<FactionRowItem>().SelectedCallback = SelectCallback;

                    li.GetComponent<FactionRowItem>().SetHouse(rs[i]);
                }
                break;
            default:
                break;
        }
    }

    protected override void OnDisable()
    {
        // Rows are torn down when the screen closes; OnEnable rebuilds them on the next opening.
        foreach (Transform child in Tsr.content.transform)
        {
            Destroy(child.gameObject);
        }

        base.OnDisable();
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        // The scroll rect gets each action first, and only actions it does not consume reach the
        // switch. The method returns false in every case.
        if (!Tsr.HandleInput(action, inputValue))
        {
            switch (action)
            {
                case "Sort":
                    if (inputValue.AsBool)
                    {
                        // The mode must advance before BuildList, because BuildList reads CurSort.
                        UpdateSortHint(1);
                        BuildList();
                    }
                    break;
                case "Confirm":
                    if (inputValue.AsBool)
                    {
                        Tsr.SelectItem();
                    }
                    break;
                case "Cancel":
                    if (inputValue.AsBool)
                    {
                        Screen.ForceCloseFactionScreen();
                    }
                    break;
                case "PrevTab":
                    // Tabs run Houses, Cities, Factions with no wraparound, so PrevTab on Houses
                    // and NextTab on Factions do nothing. After a switch, focus is set from
                    // position zero.
                    if (inputValue.AsBool && Tabs != null)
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
                    if (inputValue.AsBool && Tabs != null)
                    {
                        if (CurFilter == RepFilter.Cities)
                        {
                            ShowFactions();
                            Tsr.FocusBasedOnPosition(Vector2.zero);
                        }
                        else if (CurFilter == RepFilter.Houses)
                        {
                            ShowCities();
                            Tsr.FocusBasedOnPosition(Vector2.zero);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        return false;
    }
}
