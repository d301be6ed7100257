/*
 * Drives the world-map HUD. It shows company coin, renown, perk points, roster size, location,
 * date, regional event icons and warning badges, and passes travel-control button presses on to
 * the world and guild singletons. Awake hides the badges and sets the button tooltips, then a
 * coroutine waits for quests, the world map and the realm sim to finish loading before the first
 * UpdateUiInfo. UpdateUiInfo rewrites every text, rebuilds the event icons, and runs
 * UpdateWarningIcons (one frame later) and UpdateTooltips. It then widens the text panels and
 * forces a layout rebuild. Every value is read fresh from GuildManager.Instance and
 * WorldInfo.Instance on each refresh; the component itself holds only serialized references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TIO.Quests;
using UnityEngine;
using UnityEngine.UI;

public class WorldInfoUi : MonoBehaviour
{
    /// <summary>
    /// Hides all seven warning badges, so none shows until _UpdateWarningIcons has checked it.
    /// </summary>
    public void Awake()
    {
        Overencumbered.gameObject.SetActive(false);
        LatePayment.gameObject.SetActive(false);
        LowFunds.gameObject.SetActive(false);
        LowLoyalty.gameObject.SetActive(false);
        LowRosterCount.gameObject.SetActive(false);
        MissionsExpiring.gameObject.SetActive(false);
        CriticalInjuries.gameObject.SetActive(false);

        CampButtonTooltip.SetTooltip("Make camp");
        StopButtonTooltip.SetTooltip("Stop moving if you are currently traveling");
        SpeedButtonTooltip.SetTooltip("Travel speed");
        RegionButtonTooltip.SetTooltip("Toggle the borders of regions");
        KingdomButtonTooltip.SetTooltip("View who controls the various regions");

        // The first refresh is deferred because UpdateUiInfo reads guild, world and quest data
        // that may not be loaded yet during Awake.
        StartCoroutine(PostInit());
    }

    private IEnumerator PostInit()
    {
        // Polls once per frame until all three load flags are true; until then UpdateUiInfo is
        // never called from here.
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED || !WorldInfo.Instance.WorldMap.IsLoaded || !RealmSimManager.Instance.WorldFinishedLoading)
        {
            yield return null;
        }

        // Waits until the end of the frame in which loading finished, so the first refresh runs
        // after that frame's updates and rendering.
        yield return new WaitForEndOfFrame();

        UpdateUiInfo();
    }

    /// <summary>
    /// Each call starts its own coroutine on the same WheelIcon.
    /// </summary>
    public void SpinWheelAnim()
    {
        StartCoroutine(_spinWheel());
    }

    private IEnumerator _spinWheel()
    {
        // The sim flag is checked only between full turns, so after the sim stops the wheel
        // finishes its current turn and then stays at zero.
        while (WorldInfo.Instance.IsSimRunning)
        {
            float totalRotation = 360f;
            float start = WheelIcon.eulerAngles.z;
            TinyTween.FloatTween tween = new TinyTween.FloatTween();
            // Example: from z = 0 the angle goes from 0 to -360 over 1.5 seconds, a clockwise turn
            // at 240 degrees per second.
            tween.Start(start, start - totalRotation, 1.5f, TinyTween.ScaleFuncs.Linear);
            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                WheelIcon.rotation = Quaternion.Euler(0f, 0f, tween.CurrentValue);
                yield return null;
            }
            // Snaps to exactly 0 after each turn, so frame-step differences in the tween do not
            // carry over into the next turn's start angle.
            WheelIcon.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        yield break;
    }

    public void UpdateWarningIcons()
    {
        StartCoroutine(_UpdateWarningIcons());
    }

    /// <summary>
    /// Waits one frame before reading any state. Each badge is then shown or hidden on its own
    /// test, and a badge's tooltip is set only when it is shown.
    /// </summary>
    private IEnumerator _UpdateWarningIcons()
    {
        yield return null;

        int totalSalary = 0;
        List<BaseClass> lowLoyaltyPeople = new List<BaseClass>();
        List<BaseClass> injuries = new List<BaseClass>();

        int count = 0;
        // Uses the roster returned for false, whose count UpdateUiInfo shows against
        // MaxRosterSize. Anyone at loyalty 25 or below counts as unhappy.
        foreach (BaseClass person in GuildManager.Instance.GetRoster(false))
        {
            count++;
            totalSalary += person.Contract.YearlySalaryAfterPerks;
            if (person.Loyalty <= 25f)
            {
                lowLoyaltyPeople.Add(person);
            }
        }

        // Only the roster returned for true is checked, and only members located with the party
        // whose injury needs treatment.
        foreach (BaseClass person in GuildManager.Instance.GetRoster(true))
        {
            if (person.CurrentLocation == PlayerLocation.PARTY && person.HasInjuryThatRequiresTreatment())
            {
                injuries.Add(person);
            }
        }

        // Example: salaries of 1000 show the badge while gold is below 1250, yet the tooltip
        // quotes 1000, the total without the 25% margin.
        if (GuildManager.Instance.Gold < totalSalary * 1.25f)
        {
            LowFunds.gameObject.SetActive(true);
            LowFunds.SetTooltip("Your funds are running low. You need at least " + totalSalary + Utility.CoinAbbrev + " to cover the costs of paying your company contracts at the end of the year.");
        }
        else
        {
            LowFunds.gameObject.SetActive(false);
        }

        if (GuildManager.Instance.AreWeOverencumbered())
        {
            Overencumbered.gameObject.SetActive(true);
            Overencumbered.SetTooltip("You have too many items in storage. You will travel at 50% speed when over-encumbered.");
        }
        else
        {
            Overencumbered.gameObject.SetActive(false);
        }

        // Shown while the current day is at most 30 days after LastLatePayment. A late payment on
        // day 100 keeps the badge up through day 130.
        if ((WorldInfo.Instance.CurrentDaySinceStartOfTime - GuildManager.Instance.LastLatePayment) <= 30)
        {
            LatePayment.gameObject.SetActive(true);
            LatePayment.SetTooltip("You recently were late on payments for your company contracts. You need at least " + totalSalary + Utility.CoinAbbrev + " to cover the costs. People will abandon you quickly if you continue to miss payments.");
        }
        else
        {
            LatePayment.gameObject.SetActive(false);
        }

        if (lowLoyaltyPeople.Count > 0)
        {
            string loyaltyString = "";
            for (int i = 0; i < lowLoyaltyPeople.Count; i++)
            {
                BaseClass person = lowLoyaltyPeople[i];
                // Each line is the full name, the loyalty value in default float formatting and
                // the loyalty icon. The lines are joined by newlines with no trailing one.
                loyaltyString = loyaltyString + person.CharacterInfo.FirstLastName + " " + person.Loyalty + Utility.LoyaltyIcon;
                if (i < lowLoyaltyPeople.Count - 1)
                {
                    loyaltyString += "\n";
                }
            }

            LowLoyalty.gameObject.SetActive(true);
            LowLoyalty.SetTooltip("The following company members are unhappy and might decide to leave if things don't improve.\n\n" + loyaltyString);
        }
        else
        {
            LowLoyalty.gameObject.SetActive(false);
        }

        // count is the total of the roster returned for false, so a roster of 3 or fewer raises
        // the badge.
        if (count < 4)
        {
            LowRosterCount.gameObject.SetActive(true);
            LowRosterCount.SetTooltip("Having less than 4 people in your company is risky. You should try and have enough to fill out an entire team and, ideally, a few to keep in reserves to cover for injured or fatigued teammates.");
        }
        else
        {
            LowRosterCount.gameObject.SetActive(false);
        }

        IList<CachedQuest> quests = GuildManager.Instance.GetAllActiveQuests();
        string missionString = "";
        for (int i = 0; i < quests.Count; i++)
        {
            // A DaysUntilExpiring of -1 is skipped, and so is any count of 60 or more. Each
            // matching quest appends its parsed name followed by a translated day count.
            if (quests[i].DaysUntilExpiring != -1 && quests[i].DaysUntilExpiring < 60)
            {
                missionString += ScriptedSceneUiPanel.ParseText(quests[i].Name, quests[i]) + " " + LocalizationManager.GetTranslation("tio_DaysX", quests[i].DaysUntilExpiring.ToString());
            }
        }

        // An empty string means no quest passed the expiry test.
        if (missionString != "")
        {
            MissionsExpiring.gameObject.SetActive(true);
            MissionsExpiring.SetTooltip("The following mission contracts will be expiring soon.\n\n" + missionString);
        }
        else
        {
            MissionsExpiring.gameObject.SetActive(false);
        }

        if (injuries.Count > 0)
        {
            string injuryString = "The following people need immediate medical attention or their injuries will worsen.";
            for (int i = 0; i < injuries.Count; i++)
            {
                IList<BodyPartInjuryTier> personInjuries = injuries[i].GetInjuries();
                injuryString = injuryString + "\n\n" + injuries[i].CharacterInfo.FirstLastName;
                foreach (BodyPartInjuryTier injury in personInjuries)
                {
                    // Only injuries with a positive DaysUntilInjuryWorsens are listed. The days
                    // shown are that value minus NumDaysInjured, so 10 and 3 show 7. A person with
                    // no such injury still gets a name line.
                    if (injury.DaysUntilInjuryWorsens > 0)
                    {
                        string days = LocalizationManager.GetTranslation("tio_DaysX", (injury.DaysUntilInjuryWorsens - injury.NumDaysInjured).ToString());
                        injuryString= injuryString + "\n" + injury.InjuryLabel + " : " + days + " left";
                    }
                }
            }

            CriticalInjuries.gameObject.SetActive(true);
            CriticalInjuries.SetTooltip(injuryString);
        }
        else
        {
            CriticalInjuries.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Cycles Normal, then Fast, then Extreme, then back to Normal. Any other value is left as it
    /// is, but the buttons are still refreshed.
    /// </summary>
    public void NextTravelSpeedPressed()
    {
        switch (GuildManager.Instance.WorldTravelSpeed)
        {
            case WorldTravelSpeedAugment.Normal:
                GuildManager.Instance.WorldTravelSpeed = WorldTravelSpeedAugment.Fast;
                break;

            case WorldTravelSpeedAugment.Fast:
                GuildManager.Instance.WorldTravelSpeed = WorldTravelSpeedAugment.Extreme;
                break;

            case WorldTravelSpeedAugment.Extreme:
                GuildManager.Instance.WorldTravelSpeed = WorldTravelSpeedAugment.Normal;
                break;
        }
        UpdateTravelSpeedButton();
    }

    /// <summary>
    /// Hides all three speed buttons and then shows the one matching the current speed. A speed
    /// outside the three cases leaves all of them hidden.
    /// </summary>
    private void UpdateTravelSpeedButton()
    {
        TravelSpeedButton1.SetActive(false);
        TravelSpeedButton2.SetActive(false);
        TravelSpeedButton3.SetActive(false);
        switch (GuildManager.Instance.WorldTravelSpeed)
        {
            case WorldTravelSpeedAugment.Normal:
                TravelSpeedButton1.SetActive(true);
                break;

            case WorldTravelSpeedAugment.Fast:
                TravelSpeedButton2.SetActive(true);
                break;

            case WorldTravelSpeedAugment.Extreme:
                TravelSpeedButton3.SetActive(true);
                break;
        }
    }

    public void UpdateUiInfo()
    {
        UpdateTravelSpeedButton();

        CompanyRenownText.SetText(GuildManager.Instance.Upgrades.RenownPoints.ToString("N0"), "Total renown earned");
        CompanyPerkPointsText.SetText(GuildManager.Instance.Upgrades.PerkPoints.ToString(), "Company upgrade points");

        // Example: 8 members on the roster for false, 5 on the roster for true and a max of 10
        // show "8/10 (5✓)".
        float availableForDutyCount = GuildManager.Instance.GetRoster(true).Count;
        CompanyRosterText.SetText(GuildManager.Instance.GetRoster(false).Count + "/" + GuildManager.Instance.MaxRosterSize + " (" + availableForDutyCount + Utility.CheckMarkCircleIcon + ")", availableForDutyCount + " people available for active duty");

        CityDetails city = GuildManager.Instance.GetCurrentCity();
        string destination = WorldInfo.Instance.CurrentlyTravelingTo;
        // With no current city, location and destination are both blanked. The destination
        // object's active state is left as it is in that branch.
        if (city != null)
        {
            CompanyLocationText.SetText(Utility.LocationIcon + " " + city.CityNameDisplay + ", " + city.kingdom.Name, "");
            if (destination != null && destination != "")
            {
                CompanyDestinationText.gameObject.SetActive(true);
                CompanyDestinationText.SetText(Utility.DestinationIcon + " " + destination, "");
            }
            else
            {
                CompanyDestinationText.gameObject.SetActive(false);
            }
        }
        else
        {
            CompanyLocationText.SetText("", "");
            CompanyDestinationText.SetText("", "");
        }

        UpdateWarningIcons();

        float totalDaysPlayed = WorldInfo.Instance.TotalDaysPlayed;
        DaysText.SetText(WorldInfo.Instance.GetDateString() + ". " + LocalizationManager.GetTranslation("tio_DayX", totalDaysPlayed.ToString()), "");
        
        // Clear the event icons.
        foreach (Transform child in EventIcons.transform)
        {
            // Destroy is deferred to the end of the frame, so the old icons are still children
            // while the new ones are added after them.
            UnityEngine.Object.Destroy(child.gameObject);
        }

        // Create event icons.
        if (city != null && CityViewerController.Instance.IsInCity == false)
        {
            // Events are looked up by the city's UniqueId. Events with an empty EventIcon get no
            // icon.
            if (WorldInfo.Instance.ActiveRegionalWorldEvents.TryGetValue(city.UniqueId, out List<RegionalWorldEvent> activeEvents))
            {
                foreach (RegionalWorldEvent activeEvent in activeEvents)
                {
                    if (activeEvent.EventData.EventIcon != "")
                    {
                        GameObject eventIcon = UnityEngine.Object.Instantiate(EventIconPrefab, EventIcons);
                        // The icon is drawn as an inline sprite tag named by EventIcon, with the
                        // event description as its tooltip.
                        eventIcon.GetComponentInChildren<TextWithTooltip>().SetText("<sprite name=\"" + activeEvent.EventData.EventIcon + "\">", activeEvent.EventData.Description);
                    }
                }
            }
        }

        UpdateTooltips();

        // Forces a text update so the preferredWidth values read below match the text just set.
        CompanyCoinsText.ForceUpdate();
        CompanyRenownText.ForceUpdate();
        CompanyRosterText.ForceUpdate();
        CompanyLocationText.ForceUpdate();

        // Adjust panel widths.
        RectTransform textRect = CompanyCoinsText.transform.parent.GetComponent<RectTransform>();
        // Each panel is sized to its text's preferred width plus fixed padding (50, 40 or 20),
        // keeping its height. The two rebuilds then reposition the groups at once instead of
        // waiting for the next layout pass.
        textRect.sizeDelta = new Vector2(CompanyCoinsText.preferredWidth + 50, textRect.sizeDelta.y);

        textRect = CompanyRenownText.transform.parent.GetComponent<RectTransform>();
        textRect.sizeDelta = new Vector2(CompanyRenownText.preferredWidth + 40, textRect.sizeDelta.y);
        
        textRect = CompanyRosterText.transform.parent.GetComponent<RectTransform>();
        textRect.sizeDelta = new Vector2(CompanyRosterText.preferredWidth + 20, textRect.sizeDelta.y);
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(LeftUiGroup);
        LayoutRebuilder.ForceRebuildLayoutImmediate(RightUiGroup);
    }

    public void UpdateTooltips()
    {
        // Builds two aligned columns: yearlySalaryTooltip holds the labels and contract names, and
        // yearlySalaryTooltipTitle holds the matching values and costs line by line.
        string coinLeft = GuildManager.Instance.Gold.ToString("N0");
        int upkeepCost = GuildManager.Instance.GetDailyUpkeepCost();
        string yearlySalaryTooltip = "";
        string yearlySalaryTooltipTitle = "";
        yearlySalaryTooltip += "Current Coin:\n";
        yearlySalaryTooltip += "Daily Upkeep:\n";
        yearlySalaryTooltip += "Salary Costs:\n";
        int totalSalary = 0;
        string contractNames = "";
        string contractCosts = "";
        // 999 stays in place until a salaried contract is seen, and it is tested below to mean
        // that none was found.
        int daysUntilPayment = 999;
        int coinNeededForPayment = 0;
        // Members are sorted by days until payment, so contract lines are listed soonest first.
        foreach (BaseClass person in GuildManager.Instance.GetRoster(false).OrderBy(d => (d.Contract).RemainingDaysUntilPayment))
        {
            // Contracts with a base salary of 0 are left out. Included ones count their
            // after-perks salary.
            if (person.Contract.YearlySalaryBase > 0)
            {
                int pay = person.Contract.YearlySalaryAfterPerks;
                totalSalary += pay;
                contractNames = contractNames + person.CharacterInfo.FirstName + " (" + person.Contract.ContractMonthsRemainingDisplayShort + "):\n";
                contractCosts = contractCosts + person.Contract.RemainingDaysUntilPayment + "d " + Utility.CoinAbbrev + pay + "\n";

                // Keeps the earliest payment day and the sum owed on it. With days 5 (100), 5 (50)
                // and 12 (200) the result is 5 days and 150 coin; the reset runs only when a
                // strictly earlier day appears.
                if (person.Contract.RemainingDaysUntilPayment <= daysUntilPayment)
                {
                    if (person.Contract.RemainingDaysUntilPayment < daysUntilPayment)
                    {
                        coinNeededForPayment = 0;
                    }
                    daysUntilPayment = person.Contract.RemainingDaysUntilPayment;
                    coinNeededForPayment += pay;
                }
            }
        }

        yearlySalaryTooltipTitle = yearlySalaryTooltipTitle + Utility.CoinAbbrev + coinLeft + "\n";
        yearlySalaryTooltipTitle = yearlySalaryTooltipTitle + Utility.CoinAbbrev + upkeepCost + "\n";
        yearlySalaryTooltipTitle = yearlySalaryTooltipTitle + Utility.CoinAbbrev + totalSalary.ToString("N0") + "\n";

        yearlySalaryTooltipTitle = yearlySalaryTooltipTitle + "\n\n" + contractCosts;
        yearlySalaryTooltip = yearlySalaryTooltip + "\n\n" + contractNames;

        if (daysUntilPayment != 999)
        {
            // A 0-day value is shown as 120 days.
            if (daysUntilPayment == 0)
            {
                daysUntilPayment = 120;
            }
            if (daysUntilPayment == 1)
            {
                // The 1-day text puts CoinSmallAbbrev after the amount; the plural text puts
                // CoinAbbrev before it.
                coinLeft = coinLeft + " <sprite name=div> Salary Payment: 1 day (" + coinNeededForPayment + Utility.CoinSmallAbbrev + ")";
            }
            else
            {
                coinLeft = coinLeft + " <sprite name=div> Salary Payment: " + daysUntilPayment + " days (" + Utility.CoinAbbrev + coinNeededForPayment + ")";
            }
        }

        // The labels column goes in as the tooltip text and the values column as its title, under
        // the heading "Salaries Due".
        CompanyCoinsText.GetComponent<TextWithTooltip>().SetText(coinLeft, yearlySalaryTooltip, yearlySalaryTooltipTitle, "Salaries Due", -75);
    }

    /// <summary>
    /// These handlers only forward button presses to WorldInfo and its WorldMap; none of them
    /// refreshes this HUD.
    /// </summary>
    public void OnWait()
    {
        WorldInfo.Instance.StartCamping();
    }

    public void OnCountyBorder()
    {
        WorldInfo.Instance.WorldMap.ToggleBorderVisibility();
    }

    public void OnKingdomBorder()
    {
        WorldInfo.Instance.WorldMap.ToggleFactionRegions();
    }

    public void StopTravel()
    {
        WorldInfo.Instance.StopSim();
    }

    /// <summary>
    /// Its text comes from UpdateTooltips, and its parent panel's width is set in UpdateUiInfo.
    /// </summary>
    [SerializeField] private TextWithTooltip CompanyCoinsText;

    [SerializeField] private TextWithTooltip CompanyRenownText;

    [SerializeField] private TextWithTooltip CompanyPerkPointsText;

    [SerializeField] private TextWithTooltip CompanyRosterText;

    [SerializeField] private TextWithTooltip CompanyLocationText;

    [SerializeField] private TextWithTooltip CompanyDestinationText;

    [SerializeField] private TextWithTooltip DaysText;

    /// <summary>
    /// Parent of the per-event icons; all of its children are destroyed on each UpdateUiInfo.
    /// </summary>
    [SerializeField] private Transform EventIcons;

    [SerializeField] private RectTransform LeftUiGroup;

    [SerializeField] private RectTransform RightUiGroup;

    /// <summary>
    /// Rotated only by _spinWheel.
    /// </summary>
    [SerializeField] private RectTransform WheelIcon;

    [SerializeField] private GameObject EventIconPrefab;

    /// <summary>
    /// The warning badges, from here through CriticalInjuries, are hidden in Awake and toggled only
    /// by _UpdateWarningIcons.
    /// </summary>
    [SerializeField] private UiElementWithTooltip Overencumbered;

    [SerializeField] private UiElementWithTooltip LatePayment;

    [SerializeField] private UiElementWithTooltip LowFunds;

    [SerializeField] private UiElementWithTooltip LowLoyalty;

    [SerializeField] private UiElementWithTooltip LowRosterCount;

    [SerializeField] private UiElementWithTooltip MissionsExpiring;

    [SerializeField] private UiElementWithTooltip CriticalInjuries;

    /// <summary>
    /// Tooltip holders, from here through KingdomButtonTooltip, whose text is set once in Awake.
    /// </summary>
    [SerializeField] private UiElementWithTooltip CampButtonTooltip;

    [SerializeField] private UiElementWithTooltip StopButtonTooltip;

    [SerializeField] private UiElementWithTooltip SpeedButtonTooltip;

    [SerializeField] private UiElementWithTooltip RegionButtonTooltip;

    [SerializeField] private UiElementWithTooltip KingdomButtonTooltip;

    /// <summary>
    /// UpdateTravelSpeedButton keeps at most one of these three active, matching Normal, Fast and
    /// Extreme in that order.
    /// </summary>
    [SerializeField] private GameObject TravelSpeedButton1;

    [SerializeField] private GameObject TravelSpeedButton2;

    [SerializeField] private GameObject TravelSpeedButton3;
}
