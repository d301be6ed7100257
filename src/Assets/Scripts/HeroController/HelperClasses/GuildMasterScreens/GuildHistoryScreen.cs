/*
 * Shows a read-only summary of the guild, built from values read from GuildManager.Instance. Awake
 * fills the fixed text once: lifetime stats, perk points, gold and roster size, the guild name and
 * the renown meter. OnEnable registers controller inputs and rebuilds the scrollable history list,
 * and OnDisable destroys that list again. HandleInput scrolls the list or swaps this screen for
 * the roster history screen. Update and OnCloseButton share inputFocusTime so that the screen does
 * not close just after the name field loses focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

public class GuildHistoryScreen : BaseGuildManagementScreen
{
    /// <summary>
    /// Each history entry gets one instance of ListItemPrefab, and DivPrefab is placed between
    /// consecutive entries.
    /// </summary>
    [SerializeField] private GameObject ListItemPrefab;
    [SerializeField] private GameObject DivPrefab;
    [SerializeField] private GameObject EditNameButton;

    [SerializeField]
    private ScrollRect AchievementsScrollRect;
    
    [SerializeField]
    private TextMeshProUGUI Header;
    
    [SerializeField]
    private TextMeshProUGUI AchievementsHeader;

    [SerializeField]
    private TextMeshProUGUI StatValuesLeft;
    
    [SerializeField]
    private TextMeshProUGUI StatValuesRight;
    
    [SerializeField]
    private TextMeshProUGUI PerkPointsAvailable;
    
    [SerializeField]
    private TextMeshProUGUI CoinAndRosterSize;

    [SerializeField] private TextMeshProUGUI GuildName;
    [SerializeField] private TextMeshProUGUI YearsActive;
    [SerializeField] private TextMeshProUGUI Renown;

    [SerializeField] private TextInput GuildNameInput;
    [SerializeField] private TioMeter GuildXpMeter;

    [SerializeField]
    private GameObject HistoryMemberScreenObject;

    /// <summary>
    /// Holds the Time.time of the last frame in which the name field had focus. OnCloseButton
    /// compares against it.
    /// </summary>
    private float inputFocusTime = 0;
    /// <summary>
    /// Holds the number of rows built by BuildLists. It is also the divisor for the scroll step in
    /// HandleInput.
    /// </summary>
    private int NumInList;
    
    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_GuildHistoryHeader);
        AchievementsHeader.SetText(ScriptLocalization.tio_GuildHistoryAchievementsHeader);
        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Confirm", "Select"));

        // The values are joined with newlines so that each one lands on its own line of the
        // column, in this fixed order.
        StatValuesLeft.SetText(GuildManager.Instance.GoldReceivedAllTime + Utility.CoinAbbrev + "\n" +
                GuildManager.Instance.GetAllFinishedQuests().Count + "\n" +
                GuildManager.Instance.GetTotalBattles() + "\n" +
                GuildManager.Instance.GetTotalEnemiesKilled() + "\n" +
                GuildManager.Instance.GetTotalDamageDealt());

        StatValuesRight.SetText(Mathf.Round(GuildManager.Instance.DistanceTraveled) + "\n" +
                GuildManager.Instance.AllPastAndPresentGuildMembers.Count);
        
        PerkPointsAvailable.SetText("<sprite name=\"companyPerks\">" +
                                    LocalizationManager.GetTranslation("tio_PerkPointsAvailable_X",
                                        GuildManager.Instance.Upgrades.PerkPoints.ToString()));
        CoinAndRosterSize.SetText(Utility.CoinAbbrev + " " + GuildManager.Instance.Gold.ToString("N0") + "    " +
                                  "<sprite name=\"rosterSize\"> " + GuildManager.Instance.GetRoster().Count + "/" +
                                  GuildManager.Instance.MaxRosterSize);

        GuildName.SetText(GuildManager.Instance.GuildName);
        GuildNameInput.SetDisplayText(GuildManager.Instance.GuildName);

        YearsActive.SetText("386 - " + WorldInfo.Instance.CurrentYear);
        Renown.SetText("<sprite name=\"renown\">" + GuildManager.Instance.Upgrades.RenownPoints);

        int renownNeeded = GuildManager.Instance.Upgrades.RenownToNextLevel;
        int totalRenownNeeded = GuildManager.Instance.Upgrades.NextLevelRenown;
        // Shows renown gained toward the next level: with NextLevelRenown 100 and
        // RenownToNextLevel 30, the label reads "70/100" and the fill is 0.7.
        GuildXpMeter.SetFillPercent((totalRenownNeeded - renownNeeded) + "/" + totalRenownNeeded, (float)(totalRenownNeeded - renownNeeded) / (float)totalRenownNeeded);

        Tabs.SetTabSelected(0);
    }

    protected override void OnCloseButton()
    {
        // Update keeps refreshing inputFocusTime while the field is focused, so a close request
        // within 0.2 s of leaving the field is ignored. Without this, the same press that leaves
        // the field could also close the screen.
        if (Time.time - inputFocusTime > 0.2f)
        {
            base.OnCloseButton();            
        }
    }

    public void Update()
    {
        if (GuildNameInput.HasFocus)
        {
            inputFocusTime = Time.time;
        }
    }
    
    /// <summary>
    /// Saves the name only if it is not blank after trimming. The untrimmed text is what gets
    /// stored.
    /// </summary>
    public void OnNameUpdate()
    {
        string name = GuildNameInput.GetDisplayText();
        if (name.Trim().Length > 0 && name.Trim().Length > 0)
        {
            GuildManager.Instance.SetGuildName(name);
        }
    }

    /// <summary>
    /// Spawns the roster history screen under the same parent and destroys this one. OnDisable then
    /// clears the history rows.
    /// </summary>
    public void OnRosterHistory()
    {
        Instantiate(HistoryMemberScreenObject, transform.parent);
        Destroy(gameObject);
    }
    
    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveVert", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move Camera", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", HandleInput, this));

        HasSoloFocus = true;
        UpdateHints();            
        TioInputManager.Instance.SetReticleVisible(false);     
        
        // The list is rebuilt on every enable, so history added while the screen was hidden shows
        // up the next time it opens.
        BuildLists();
    }

    private void DestroyLists()
    {
        // Unity defers Destroy to the end of the frame, so removing children while iterating over
        // content does not disturb the loop.
        foreach (Transform child in AchievementsScrollRect.content)
        {
            Destroy(child.gameObject);
        }
    }

    public void ItemSelected(Item item, bool equipItem){}
    
    private void BuildLists()
    {
        DestroyLists();

        NumInList = 0;
        // Entries are listed newest first by Date.
        foreach (var history in GuildManager.Instance.History.OrderByDescending(d=>d.Date))
        {
            var rowObj = Instantiate(ListItemPrefab, AchievementsScrollRect.content);
            GuildHistoryListItem achievement = rowObj.GetComponent<GuildHistoryListItem>();

            achievement.SetDetails(history);
            
            NumInList++;
            // A divider follows every row except the last. With 3 entries, NumInList becomes 1 and
            // 2 (both less than 3), so dividers are added after rows one and two, but not after
            // row three.
            if (NumInList < GuildManager.Instance.History.Count)
            {
                // add in the line seperator
                GameObject div = Instantiate(DivPrefab, AchievementsScrollRect.content);
                RectTransform divRect = div.GetComponent<RectTransform>();
                divRect.anchoredPosition = new Vector2(10f, 0f);
                divRect.sizeDelta = new Vector2(362, 6);
            }
        }
    }
    
    protected override void OnDisable()
    {
        DestroyLists();
        base.OnDisable();
    }
    
    /// <summary>
    /// Returns true only for a "Move Camera" input with a nonzero vertical value. Tab inputs act on
    /// the press, but they report false.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        bool handled = false;
        switch (action)
        {
            case "Move Camera":
                if (inputValue.AsVector2.y != 0)
                {
                    
                    // The stick value is clamped to [-1, 1] and divided by the row count, so
                    // longer lists scroll fewer scrollbar units per event. For example, y = 1 with
                    // 10 rows gives 1 / 10 × 0.05 = 0.005.
                    float speed = Mathf.Max(-1, Mathf.Min(1, inputValue.AsVector2.y)) / NumInList * 0.05f;
                    AchievementsScrollRect.verticalScrollbar.value += speed;
                    handled = true;
                }
                break;
            case "NextTab":
                if (inputValue.AsBool)
                {
                    OnRosterHistory();
                }
                break;
            case "PrevTab":
                if (inputValue.AsBool)
                {
                }
                break;
            default:
                break;
        }
        
        return handled;
    }
}
