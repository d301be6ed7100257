/*
 * Shows a detail screen for one guild member: their attributes, traits, ailments, service record
 * and backstory, plus popups for contract terms, bonuses, dismissal, mentorship and affinity.
 * SetCharacter is the entry point; it picks whether dismissal is allowed, calls BuildLists to
 * refill the generated list items, and resets the hints. Controller input goes first to whichever
 * list has focus and falls through to the screen's own switch only when that list does not consume
 * it. Switching tabs or characters either recalls SetCharacter with the same roster or asks
 * GuildManager to build a sibling screen under the same parent and then destroys this one.
 * Dismissal and bonus choices change gold and loyalty through GuildManager and the character, then
 * close the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using TMPro;
using I2.Loc;
using TIO.Quests;

/// <summary>
/// Focus is split into a left column of three lists walked by index and a right column holding the
/// attribute list alone.
/// </summary>
public class GuildManagementRosterDetails : BaseGuildManagementScreen
{
	[SerializeField]
	private GameObject MentorScreenPrefab;

	[SerializeField]
	private GameObject ListItemPrefab;

	[SerializeField]
	private TioScrollRect ButtonsScrollRect;
	[SerializeField]
	private TioScrollRect TraitsScrollRect;
	[SerializeField]
	private TioScrollRect AilmentsScrollRect;
    [SerializeField]
    private TioScrollRect AttributesScrollRect;
    /// <summary>
    /// Index into ScrollRects for the left column, kept between 0 and ScrollRects.Count - 1 by the
    /// Move handler.
    /// </summary>
    private int CurrentScrollRectFocusIndex = 0;

	[SerializeField]
	private TextMeshProUGUI UpgradePoints;
	[SerializeField]
	private TextMeshProUGUI Header;
	[SerializeField]
	private TextMeshProUGUI TraitsHeader;
	[SerializeField]
	private TextMeshProUGUI AilmentsHeader;
	[SerializeField]
	private TextMeshProUGUI EffectsHeader;
	[SerializeField]
	private GuildMemberRosterCard RosterCard;
	[SerializeField]
	private GameObject ContractButton;
	[SerializeField]
	private GameObject AffinityButton;

	[SerializeField]
	private GameObject BioSection;
	[SerializeField]
	private TextMeshProUGUI BioButtonText;

	[SerializeField]
	private TextMeshProUGUI DetailLabels;
	[SerializeField]
	private TextMeshProUGUI DetailValues;

	[SerializeField]
	private GameObject HistoryDetailItemPrefab;
	[SerializeField]
	private TioScrollRect HistoryRect;

	[SerializeField]
	AttributeListItem HP;
	[SerializeField]
	AttributeListItem Pwr;
	[SerializeField]
	AttributeListItem Morale;
	[SerializeField]
	AttributeListItem CritChance;
    [SerializeField]
    AttributeListItem Physique;
	[SerializeField]
	AttributeListItem CritDmg;
    [SerializeField]
    AttributeListItem Finesse;
    [SerializeField]
    AttributeListItem Acc;
    [SerializeField]
    AttributeListItem Toughness;
    [SerializeField]
    AttributeListItem Def;
    [SerializeField]
    AttributeListItem Conviction;
    [SerializeField]
    AttributeListItem Insight;
    [SerializeField]
    AttributeListItem Mind;
    [SerializeField]
    AttributeListItem Perception;
    [SerializeField]
    AttributeListItem Evasion;
    [SerializeField]
    AttributeListItem Speed;
    [SerializeField]
    AttributeListItem Move;
    [SerializeField]
    AttributeListItem Sprint;

    /// <summary>
    /// Set by SetCharacter; used to step between characters and passed on when switching to gear or
    /// ability screens.
    /// </summary>
    private IList<BaseClass> Roster = null;
	private BaseClass CurrentCharacter = null;

    /// <summary>
    /// Filled in Awake in the order buttons, traits, ailments; vertical navigation moves through
    /// this order, so reordering the Adds changes which list is above or below.
    /// </summary>
    private List<TioScrollRect> ScrollRects = new List<TioScrollRect>();

    [SerializeField]
	private GameObject ChangeCharacterContainer;

    /// <summary>
    /// True while input goes to the list at CurrentScrollRectFocusIndex, false while it goes to
    /// AttributesScrollRect.
    /// </summary>
    private bool FocusingOnLeft = true;


	/// <summary>
	/// Rebuilds the screen by closing this one and asking GuildManager for a fresh details screen
	/// with the same character, roster and mode flags.
	/// </summary>
	public override void RefreshPage()
	{
		OnCloseButton();
		GuildManager.Instance.GoToDetailsScreen(
			transform.parent,
			CurrentCharacter,
			Roster,IsRestrictiveMode,MinimalMode
		);
	}

    /// <summary>
    /// Static labels are set once here; the per-character values are written later by SetCharacter.
    /// </summary>
    public void Awake()
	{
        Header.SetText(ScriptLocalization.tio_ManageRosterHeader);
        TraitsHeader.SetText(ScriptLocalization.tio_Traits + "<sprite name=\"traits\">");
        AilmentsHeader.SetText(ScriptLocalization.tio_Ailments + "<sprite name=\"ailments\">");
        EffectsHeader.SetText(ScriptLocalization.tio_Effects + "<sprite name=\"effects\">");



        BioSection.SetActive(false);
		// The label text sets the row order that the four value lines built in SetCharacter must
		// follow.
		DetailLabels.SetText(ScriptLocalization.tio_GuildHistoryDetailsLabel);


        // The attributes list is kept out of this list on purpose; it is reached by horizontal
        // movement through FocusingOnLeft instead.
        ScrollRects.Add(ButtonsScrollRect);
        ScrollRects.Add(TraitsScrollRect);
        ScrollRects.Add(AilmentsScrollRect);

        Tabs.SetTabSelected(0);
    }

    /// <summary>
    /// Rebuilds the hint list from scratch on each call. Customize is offered only on the world
    /// map, and character cycling only when a roster with entries exists; minimal mode drops both.
    /// </summary>
    private void SetHints()
    {
        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Move", "Navigate"));
        Hints.Add(new HintObject("Confirm", "Select"));

        if (!MinimalMode)
        {
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
            {
                Hints.Add(new HintObject("Customize", "Customize"));
            }
            if (Roster != null && Roster.Count > 0)
            {
                Hints.Add(new HintObject("PrevCharacter", "Previous Character"));
                Hints.Add(new HintObject("NextCharacter", "Next Character"));
            }
        }        
        Hints.Add(new HintObject("Cancel", "Close"));
        UpdateHints();
    }

    /// <summary>
    /// Hides the card's edit button and clears allowDismiss; SetCharacter recomputes allowDismiss,
    /// so this cleared value only lasts until the next SetCharacter call. Minimal mode also hides
    /// the contract button.
    /// </summary>
    public override void SetRestrictiveMode(bool minimalMode)
    {
        base.SetRestrictiveMode(minimalMode);
        RosterCard.SetEditButtonVisibility(false);
        allowDismiss = false;
        if (minimalMode)
        {
            ContractButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Decides whether the contract popup offers the dismiss button; recomputed by SetCharacter and
    /// SetRestrictiveMode.
    /// </summary>
    bool allowDismiss = true;

    /// <summary>
    /// Must run before the popup handlers, since they read CurrentCharacter. Dismissal is allowed
    /// only on the world map or in a city, and only for a character with no SpecialId entry
    /// containing "mainChar"; a prologue roster of four or fewer also blocks it.
    /// </summary>
    public void SetCharacter(IList<BaseClass> roster, BaseClass character)
	{
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP || CityViewerController.Instance.IsInCity)
        {
            if (character.SpecialId.Find(d => d.Contains("mainChar")) == null)
            {
                allowDismiss = true;
            }
            else
            {
                allowDismiss = false;
            }
        }
        else
        {
            allowDismiss = false;
        }

        // Checked last so it overrides the location and main-character result above.
        if (GuildManager.Instance.AreWeInPrologue && GuildManager.Instance.GetRoster().Count <= 4)
        {
            allowDismiss = false;
        }
        RosterCard.SetCharacter(character,this);
		CurrentCharacter = character;
		Roster = roster;
		// BuildLists reads CurrentCharacter, so the field has to be assigned before this call.
		BuildLists();
		// A zero or negative point count leaves the text empty rather than showing a zero.
		if(character.AbilityUpgradePoints <= 0)
		{
			UpgradePoints.SetText("");
		}
		else
		{
			UpgradePoints.SetText(LocalizationManager.GetTranslation("tio_AbilityUpgradePoints", character.AbilityUpgradePoints.ToString()));
		}

		// Four newline-separated values, in the same row order as the labels set in Awake: time
		// since joining, missions, kills, total damage.
		string temp = "";

		temp += Utility.GetDateDifferenceString(WorldInfo.Instance.CurrentDaySinceStartOfTime, CurrentCharacter.DayJoinedGuild) + "\n";
		temp += CurrentCharacter.NumMissions + "\n";
		temp += CurrentCharacter.TotalKills + "\n";
		temp += CurrentCharacter.TotalDamageDealt;

		DetailValues.SetText(temp);

		foreach (Transform child in HistoryRect.content.transform)
		{
			Destroy(child.gameObject);
		}

		// A single history item carries the whole backstory: each element's display text is
		// appended with a trailing space, so three elements become one string with three spaces.
		GuildMemberHistoryListItem newItem = Instantiate(HistoryDetailItemPrefab, HistoryRect.content).GetComponent<GuildMemberHistoryListItem>();
		string backstory = "";
		foreach (var item in CurrentCharacter.CharacterInfo.BackstoryElements)
		{
			backstory += BackstoryForPerson.GetDisplayText(character.CharacterInfo, item.Text) + " ";
        }

		newItem.SetDetails("", backstory);
		// Hidden for a null roster or a roster of one, since there is nothing to cycle to.
		if (roster == null || roster.Count == 1)
		{
			ChangeCharacterContainer.SetActive(false);
		}

		if (MinimalMode)
		{
			AffinityButton.SetActive(false);
			ChangeCharacterContainer.SetActive(false);
		}

        SetHints();
	}

	/// <summary>
	/// Returns to the roster view when the owning management screen exists; a standalone details
	/// screen just destroys itself.
	/// </summary>
	protected override void OnCloseButton()
	{
		
		if(GuildManagementUiScreen != null)
		{
			GuildManagementUiScreen.OnRoster();
		}
		else
		{
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// Input actions are registered into the base class's Inputs collection, all routed to
    /// HandleInput; HasSoloFocus and the hidden reticle give this screen exclusive controller
    /// navigation.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveVert", HandleInput,this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Customize", HandleInput,this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevCharacter", HandleInput,this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextCharacter", HandleInput, this));

        HasSoloFocus = true;
        UpdateHints();

        TioInputManager.Instance.SetReticleVisible(false);
    }

    /// <summary>
    /// CanHaveMentor is compared as the string "true"; any other value shows an alert popup instead
    /// of opening the mentor selector.
    /// </summary>
    public void OnShowMentorshipScreen()
	{
		if(RosterCard.Character.CanHaveMentor == "true")
		{
			GuildMentorSelectorScreen newMenu = Instantiate(MentorScreenPrefab, transform.parent).GetComponent<GuildMentorSelectorScreen>();
			// Places the new selector at its anchor origin within the shared parent.
			newMenu.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			newMenu.SetCurrentCharacter(RosterCard.Character);
		}
		else
		{
			GenPop helpPop = PopupManager.Instance.SpawnSimpleGenPop("Alert", "This character is already someone's mentor or at max guild rank. TODO Show screen that details the mentor/teacher relationship.", true);
			helpPop.AddOkButton();
			helpPop.Show();
		}
	}

	/// <summary>
	/// Clears generated content from the three left-column lists while keeping any child that
	/// carries a Button component, so fixed buttons laid out in those lists survive each rebuild.
	/// History content is cleared completely.
	/// </summary>
	void DestroyLists()
	{
        foreach (TioScrollRect list in ScrollRects)
        {
            foreach (Transform child in list.content.transform)
            {
                if (child.GetComponent<UnityEngine.UI.Button>() == null)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        foreach (Transform child in HistoryRect.content.transform)
        {
            Destroy(child.gameObject);
        }
	}

	/// <summary>
	/// Refills the trait and ailment lists and rewrites every attribute row for CurrentCharacter;
	/// it clears the old items first, so repeated calls do not stack entries.
	/// </summary>
	void BuildLists()
	{
        DestroyLists();

		foreach (CharacterTraitObject props in CurrentCharacter.GetTraits())
		{
			SimpleListItem newButton = Instantiate(ListItemPrefab, TraitsScrollRect.content).GetComponent<SimpleListItem>();

			// Each trait item gets a tooltip component added at runtime, carrying the trait
			// description.
			UiElementWithTooltip temp = newButton.gameObject.AddComponent<UiElementWithTooltip>();

			temp.SetTooltip(props.Description);

			newButton.SetText(props.DisplayName);
		}

        // With a controller, selection is placed on the buttons list so navigation starts there.
        if (TioInputManager.UsingController)
        {
            ButtonsScrollRect.SetCurSelection();
        }


		foreach (BodyPartInjuryTier props in CurrentCharacter.GetInjuries())
		{
			SimpleListItem newButton = Instantiate(ListItemPrefab, AilmentsScrollRect.content).GetComponent<SimpleListItem>();
			UiElementWithTooltip temp = newButton.gameObject.AddComponent<UiElementWithTooltip>();

			string prefix = "";
			string postfix = "";
			// Red wins when the tier is 3 or more or the injury is still due to worsen; yellow is
			// used only for tier 2 with nothing pending. For example, tier 1 with 3 days until
			// worsening is red, tier 2 with 0 days is yellow, and tier 1 with 0 days is
			// uncoloured.
			if (props.InjuryTier >= 3 || props.DaysUntilInjuryWorsens > 0)
			{
				prefix = "<color=red>";
				postfix = "</color>";
            }
			else if (props.InjuryTier > 1)
			{
				prefix = "<color=yellow>";
				postfix = "</color>";
			}

			temp.SetTooltip(props.Description);

			newButton.SetText(prefix + props.InjuryLabel + postfix);
		}

		// Every child of the attributes list must carry an AttributeListItem, otherwise
		// GetComponent returns null and the assignment throws.
		for (int i = 0; i < AttributesScrollRect.content.childCount; i++)
		{
			AttributesScrollRect.content.GetChild(i).GetComponent<AttributeListItem>().Character = CurrentCharacter;
		}


		// Substat rows pass the character as a final argument, while the core stat rows (strength,
		// dexterity and so on) pass only the stat.
		HP.SetText(ScriptLocalization.tio_AttributeHealth, CurrentCharacter.GetSubStatDisplayValueOverMax(CharacterEnums.CharacterSubStats.HP), CharacterEnums.CharacterSubStats.HP, CurrentCharacter);
		Pwr.SetText(ScriptLocalization.tio_AttributeAtkPwr, Mathf.Round(CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK)).ToString(), CharacterEnums.CharacterSubStats.ATK, CurrentCharacter);
		Morale.SetText(ScriptLocalization.tio_AttributeSpirit, CurrentCharacter.GetSubStatDisplayValueOverMax(CharacterEnums.CharacterSubStats.SPIRIT), CharacterEnums.CharacterSubStats.SPIRIT, CurrentCharacter);
		CritChance.SetText(ScriptLocalization.tio_AttributeCritChance, CurrentCharacter.ChanceToCrit().ToString("0.#") + "%", CharacterEnums.CharacterSubStats.CRIT_CHANCE, CurrentCharacter);
		// Crit damage is shown as a 25 base plus bonus; a bonus of 10 displays as "35%".
		CritDmg.SetText(ScriptLocalization.tio_AttributeCritDmg, (25f + CurrentCharacter.GetBonusCritDamage()) + "%", CharacterEnums.CharacterSubStats.CRIT_DAMAGE, CurrentCharacter);
		Physique.SetText(ScriptLocalization.tio_AttributeStrength, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR).ToString(), CharacterEnums.CharacterStats.STR);
		// Accuracy is shown as 50 plus the substat with one optional decimal; a substat of 12.5
		// displays as "62.5%".
		Acc.SetText(ScriptLocalization.tio_AttributeAccuracy, (50f + CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY)).ToString("0.#") + "%", CharacterEnums.CharacterSubStats.ACCURACY, CurrentCharacter);
		Finesse.SetText(ScriptLocalization.tio_AttributeDexterity, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX).ToString(), CharacterEnums.CharacterStats.DEX);
		Def.SetText(ScriptLocalization.tio_AttributeDefense, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF).ToString("0.#") + "%", CharacterEnums.CharacterSubStats.DEF, CurrentCharacter);
		Toughness.SetText(ScriptLocalization.tio_AttributeConstitution, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.CON).ToString(), CharacterEnums.CharacterStats.CON);
		Evasion.SetText(ScriptLocalization.tio_AttributeEvasion, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.EVA).ToString("0.#") + "%", CharacterEnums.CharacterSubStats.EVA, CurrentCharacter);
		Conviction.SetText(ScriptLocalization.tio_AttributeCharisma, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.CHA).ToString(), CharacterEnums.CharacterStats.CHA);
		Speed.SetText(ScriptLocalization.tio_AttributeSpeed, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD).ToString(), CharacterEnums.CharacterSubStats.SPD, CurrentCharacter);
		Insight.SetText(ScriptLocalization.tio_AttributeWisdom, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS).ToString(), CharacterEnums.CharacterStats.WIS);
		Move.SetText(ScriptLocalization.tio_AttributeMovement, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.MOV).ToString(), CharacterEnums.CharacterSubStats.MOV, CurrentCharacter);
		Mind.SetText(ScriptLocalization.tio_AttributeIntelligence, CurrentCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.INT).ToString(), CharacterEnums.CharacterStats.INT);
		Perception.SetText(ScriptLocalization.tio_AttributePerception, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.PER).ToString(), CharacterEnums.CharacterSubStats.PER, CurrentCharacter);
		Sprint.SetText(ScriptLocalization.tio_Sprint, CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPRINT).ToString(), CharacterEnums.CharacterSubStats.SPRINT, CurrentCharacter);
	}

	/// <summary>
	/// Partners found in OwnershipContracts show their profit share instead of length and salary
	/// terms. The dismiss button appears only when allowDismiss is set, and the bonus button swaps
	/// this popup for a bonus-amount popup.
	/// </summary>
	public void OnContractButton()
	{
		string details = "";
		OwnershipContract ownerContract = GuildManager.Instance.OwnershipContracts.Find(c => c.Character == CurrentCharacter);
		// Days since hire come from the current day minus the contract hire date, lower-cased into
		// a sentence.
		details += "Joined " + LocalizationManager.GetTranslation("tio_DaysX", (WorldInfo.Instance.CurrentDaySinceStartOfTime - CurrentCharacter.Contract.HireDate).ToString()).ToLowerInvariant() + " ago.\n";
		if (ownerContract != null)
		{
			details += "Contract length : Partner Status\n";
			// CutOfProfits is a fraction, so 0.15 displays as 15%.
			details += "Cut Of Profits : " + ownerContract.CutOfProfits * 100f + "% " + Utility.CoinAbbrev;
		}
		else
		{
			// The stored contract length is divided by four for the years figure.
			details += "Contract length : " + LocalizationManager.GetTranslation("tio_YearsX", (CurrentCharacter.Contract.ContractLength / 4).ToString()) + "\n";
			details += "Remaining length : " + CurrentCharacter.Contract.ContractMonthsRemainingDisplay + "\n";
			details += "Yearly rate : " + CurrentCharacter.Contract.YearlySalaryDisplay + "\n";
		}

		GenPop details_popup = PopupManager.Instance.SpawnGenPopWithHeader("Contract Details", details, 550);
		details_popup.SetTextSpacing(15);
		details_popup.AddCancelButton();
		if (allowDismiss)
		{
			details_popup.AddButton("Dismiss From Company", OnDismiss);
		}
		details_popup.AddButton("Give Bonus", 
			delegate () 
			{
				GenPop bonus_popup = PopupManager.Instance.SpawnGenPopWithHeader("Bonus Amount", "How much of a bonus would you like to give " + CurrentCharacter.CharacterInfo.FirstLastName + ".", 550);
				bonus_popup.AddCancelButton();
                // Each bonus tier is offered only if the guild can currently afford it; with 600
                // gold only the 100 and 500 options appear.
                if (GuildManager.Instance.Gold >= 100)
                {
                    bonus_popup.AddButton("100" + Utility.CoinAbbrev,
                        delegate ()
                        {
                            GiveBonusBasedOnGold(100, 10, 4);
                            bonus_popup.Shutdown();
                        });
                }
                if (GuildManager.Instance.Gold >= 500)
                {
                    bonus_popup.AddButton("500" + Utility.CoinAbbrev,
                        delegate ()
                        {
                            GiveBonusBasedOnGold(500, 35, 8);
                            bonus_popup.Shutdown();
                        });
                }
                if (GuildManager.Instance.Gold >= 1000)
                {
                    bonus_popup.AddButton("1000" + Utility.CoinAbbrev,
                        delegate ()
                        {
                            GiveBonusBasedOnGold(1000, 65, 12);
                            bonus_popup.Shutdown();
                        });
                }
				
				bonus_popup.Show();
				details_popup.Shutdown();
			});
		details_popup.Show();
	}

    /// <summary>
    /// Spends the gold, then passes maxGains to AdjustLoyalty when current loyalty is below
    /// loyaltyCheck, and half of it otherwise. For the 500 tier (35, 8), loyalty 20 passes 8 and
    /// loyalty 40 passes 4; halving is integer division, so odd values round down.
    /// </summary>
    void GiveBonusBasedOnGold(int gold, int loyaltyCheck, int maxGains)
    {
        GuildManager.Instance.ModifyGold(-gold, GuildManager.GoldOriginType.SalaryBonusCosts);
        if (CurrentCharacter.Loyalty < loyaltyCheck)
        {
            CurrentCharacter.AdjustLoyalty(LoyaltyEvents.Bonus, maxGains);
        }
        else
        {
            CurrentCharacter.AdjustLoyalty(LoyaltyEvents.Bonus, maxGains/2);
        }
    }

	/// <summary>
	/// Offers three ways out: a high buyout, a lower buyout that also lowers guild loyalty by 5,
	/// and firing without pay that lowers it by 15 and leaves on bad terms. Gold is checked when a
	/// buyout is clicked, not when the popup opens.
	/// </summary>
	public void OnDismiss()
	{
		string details = CurrentCharacter.CharacterInfo.FirstLastName + "'s current contract :\n\n " + CurrentCharacter.Contract.ContractMonthsRemainingDisplay + " remaining at " + CurrentCharacter.Contract.YearlySalaryDisplay + " per year.\n\n";

		// Each unit of remaining contract time is charged at a quarter of the yearly salary after
		// perks. A yearly 400 with 3 remaining gives 300, so the buyouts are 225 and 150.
		int remainingSalary = Utility.RoundToInt(CurrentCharacter.Contract.YearlySalaryAfterPerks / 4f * CurrentCharacter.Contract.RemainingContractTime);

		int buyoutHigh = Utility.RoundToInt(remainingSalary * 0.75f);
		int buyoutSmall = Utility.RoundToInt(remainingSalary * 0.5f);

        details += "We can pay the contract out at 75% the remaining amount so we leave on good terms or we could offer them a lower amount and still not offend them and the remaining company members too much. I'd advise against outright firing them, however, as it could greatly diminish trust and loyalty within the remaining recruits.\n\nWhat would you like to do?";


        GenPop details_popup = PopupManager.Instance.SpawnGenPopWithHeader("Dismiss?",details, 550);
        details_popup.AddCancelButton();
        details_popup.AddButton("Buy out contract at " + buyoutHigh + Utility.CoinAbbrev,
			delegate ()
			{
				// On success the character leaves on good terms, the matching scripted scene
				// triggers, and only then is gold deducted; without enough gold the
				// insufficient-coin popup is shown and the character stays.
				if (GuildManager.Instance.Gold >= buyoutHigh)
                {                    
                    CurrentCharacter.LeaveGuild(RetiredState.LEFT_GUILD_GOOD_TERMS);
                    ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_LEAVE_GOOD_TERMS);
                    GuildManager.Instance.ModifyGold(-buyoutHigh, GuildManager.GoldOriginType.SalaryCosts);
                }
                else
                {
                    GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Insufficient Coin", "You lack the needed coin to buy out their contract.", true);
                    pop.AddOkButton();
                    pop.Show();
                }
                // The screen closes whether or not the buyout succeeded.
                OnCloseButton();
                details_popup.Shutdown();
            });
        details_popup.AddButton("Buy out contract at " + buyoutSmall + Utility.CoinAbbrev,
            delegate ()
            {
                if (GuildManager.Instance.Gold >= buyoutSmall)
                {                    
                    QuestAndDialogueLoader.Instance.AdjustGuildLoyalty("99", "-5");
                    CurrentCharacter.LeaveGuild(RetiredState.LEFT_GUILD_GOOD_TERMS);
                    ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_LEAVE_GOOD_TERMS);
                    GuildManager.Instance.ModifyGold(-buyoutSmall, GuildManager.GoldOriginType.SalaryCosts);
                }
                else
                {
                    GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Insufficient Coin", "You lack the needed coin to buy out their contract.", true);
                    pop.AddOkButton();
                    pop.Show();
                }
                details_popup.Shutdown();
                OnCloseButton();
            });
        // Needs no gold check since nothing is paid.
        details_popup.AddButton("Fire them without pay",
            delegate ()
            {
                QuestAndDialogueLoader.Instance.AdjustGuildLoyalty("99", "-15");
                CurrentCharacter.LeaveGuild(RetiredState.LEFT_GUILD_BAD_TERMS);
                ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_LEAVE_BAD_TERMS);
				details_popup.Shutdown();
                OnCloseButton();
            });
        
        details_popup.Show();
    }

	/// <summary>
	/// Clears the generated list items before the base class runs its own disable handling.
	/// </summary>
	protected override void OnDisable()
	{
		DestroyLists();
		base.OnDisable();
	}

	/// <summary>
	/// Wraps around: from index 0 it jumps to the last character. If CurrentCharacter is not in the
	/// roster, IndexOf gives -1, the result is -2, and the last character is chosen.
	/// </summary>
	public void OnPrevCharacter()
	{
		if (Roster != null && Roster.Count > 1)
		{
			int newInd = Roster.IndexOf(CurrentCharacter) - 1;
			SetCharacter(Roster, newInd < 0 ? Roster[Roster.Count - 1] : Roster[newInd]);
		}
	}

	/// <summary>
	/// Wraps around: from the last index it returns to the first; a character missing from the
	/// roster (IndexOf -1) maps to index 0.
	/// </summary>
	public void OnNextCharacter()
	{
		if (Roster != null && Roster.Count > 1)
		{
			int newInd = Roster.IndexOf(CurrentCharacter) + 1;
            SetCharacter(Roster, newInd >= Roster.Count ? Roster[0] : Roster[newInd]);
		}
	}

    /// <summary>
    /// The focused list, left or right depending on FocusingOnLeft, sees the input first; only
    /// unconsumed input reaches the switch. The method returns false in every case.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        if ( FocusingOnLeft ? !ScrollRects[CurrentScrollRectFocusIndex].HandleInput(action, inputValue) : !AttributesScrollRect.HandleInput(action,inputValue))
        {
            switch (action)
            {
                case "PrevCharacter":
                    if (inputValue.AsBool && !MinimalMode)
                    {
                        OnPrevCharacter();
                    }
                    break;
                case "NextCharacter":
                    if (inputValue.AsBool && !MinimalMode)
                    {
                        OnNextCharacter();
                    }
                    break;
                case "NextTab":
                    if (inputValue.AsBool)
                    {
                        // Builds the gear screen under the same parent with the current character
                        // and roster, then destroys this screen.
                        GuildManager.Instance.GoToGearScreen(
                        transform.parent,
                        RosterCard.Character,
                        Roster,IsRestrictiveMode,MinimalMode);

                        Destroy(this.gameObject);
                    }
                    break;
                case "Customize":
                    if(inputValue.AsBool && !MinimalMode && GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
                    {
                        GuildManager.Instance.ShowCharacterCustomizer(RosterCard.Character);
                    }
                    break;
                case "Move":

                    // A positive y moves to the next index in ScrollRects and a negative y to the
                    // previous one, clamped to the ends, so with three lists the index stays
                    // between 0 and 2.
                    int prev = CurrentScrollRectFocusIndex;
                    if (inputValue.AsVector2.y > 0)
                    {
                        CurrentScrollRectFocusIndex = Mathf.Min(ScrollRects.Count - 1, CurrentScrollRectFocusIndex + 1);                        
                    }
                    else if (inputValue.AsVector2.y < 0)
                    {
                        CurrentScrollRectFocusIndex = Mathf.Max(0, CurrentScrollRectFocusIndex - 1);
                    }

                    if (CurrentScrollRectFocusIndex != prev)
                    {
                        // The new list is focused at the previous list's focus position shifted by
                        // the vertical distance between the two lists, so the highlight lands near
                        // the same screen height rather than at the list's top.
                        ScrollRects[CurrentScrollRectFocusIndex].FocusBasedOnPosition(new Vector2(0f, (ScrollRects[prev].transform.position.y- ScrollRects[CurrentScrollRectFocusIndex].transform.position.y)) + ScrollRects[prev].GetFocusPosition());
                        ScrollRects[prev].SetCurHighlight(null);                        
                    }

                    // Any horizontal input picks a column by its sign; the highlight moves only
                    // when the column actually changes.
                    if (inputValue.AsVector2.x != 0)
                    {
                        bool prevFocus = FocusingOnLeft;
                        FocusingOnLeft = inputValue.AsVector2.x < 0 ? true : false;

                        if (prevFocus != FocusingOnLeft)
                        {
                            if (FocusingOnLeft)
                            {
                                AttributesScrollRect.SetCurHighlight(null);
                                // Returning to the left column always starts at the buttons list,
                                // not at the list last focused.
                                CurrentScrollRectFocusIndex = 0;
                                ScrollRects[CurrentScrollRectFocusIndex].SetCurSelection();
                            }
                            else
                            {
                                ScrollRects[CurrentScrollRectFocusIndex].SetCurHighlight(null);
                                AttributesScrollRect.SetCurSelection();
                            }
                        }
                    }                    

                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the click sound, opens the gear screen with the same character, roster and mode flags,
    /// and destroys this screen.
    /// </summary>
    public void OnGearTab()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
		GuildManager.Instance.GoToGearScreen(
		transform.parent,
		RosterCard.Character,
		Roster,IsRestrictiveMode,MinimalMode);
		Destroy(this.gameObject);
    }

	/// <summary>
	/// Same pattern as the gear tab, but opens the ability screen.
	/// </summary>
	public void OnAbilitiesTab()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
		GuildManager.Instance.GoToAbilityScreen(
		transform.parent,
		RosterCard.Character,
		Roster,IsRestrictiveMode,MinimalMode);
		Destroy(this.gameObject);
    }

	/// <summary>
	/// The button text names the section the next press will show, so it reads Attributes while the
	/// biography is open and Biography while it is closed.
	/// </summary>
	public void OnBiography()
	{
		if (BioSection.activeInHierarchy)
		{
			BioSection.SetActive(false);
			BioButtonText.SetText(LocalizationManager.GetTranslation("tio_Biography"));
		}
		else
		{
			BioSection.SetActive(true);
			BioButtonText.SetText(LocalizationManager.GetTranslation("tio_Attributes"));
		}
	}

	/// <summary>
	/// Adds one affinity card per relationship whose other party is not the character itself; each
	/// card is loaded from a prefab path through Loader and handed to the popup as a custom button.
	/// </summary>
	public void OnAffinity()
	{
		GenPop pop = PopupManager.Instance.SpawnGenPopWithHeader("Affinity", CurrentCharacter.CharacterInfo.FirstName + "'s relationship with " + CurrentCharacter.CharacterInfo.pronounPossessive + " allies.", 560);
		pop.SetListCellHeight(128);
		pop.ListSpacingY = 2;
		pop.MaxHeight = 640;
		foreach (PlayerRelationship item in CurrentCharacter.Relationships)
		{
			if(item.Them != CurrentCharacter)
			{
				GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Guild/GuildMemberAffinityCard.prefab"));
				obj.GetComponent<GuildMemberAffinityCard>().CharacterFriend = CurrentCharacter;
				obj.GetComponent<GuildMemberAffinityCard>().SetCharacter(item.Them,pop);
				pop.AddCustomButton(obj);
			}
			
		}
		pop.Show();
	}
}
