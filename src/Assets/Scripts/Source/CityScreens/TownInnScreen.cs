/*
 * Drives the inn screen, where the player can rest, buy the party a round or browse recruits. Some
 * of these open popups whose callbacks later charge gold through GuildManager. SetCity has to run
 * before the recruit list or recruit button is used, because they read CurCity. On enable the
 * screen registers its inputs, subscribes to combat start and fades in. Closing fades it out and
 * destroys it, and starting combat destroys it straight away. The recruit side panel slides in and
 * out in a coroutine, and the animatingPop flag makes each slide wait for the one before it to
 * finish. InnNamesCollection builds random inn names from adjective and noun lists.
 */
using Pathfinding.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;

public class InnNamesCollection
{
    public List<string> Adjectives = new List<string>();
    public List<string> Nouns = new List<string>();

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so the 0–99 roll gives a 75% chance of a
    /// leading "The "; an adjective "Red" and noun "Lion" yield "The Red Lion Inn" or "Red Lion
    /// Inn". Each list needs at least one entry, or indexing throws.
    /// </summary>
    public string GetRandomInnName()
    {
        string name = "";

        if (UnityEngine.Random.Range(0, 100) < 75) { name += "The "; }
        name += Adjectives[UnityEngine.Random.Range(0, Adjectives.Count)];
        name += " ";
        name += Nouns[UnityEngine.Random.Range(0, Nouns.Count)];
        name += " ";
        name += "Inn";

        return name;
    }
}

public class TownInnScreen : InputHandlerBase
{
    [SerializeField]
    private RecruitCompactListItem ListItemPrefab;
    [SerializeField]
    private TMPro.TextMeshProUGUI Header;
    [SerializeField]
    private TMPro.TextMeshProUGUI ReputationDiscount;
    [SerializeField]
    private TMPro.TextMeshProUGUI RestText;
    [SerializeField]
    private TMPro.TextMeshProUGUI BuyRoundText;
    [SerializeField]
    private TMPro.TextMeshProUGUI RecruitText;
    [SerializeField]
    private TMPro.TextMeshProUGUI DialogueText;
    [SerializeField]
    private GameObject RecruitPopup;
    [SerializeField]
    private TioScrollRect RecruitPopupList;
    [SerializeField]
    private UiHintObject RecruitPopupUiHintSort;
    [SerializeField]
    private UiHintObject RecruitPopupUiHintClose;

    [SerializeField]
    private CanvasGroup CanvasGroup;

    /// <summary>
    /// Set by SetCity; the recruit list and the recruit button both read it.
    /// </summary>
    CityDetails CurCity;
    float CityDiscount;

    [SerializeField]
    protected TioTabs Tabs;

    [SerializeField]
    private GameObject RestGlow;
    [SerializeField]
    private GameObject DrinkGlow;
    [SerializeField]
    private GameObject RecruitGlow;
    /// <summary>
    /// True while a recruit panel slide runs; later slides wait on it so two tweens never move the
    /// panel at once.
    /// </summary>
    bool animatingPop = false;

    [SerializeField]
    private GameObject RosterDetailsScreenPrefab;

    /// <summary>
    /// Sets the input hints, hides the hover glows and the recruit panel, fires the enter-inn
    /// scripted scene, and moves the world-info UI to the last sibling index so it draws over the
    /// inn.
    /// </summary>
    public void Awake()
    {
        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Move", "Navigate"));
        Hints.Add(new HintObject("Confirm", "Select"));
        Hints.Add(new HintObject("Cancel", "Close"));

        RestGlow.SetActive(false);
        DrinkGlow.SetActive(false);
        RecruitGlow.SetActive(false);

        RestText.SetText("Rest");
        BuyRoundText.SetText("Buy A Round");
        RecruitText.SetText("Recruit");
        RecruitPopup.SetActive(false);

        ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ENTER_INN);

