/*
 * Runs the guild perk upgrade screen. It lays out the perks of the selected category in a
 * three-column grid by tier, shows the tier details of a hovered perk, and lets the player spend
 * perk points with an undo step. AttemptPurchaseUpgrade spends points at once and records the perk
 * in JustUpgraded, and BuildLists then redraws the grid. JustUpgraded is the shared pending state:
 * while it is non-empty the screen refuses screen changes, shows the Apply and Undo buttons and an
 * undo hint, and asks for confirmation before a tab switch or close. Undo rolls back a tier of
 * each recorded perk, while Apply or a confirmed tab change only clears the record and keeps the
 * spent points.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using I2.Loc;


public class GuildPerkUpgradeScreen : BaseGuildManagementScreen
{
    [SerializeField]
    private GameObject TierInfoPrefab;
    [SerializeField]
    private GameObject PerkPrefab;
    [SerializeField]
    private GameObject BlankPerkPrefab;
    [SerializeField]
    private GameObject DividerPrefab;
    [SerializeField]
    private GameObject ApplyButton;
    [SerializeField]
    private GameObject UndoButton;
    [SerializeField]
    private TioScrollRect PerkScrollList;
    [SerializeField]
    private TioScrollRect TierScrollList;
    [SerializeField]
    private TextMeshProUGUI Header;
    [SerializeField]
    private TextMeshProUGUI NumperksAvailableText;
    [SerializeField]
    private TextMeshProUGUI RenownLevelText;
    [SerializeField]
    private TextMeshProUGUI TierHeaderText;

    /// <summary>
    /// Category whose perks are listed; it holds the enum's default value until a tab is chosen.
    /// </summary>
    private PerkCategory Filter;

    /// <summary>
    /// Perks bought since the last apply, undo or tab change, in purchase order; undo walks this
    /// list to roll back their tiers.
    /// </summary>
    private List<GuildPerkData> JustUpgraded = new List<GuildPerkData>();

    /// <summary>
    /// Input mode seen on the previous frame, which Update uses to detect a switch between
    /// controller and mouse.
    /// </summary>
    private bool usingController = false;

    /// <summary>
    /// Sets the static texts once and wires the perk list's focus callbacks; both buttons start
    /// hidden because nothing is pending. The renown level shown is the value read at this point.
    /// </summary>
    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_PerkUpgradesHeader);
        RenownLevelText.SetText(Utility.RenownIcon+LocalizationManager.GetTranslation("tio_RenownLevel_X", GuildManager.Instance.Upgrades.RenownLevel.ToString(), true));
        TierHeaderText.SetText("");
        DoHints();
        usingController = TioInputManager.UsingController;

        PerkScrollList.OnFocusOffListLeft = new TioScrollRect.OnFocusOffList(this.OnFocusOffListLeft);
        PerkScrollList.OnFocusList = new TioScrollRect.OnFocusOffList(this.OnFocusList);

        ApplyButton.SetActive(false);
        UndoButton.SetActive(false);
    }

    /// <summary>
    /// Blocks leaving this screen while JustUpgraded holds purchases that have not been applied or
    /// undone.
    /// </summary>
    public override bool CanWeChangeScreens()
    {
        return this.JustUpgraded.Count == 0;
    }

    /// <summary>
    /// Rebuilds the hint bar from scratch; the undo hint appears only while purchases are pending,
    /// so this runs after every change to JustUpgraded.
    /// </summary>
    private void DoHints()
    {
        Hints = new List<HintObject>();
        this.Hints.Add(new HintObject("Move", "Navigate"));
        this.Hints.Add(new HintObject("Confirm", "Purchase Upgrade"));
        if(JustUpgraded.Count > 0)
        {
            this.Hints.Add(new HintObject("Confirm Action", "Undo Upgrades"));
        }
        this.Hints.Add(new HintObject("Cancel", "Close"));
        UpdateHints();
    }

    /// <summary>
    /// Moving left off the perk list hands focus to the tab bar and clears the highlight so no perk
    /// looks selected.
    /// </summary>
    private void OnFocusOffListLeft()
    {
        GuildManagementUiScreen.FocusOnTabs();
        PerkScrollList.SetCurHighlight(null);
    }

    private void OnFocusList()
    {
        GuildManagementUiScreen.AreTabsInFocus = false;
    }

	protected override void FocusOnScreenContent()
	{
		base.FocusOnScreenContent();
        this.PerkScrollList.FocusBasedOnPosition(Vector2.zero);
	}

    /// <summary>
    /// Compares the current input mode with last frame's: a switch to a controller focuses position
    /// zero of the perk list, and a switch away clears the highlight.
    /// </summary>
    public void Update()
    {
        if (TioInputManager.UsingController && !usingController)
        {
            this.PerkScrollList.FocusOnPosition(Vector2.zero);
        }
        else if (!TioInputManager.UsingController && usingController)
        {
            this.PerkScrollList.SetCurHighlight(null);
        }
        usingController = TioInputManager.UsingController;

    }

    /// <summary>
    /// The lists are rebuilt on every enable because OnDisable destroys them.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", this.HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", this.HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", this.HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", this.HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm Action", this.HandleInput, this));

        this.HasSoloFocus = true;
        UpdateHints();
        TioInputManager.Instance.SetReticleVisible(false);


        this.BuildLists();
    }

    /// <summary>
    /// Destroys every child of both scroll contents; Unity's Destroy takes effect at the end of the
    /// frame, so the old children still exist until then.
    /// </summary>
    private void DestroyLists()
    {
        // destroy the perk list
        foreach (Transform child in this.PerkScrollList.content)
        {
            Destroy(child.gameObject);
        }
        // destroy the tier list
        foreach (Transform child in this.TierScrollList.content)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Clears both lists, then refills the perk grid from the current Filter and refreshes the perk
    /// point count.
    /// </summary>
    private void BuildLists()
    {
        DestroyLists();

        if(TioInputManager.UsingController)
        {
            this.PerkScrollList.SetCurSelection();
        }

        this.NumperksAvailableText.SetText(Utility.CompanyPerksIcon + LocalizationManager.GetTranslation("tio_PerkPointsAvailable_X", GuildManager.Instance.Upgrades.PerkPoints.ToString(), true));


        // Only perks whose first upgrade is active are placed; they are split by that upgrade's
        // tier, and any tier other than 0 or 1 goes to the third column.
        List<GuildPerkData> zeroList = new List<GuildPerkData>();
        List<GuildPerkData> oneList = new List<GuildPerkData>();
        List<GuildPerkData> twoList = new List<GuildPerkData>();

        foreach (GuildPerkData perk in GuildManager.Instance.Upgrades.PerksByCategory[this.Filter])
        {
            if (perk.Upgrades[0].Active)
            {

                if (perk.Upgrades[0].Tier == 0)
                {
                    zeroList.Add(perk);
                }
                else if (perk.Upgrades[0].Tier == 1)
                {
                    oneList.Add(perk);
                }
                else
                {
                    twoList.Add(perk);
                }
            }
        }

        // count is the column being filled and cycles 0, 1, 2; each slot takes the next perk of
        // that column's tier or a blank filler, so tiers line up in columns. Example: two tier-0
        // perks and one tier-1 perk give row one as tier0, tier1, blank and row two as tier0,
        // blank, blank, and the loop then ends because all three lists are empty.
        int count = 0;

        while (zeroList.Count > 0 || oneList.Count > 0 || twoList.Count > 0)
        {
            GuildPerkData curPerk = null;
            if (count == 0 && zeroList.Count > 0)
            {
                curPerk = zeroList[0];
                zeroList.RemoveAt(0);
            }
            else if (count == 1 && oneList.Count > 0)
            {
                curPerk = oneList[0];
                oneList.RemoveAt(0);
            }
            else if (count == 2 && twoList.Count > 0)
            {
                curPerk = twoList[0];
                twoList.RemoveAt(0);
            }

            if (curPerk == null)
            {
                GameObject newObj = GameObject.Instantiate(BlankPerkPrefab, this.PerkScrollList.content);
                newObj.SetActive(true);
            }
            else
            {
                GameObject newObj = GameObject.Instantiate(PerkPrefab, this.PerkScrollList.content);
                PerkScreenItem screenItem = newObj.GetComponent<PerkScreenItem>();
                screenItem.Screen = this;
                screenItem.SetPerk(curPerk);
            }

            count++;
            if (count >= 3)
            {
                count = 0;
            }

        }

        // Forcing the canvas update gives the new grid items their layout in this same frame.
        WorldInfo.Instance.RefreshUiInfo();
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// SpendPerkPoints both checks and applies the purchase; only when it succeeds is the perk
    /// recorded for undo and the grid redrawn in its new state.
    /// </summary>
    public void AttemptPurchaseUpgrade(GuildPerkData perk)
    {
        if (GuildManager.Instance.Upgrades.SpendPerkPoints(perk))
        {
            this.JustUpgraded.Add(perk);
            DoHints();
            this.BuildLists();
            this.ApplyButton.SetActive(true);
            this.UndoButton.SetActive(true);
        }
    }

	/// <summary>
	/// Calls RemoveCurrentTier once per recorded entry, then clears the record and redraws; a perk
	/// bought twice appears twice in JustUpgraded and so loses two tiers.
	/// </summary>
	private void _UndoUpgrades()
	{
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        foreach (GuildPerkData perk in JustUpgraded)
        {
            perk.RemoveCurrentTier();
        }

        JustUpgraded = new List<GuildPerkData>();
        DoHints();
        this.BuildLists();

        this.ApplyButton.SetActive(false);
        this.UndoButton.SetActive(false);
    }

    /// <summary>
    /// Choosing the current tab does nothing. With pending purchases a popup asks first: its Apply
    /// button switches tabs, which clears the pending record, and Cancel leaves both the tab and
    /// the purchases as they are.
    /// </summary>
    private void _ChangeTab(PerkCategory cat)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        if (cat != Filter)
        {
            if (JustUpgraded.Count > 0)
            {
                GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop("Confirm Upgrades", "Are you sure you want to apply your upgrades?", true);
                genPop.AddButton("Apply Upgrades", delegate ()
                {
                    _DoTabChange(cat);
                    genPop.Shutdown();
                });
                genPop.AddCancelButton(delegate ()
                {
                    genPop.Shutdown();
                });
                genPop.Show();
            }
            else
            {
                _DoTabChange(cat);
            }
        }

    }

    /// <summary>
    /// Points were already spent at purchase time, so applying only forgets the undo record and
    /// hides the buttons.
    /// </summary>
    public void ApplyUpgrades()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        this.JustUpgraded = new List<GuildPerkData>();
        this.ApplyButton.SetActive(false);
        this.UndoButton.SetActive(false);
    }

    public void UndoUpgrades()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        this._UndoUpgrades();
    }

	/// <summary>
	/// Clearing JustUpgraded before rebuilding keeps the purchases but drops the ability to undo
	/// them.
	/// </summary>
	private void _DoTabChange(PerkCategory cat)
	{
        JustUpgraded = new List<GuildPerkData>();
        this.Filter = cat;
        DoHints();
        this.BuildLists();
    }

    public void OnGeneralTab()
    {
        _ChangeTab(PerkCategory.General);        
    }


    public void OnExpeditionsTab()
    {
        _ChangeTab(PerkCategory.Expeditions);
    }

    /// <summary>
    /// Does not change tabs; it only shows an alert popup.
    /// </summary>
    public void OnCouncilTab()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop("Alert", "Only the general tab is available in this build", true);
        genPop.AddCloseButton();
        genPop.Show();
    }

    public void OnAlchemyTab()
    {
        _ChangeTab(PerkCategory.Alchemy);
    }


    /// <summary>
    /// Rebuilds the tier panel for the hovered perk, with one entry per active upgrade, numbered in
    /// roman style by counting only the active upgrades.
    /// </summary>
    public void OnHoverPerk(GuildPerkData perk)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.MouseOver);
        // destroy the tier list
        foreach (Transform child in this.TierScrollList.content)
        {
            Destroy(child.gameObject);
        }


        this.TierHeaderText.SetText(perk.CurUpgradeMin0.Label);

        int playerRenown = GuildManager.Instance.Upgrades.RenownLevel;

        int roman = 1;
        foreach (GuildPerkUpgrade upgrade in perk.Upgrades)
        {
            if (upgrade.Active)
            {
                // A divider goes before every entry except the first.
                if (roman > 1 && roman <= perk.Upgrades.Count)
                {
                    // insert a divider
                    GameObject divider = GameObject.Instantiate(DividerPrefab, TierScrollList.content.transform);
                    divider.GetComponent<RectTransform>().sizeDelta = new Vector2(385, 6);
                }

                // The numeral is built from repeated I's, so the third active tier gives "(III) ".
                string tierText = "(";
                for (int i = 0; i < roman; i++)
                {
                    tierText += ("I");
                }
                tierText += ") ";

                // do the text
                if (upgrade.RequiredRenownLevel > playerRenown)
                {
                    tierText = "<color=red>" + tierText+" Requires Renown Level "+ upgrade.RequiredRenownLevel + " (Cost : " + upgrade.Cost + ")" + "</color>";
                }
                else if (!GuildManager.Instance.Upgrades.HasPerkById(upgrade.PrerequisiteId))
                {
                    tierText = "<color=red>" + tierText + " Requires " + GuildManager.Instance.Upgrades.PerksById[upgrade.PrerequisiteId].Label + " (Cost : " + upgrade.Cost + ")" + "</color>";
                }
                else if(!upgrade.IsUnlocked)
                {
                    tierText += "Available (Cost: " + upgrade.Cost + ")";
                }
                else
                {
                    tierText += "Complete";
                }

                // The prefab must have the status text as child 0 and the description as child 1.
                GameObject newObj = GameObject.Instantiate(TierInfoPrefab, TierScrollList.content.transform);
                newObj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText(tierText);
                newObj.transform.GetChild(1).GetComponent<TextMeshProUGUI>().SetText(upgrade.Description);

                roman++;
            }
        }

        Canvas.ForceUpdateCanvases();
    }

	/// <summary>
	/// The lists are destroyed on disable and rebuilt in OnEnable.
	/// </summary>
	protected override void OnDisable()
	{
        DestroyLists();
        base.OnDisable();
    }

	/// <summary>
	/// With pending purchases, closing asks first; confirming closes with the points still spent,
	/// and cancelling keeps the screen open.
	/// </summary>
	protected override void OnCloseButton()
	{
        if (JustUpgraded.Count > 0)
        {
            GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop("Confirm Upgrades", "Are you sure you want to apply your upgrades and close the screen?", true);
            genPop.AddButton("Apply Upgrades", delegate ()
            {
                base.OnCloseButton();
                genPop.Shutdown();
            });
            genPop.AddCancelButton(delegate ()
            {
                genPop.Shutdown();
            });
            genPop.Show();
        }
        else
        {
            base.OnCloseButton();
        }
	}
    /// <summary>
    /// The perk list gets each action first, for example navigation, and only actions it leaves
    /// unhandled reach the switch. Confirm selects the highlighted perk and reports it as handled,
    /// while Confirm Action undoes pending purchases but the method still returns the list's
    /// result.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        bool handled = this.PerkScrollList.HandleInput(action, inputValue);
        if (!handled)
        {
            switch (action)
            {
                case "Confirm":
                    {
                        if (inputValue.AsBool)
                        {
                            this.PerkScrollList.SelectItem();
                            return true;
                        }
                    }
                    break;

                case "Confirm Action":
                    {
                        if (inputValue.AsBool && this.JustUpgraded.Count > 0)
                        {
                            this._UndoUpgrades();
                        }
                    }
                    break;

            }
        }


        return handled;
    }


}