        if (GameObject.FindGameObjectWithTag("WorldMapCanvas").TryGetComponent<WorldMapCanvasUi>(out WorldMapCanvasUi ui))
        {
            ui.ForceWorldInfoUiToLastSiblingIndex();
        }
    }

    private void SetDialogue(string text)
    {
        StartCoroutine(_setDialogue(text));
    }

    /// <summary>
    /// Hides the speech bubble straight away; a non-empty line appears after 2 seconds, stays 8
    /// seconds, then hides again. An empty string just leaves the bubble hidden.
    /// </summary>
    private IEnumerator _setDialogue(string text)
    {
        DialogueText.transform.parent.gameObject.SetActive(false);

        if (text != "")
        {
            yield return new WaitForSeconds(2);
            DialogueText.transform.parent.gameObject.SetActive(true);
            DialogueText.SetText(text);
            // Forces a layout pass so the bubble sizes to the new text in the same frame it is
            // shown.
            Canvas.ForceUpdateCanvases();
            yield return new WaitForSeconds(8f);
            DialogueText.transform.parent.gameObject.SetActive(false);
        }
    }

    public void OnRest()
    {
        SpawnRestingPopup();
    }

    public void OnRestButtonHighlight()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.UiHover);
        RestGlow.SetActive(true);
    }

    public void OnRestButtonOff()
    {
        RestGlow.SetActive(false);
    }

    public void OnDrinkButtonHighlight()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.UiHover);
        DrinkGlow.SetActive(true);
    }

    public void OnDrinkButtonOff()
    {
        DrinkGlow.SetActive(false);
    }

    public void OnRecruitButtonHighlight()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.UiHover);
        RecruitGlow.SetActive(true);
    }

    public void OnRecruitButtonOff()
    {
        RecruitGlow.SetActive(false);
    }

    /// <summary>
    /// Closes the recruit panel, then opens a resting popup seeded with a base cost of 6 scaled by
    /// any regional inn-rest modifier, e.g. 6 × 1.5 = 9 after rounding. The confirm callback reads
    /// the final cost and day count back from the popup.
    /// </summary>
    private void SpawnRestingPopup()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        OnClosePopup();
        int baseFatigueCost = 6;

        int costTotal = Utility.RoundToInt(baseFatigueCost * GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum.InnRestCostChange));
        GuildManager.Instance.Upgrades.GetInnRestFatigueReuductionAmount();

        //Spawn RestingPopup
        GameObject tmpGo = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Popup/RestingPopup.prefab"), new Vector2(0, 0), Quaternion.identity);
        RestingPopup popup = tmpGo.GetComponent<RestingPopup>();
        popup.SetText(false, () =>
        {
            int finalCost = popup.GetFinalCost();
            // Gold is checked against the cost chosen in the popup at confirm time, not the seed
            // cost.
            if (GuildManager.Instance.Gold >= finalCost)
            {
                GameObject tmpAnim = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/DaysPassAnim/DaysPassAnim.prefab", BundleEnum.Prefabs), Vector3.zero, Quaternion.identity);
                tmpAnim.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
                tmpAnim.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                // The days-pass animation advances the simulation by the chosen number of days;
                // gold is only taken when at least one day is rested.
                tmpAnim.GetComponent<DaysPassAnim>().ShowAnimAndSimDays(popup.GetDaysToRest());
                if (popup.GetDaysToRest() > 0)
                {
                    GuildManager.Instance.ModifyGold(-finalCost, GuildManager.GoldOriginType.MiscExpenses);
                }
                popup.Shutdown();
                GuildManager.Instance.LastRestAtInn = WorldInfo.Instance.CurrentDaySinceStartOfTime;

                foreach (BaseClass bc in GuildManager.Instance.GetRoster())
                {
                    // Each roster member receives the popup's fatigue amount minus the rested
                    // days.
                    bc.OnRestAtInn(popup.GetFatigueToRest() - popup.GetDaysToRest());
                }
            }
            else
            {
                GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Insufficient Funds", "You lack the required coin to set up a camp.");
                pop.AddOkButton();
                pop.Show();
            }
        }, costTotal);
        tmpGo.transform.SetParent(GameObject.Find("Canvas").transform, false);
        popup.Show();
    }

    /// <summary>
    /// Refuses a second round on the day of the last purchase, since the date difference is then 0.
    /// Otherwise it quotes 10 per roster member times the regional drink modifier, so 4 members at
    /// 1.5 cost 60.
    /// </summary>
    public void OnBuyRound()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        OnClosePopup();
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime - GuildManager.Instance.LastBoozePurchaseDate == 0)
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Come Back Later", "Maybe everyone has had enough for now. Come back another day to celebrate.");
            pop.AddOkButton();
            pop.Show();
            return;
        }

        //Buys drinks, giving +2 loyalty to every character in the roster
        IList<BaseClass> roster = GuildManager.Instance.GetRoster();
        int costOfRound = Utility.RoundToInt(10 * roster.Count * GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum.InnDrinkCostChange));
        GenPop popup = PopupManager.Instance.SpawnSimpleGenPop("Buy A Round", "Buy a round of our best brew for your company for " + costOfRound + Utility.CoinAbbrev + "? This will give a small boost to guild loyalty.");
        popup.AddButton("Drink up!", () =>
        {
            popup.Shutdown();
            // Gold is checked only after the player confirms, because it may have changed while
            // the quote was open; costOfRound stays as quoted.
            if (GuildManager.Instance.Gold < costOfRound)
            {
                GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Insufficient Funds", "You lack the required coin to buy a round.");
                pop.AddOkButton();
                pop.Show();
                return;
            }
            FModSounds.Instance.PlayOneShot(FModEvents.DrinkCelebration);

            string result = "Your troops appreciate your kindness.\n\n";

            // Gives every member +2 loyalty and adds one line per member to the summary, with no
            // newline after the last line.
            for (int i = 0; i < roster.Count; i++)
            {
                BaseClass person = roster[i];
                person.AdjustLoyalty(LoyaltyEvents.BuyRoundAtInn, 2);
                result += person.CharacterInfo.FirstLastName + " gained " + 2 + " " + Utility.LoyaltyIcon;
                if (i + 1 < roster.Count)
                {
                    result += "\n";
                }
            }

            GenPop resultPopup = PopupManager.Instance.SpawnSimpleGenPop("Buy A Round", result);
            resultPopup.AddOkButton();
            resultPopup.Show();

            // The gold is deducted after the loyalty changes and the summary popup.
            GuildManager.Instance.ModifyGold(-costOfRound, GuildManager.GoldOriginType.BuyBooze);
        });
        popup.AddCancelButton();
        popup.Show();
    }

    /// <summary>
    /// Shows the "no recruits" popup if a regional effect blocks recruiting or the city has none.
    /// Otherwise it opens and slides in the panel only if it is not already open, so repeated
    /// presses do nothing.
    /// </summary>
    public void OnRecruitNewMember()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        if (GuildManager.Instance.GetHasEventEffect(WorldEventEffectsEnum.NoRecruitsAvailable))
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Recruits", "There are currently no available recruits.");
            pop.AddOkButton();
            pop.Show();
            return;
        }

        if (CurCity.PotentialRecruits.Count == 0)
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Recruits", "There are currently no available recruits.");
            pop.AddOkButton();
            pop.Show();
            return;
        }

        if (!RecruitPopup.activeInHierarchy)
        {
            RecruitPopup.SetActive(true);
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.INN_RECRUITS_LIST, GuildManager.Instance.GetRandomPerson());
            DynamicDialogueManager.Instance.PlayDialogue();
            StartCoroutine(_showRecruitPop(true));
        }
    }

    /// <summary>
    /// Showing slides the panel's x from 1000 to 0 with an ease-out over 0.5 s. Hiding slides from
    /// the current x to 1000 with an ease-in, then deactivates it.
    /// </summary>
    private IEnumerator _showRecruitPop(bool show)
    {
        while (animatingPop)
        {
            yield return null;
        }
        animatingPop = true;
        if (!show)
        {
            // Keeps the panel active for the slide-out even if something hid it while this
            // coroutine waited its turn.
            RecruitPopup.SetActive(true);
        }

        RectTransform rt = RecruitPopup.GetComponent<RectTransform>();

        FloatTween t = new FloatTween();
        if (show)
        {
            t.Start(1000, 0, 0.5f, ScaleFuncs.SineEaseOut);
        }
        else
        {
            t.Start(rt.anchoredPosition.x, 1000, 0.5f, ScaleFuncs.SineEaseIn);
        }

        while (t.State == TweenState.Running)
        {
            t.Update(Time.deltaTime);
            rt.anchoredPosition = new Vector2(t.CurrentValue, rt.anchoredPosition.y);
            yield return null;
        }

        if (!show)
        {
            RecruitPopup.SetActive(false);
        }
        animatingPop = false;
    }

    public void OnClosePopup()
    {
        if (RecruitPopup.activeInHierarchy)
        {
            StartCoroutine(_showRecruitPop(false));
        }
    }

    /// <summary>
    /// Starts fully transparent because _show fades the canvas group in. Registers three inputs,
    /// takes solo input focus and hides the reticle. The combat subscription here is removed again
    /// in OnDisable.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        CanvasGroup.alpha = 0;
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        HasSoloFocus = true;
        UpdateHints();
        TioInputManager.Instance.SetReticleVisible(false);
        EventManager.Instance.OnCombatStart += Instance_OnCombatStart;

        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENTER_INN, GuildManager.Instance.GetRandomPerson());
        DynamicDialogueManager.Instance.PlayDialogue();

        StartCoroutine(_show());
    }

    /// <summary>
    /// Unless the debug UI is visible, the screen ignores parent canvas group alpha so its own fade
    /// fully controls visibility. The fade starts 0.35 s after the city animator's "Extra" trigger.
    /// </summary>
    private IEnumerator _show()
    {
        if (!ConsoleInitializer.IS_DEBUG_UI_VISIBLE)
        {
            CanvasGroup.ignoreParentGroups = true;
        }
        CityViewerController.Instance.InsideTownHubScreen.CityAnimator.SetTrigger("Extra");
        FModSounds.Instance.PlayOneShot(FModEvents.EnterInn);
        yield return new WaitForSeconds(0.35f);
        FloatTween t = new FloatTween();
        t.Start(0f, 1f, 0.35f, ScaleFuncs.Linear);

        while (t.State == TweenState.Running)
        {
            t.Update(Time.deltaTime);
            CanvasGroup.alpha = t.CurrentValue;
            yield return null;
        }

        // Snaps to the exact end value, since the last tween step can stop short of 1.
        CanvasGroup.alpha = t.EndValue;
    }

    /// <summary>
    /// Plays the exit trigger and sound, fades out over 0.3 s, then destroys the screen.
    /// </summary>
    private IEnumerator _hide()
    {
        CityViewerController.Instance.InsideTownHubScreen.CityAnimator.SetTrigger("Extra2");
        FModSounds.Instance.PlayOneShot(FModEvents.ExitInn);
        FloatTween t = new FloatTween();
        t.Start(1f, 0f, 0.3f, ScaleFuncs.Linear);

        while (t.State == TweenState.Running)
        {
            t.Update(Time.deltaTime);
            CanvasGroup.alpha = t.CurrentValue;
            yield return null;
        }

        CanvasGroup.alpha = t.EndValue;
        Destroy(gameObject);
    }

    protected override void OnDisable()
    {
        EventManager.Instance.OnCombatStart -= Instance_OnCombatStart;
        base.OnDisable();
    }

    private void Instance_OnCombatStart()
    {
        // Remove self if we enter combat.
        Destroy(gameObject);
    }

    /// <summary>
    /// Stores the city, shows the inn name and a greeting, and formats the discount as a percentage
    /// (0.15 shows as "15%"), then builds the recruit list.
    /// </summary>
    public void SetCity(CityDetails city)
    {
        CurCity = city;
        Header.SetText(CurCity.GetNameOfInn());
        SetDialogue("Welcome to " + CurCity.GetNameOfInn() + ". What'll it be then?");
        CityDiscount = city.GetReputationDiscount();
        ReputationDiscount.SetText(Utility.ReputationIcon + "Reputation Discount: " + CityDiscount * 100f + "%");

        BuildLists();
    }

    /// <summary>
    /// Destroys every child of the scroll content so a rebuild starts empty.
    /// </summary>
    private void DestroyLists()
    {
        foreach (Transform item in RecruitPopupList.content)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the recruit list from CurCity.PotentialRecruits, refreshes the hint labels with the
    /// recruit count, and recomputes the displayed reputation discount.
    /// </summary>
    public void BuildLists()
    {
        DestroyLists();
        RecruitPopupUiHintSort.SetHint("Sort", "Sort: Level " + Utility.RosterIcon + CurCity.PotentialRecruits.Count, TextAlignment.Right);
        RecruitPopupUiHintClose.SetHint("Cancel", I2.Loc.ScriptLocalization.tio_Close, TextAlignment.Right);

        CityDiscount = CurCity.GetReputationDiscount();
        ReputationDiscount.SetText(Utility.ReputationIcon + "Reputation Discount: " + CityDiscount * 100f + "%");

        //Spawn current recruits
        foreach (BaseClass b in CurCity.PotentialRecruits)
        {
            RecruitCompactListItem li = Instantiate(ListItemPrefab, RecruitPopupList.content);
            li.SetCharacter(b, this);
        }
    }

    /// <summary>
    /// Casts the chosen item to a recruit row and its character to PlayerBaseClass, opens recruit
    /// negotiations, then rebuilds the list so it matches PotentialRecruits after the call.
    /// </summary>
    public override void SelectItem(GridListItem item)
    {
        base.SelectItem(item);
        PlayerBaseClass pbc = (item as RecruitCompactListItem).Character as PlayerBaseClass;

        GuildManager.Instance.ShowNewRecruitNegotiationsScreen(pbc);
        BuildLists();
    }

    /// <summary>
    /// Opens a roster details screen in restrictive mode for the chosen recruit, passing the guild
    /// roster from GetRoster(false) alongside it.
    /// </summary>
    public override void SelectItem(GridListItem item, GameObject go)
    {
        base.SelectItem(item);
        BaseClass pbc = (item as RecruitCompactListItem).Character;

        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        GuildManagementRosterDetails gmrd = Instantiate(RosterDetailsScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform).GetComponent<GuildManagementRosterDetails>();
        gmrd.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        gmrd.SetRestrictiveMode(true);
        gmrd.SetCharacter(GuildManager.Instance.GetRoster(false), pbc);
    }

    public void OnClose()
    {
        StartCoroutine(_hide());
    }

    /// <summary>
    /// Returns true only for a pressed Confirm or Cancel; a pressed Cancel also starts the
    /// fade-out. Releases and MoveAlt return false.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        bool rValue = false;
        switch (action)
        {
            case "Confirm":
                if (!inputValue.AsBool)
                {
                    break;
                }
                rValue = true;
                break;
            case "Cancel":
                if (inputValue.AsBool)
                {
                    OnClose();
                    rValue = true;
                }
                break;
        }

        return rValue;
    }
}
