/*
 * Runs the level-up screen for one character and lets the player spend attribute points and unlock
 * or upgrade abilities. SetCharacter must be called first: it stores the character, takes a
 * baseline of its derived sub-stats and then calls BuildLists. BuildLists is called again after
 * every change and redraws the attribute rows, the text, the ability icons and each stat's bonus
 * over that baseline. An attribute point raises the core stat's base value at once but is only
 * recorded in ChosenToLevelUp. The available count is reduced only when the screen exits through
 * ActuallyExit, which then destroys the screen.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Implements AbilityIconHelper so that the ability icons and the spawned upgrade screen can call
/// back into it: MouseOver, MouseExit, OnAbilitySelected and AbilityUpgraded.
/// </summary>
public class LevelUpScreen : InputHandlerBase, AbilityIconHelper
{
    #region Members

    [SerializeField]
    private TioScrollRect AttributesScrollRect;
    [SerializeField]
    private TextMeshProUGUI Header;
    [SerializeField]
    private TextMeshProUGUI NameText;
    [SerializeField]
    private TioMeter XpMeter;
    [SerializeField]
    private TextMeshProUGUI XpText;
    [SerializeField]
    private TextMeshProUGUI AttributePointsText;
    [SerializeField]
    private TextMeshProUGUI ClassNameText;
    [SerializeField]
    private TextMeshProUGUI RankText;
    [SerializeField]
    private TextMeshProUGUI UnlockAbilityText;
    [SerializeField]
    private TioPortraits Portrait;
    [SerializeField]
    private AttributeListItem HPItem;
    [SerializeField]
    private AttributeListItem SpiritItem;
    [SerializeField]
    private AttributeListItem AtkItem;
    [SerializeField]
    private AttributeListItem CritChanceItem;
    [SerializeField]
    private AttributeListItem CritDamageItem;
    [SerializeField]
    private AttributeListItem AccItem;
    [SerializeField]
    private AttributeListItem DefItem;
    [SerializeField]
    private AttributeListItem EvaItem;
    [SerializeField]
    private AttributeListItem SpdItem;
    [SerializeField]
    private AttributeListItem MovItem;
    [SerializeField]
    private AttributeListItem PerceptionItem;
    [SerializeField]
    public GameObject CloseButtonGameObject;
    [SerializeField]
    public AbilityToolTipUi AbilityTooltip;

    /// <summary>
    /// Holds one entry per point spent in this session, so a stat can appear more than once.
    /// Raising STR twice adds two STR entries, and Count is the number of points pending.
    /// </summary>
    private List<CharacterEnums.CharacterStats> ChosenToLevelUp = new List<CharacterEnums.CharacterStats>();

    public GameObject AbilityUpgradeScreenPrefab;
    /// <summary>
    /// Holds the upgrade screen most recently opened by ShowSkillTree.
    /// </summary>
    private GameObject UpgradeScreen;

    /// <summary>
    /// NextAbility and PrevAbility index these from 0 to 5, so six icons are needed. BuildLists
    /// also expects GetPlayerSkills to return at least Icons.Length skills.
    /// </summary>
    [SerializeField]
    private AbilityIcon[] Icons;

    private PlayerBaseClass CurrentCharacter;
    /// <summary>
    /// These cur* values are the baseline read in SetCharacter before any point is spent.
    /// BuildLists subtracts them from fresh readings to show the gain.
    /// </summary>
    private float curHp;
    private float curSpirit;
    private float curAtk;
    private float curCritChance;
    private float curCritDamage;
    private float curAcc;
    private float curDef;
    private float curEva;
    private float curSpd;
    private float curMov;
    private float curPer;
    private PlayerSkill CurSkillSelected;

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets up the input hints shown for this screen and hides the ability tooltip until MouseOver
    /// activates it.
    /// </summary>
    public void Awake()
    {

        Header.SetText(LocalizationManager.GetTranslation("tio_LevelUpHeader"));
        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Move", "Navigate"));
        Hints.Add(new HintObject("Confirm", "Select"));
        Hints.Add(new HintObject("Cancel", "Close"));
        AbilityTooltip.IsCombatTooltip = false;
        AbilityTooltip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every other method relies on CurrentCharacter, so this must run first. The character must be
    /// a PlayerBaseClass; otherwise the `as` cast yields null and the next line throws.
    /// </summary>
    public void SetCharacter(BaseClass character)
    {
        CurrentCharacter = character as PlayerBaseClass;

        // Max HP is refreshed before HP is read, so the baseline matches the current core stats.
        CurrentCharacter.RecalculateMaxHP();

        Portrait.SetCharacter(character);

        XpMeter.SetFillPercent(character.CurrentCharacterLevel.ToString(), character.GetXpToLevelPercent());

        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ON_LEVEL_UP,character);
        DynamicDialogueManager.Instance.PlayDialogue();

        // HP is read as a maximum, while every other stat is read as its current value. BuildLists
        // reads them the same way, so the deltas compare like with like.
        curHp = CurrentCharacter.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP);
        curSpirit = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT);
        curAtk = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK);
        curCritChance = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.CRIT_CHANCE);
        // Only the bonus crit damage is stored, rounded to an int. The base of 25 is added when
        // the value is displayed.
        curCritDamage = Utility.RoundToInt(CurrentCharacter.GetBonusCritDamage());
        curAcc = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY);
        curDef = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF);
        curEva = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.EVA);
        curSpd = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD);
        curMov = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.MOV);
        curPer = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.PER);

        HPItem.SetText(ScriptLocalization.tio_AttributeHealth, curHp.ToString(),
            CharacterEnums.CharacterSubStats.HP, CurrentCharacter);
        AtkItem.SetText(ScriptLocalization.tio_AttributeAtkPwr, curAtk.ToString(), 
            CharacterEnums.CharacterSubStats.ATK, CurrentCharacter);
        PerceptionItem.SetText(ScriptLocalization.tio_AttributePerception, curPer.ToString(),
              CharacterEnums.CharacterSubStats.PER, CurrentCharacter);
        CritChanceItem.SetText(ScriptLocalization.tio_AttributeCritChance, curCritChance + "%",
            CharacterEnums.CharacterSubStats.CRIT_CHANCE, CurrentCharacter);
        SpiritItem.SetText(ScriptLocalization.tio_AttributeSpirit, curSpirit.ToString(),
            CharacterEnums.CharacterSubStats.SPIRIT, CurrentCharacter);
        // Displays 25 plus the bonus. A bonus of 10 shows as "35%".
        CritDamageItem.SetText(ScriptLocalization.tio_AttributeCritDmg, (25 + curCritDamage) + "%",
            CharacterEnums.CharacterSubStats.CRIT_DAMAGE, CurrentCharacter);
        // Accuracy is shown offset by 50. A curAcc of 12 shows as "62%".
        AccItem.SetText(ScriptLocalization.tio_AttributeAccuracy, (50 + curAcc) + "%",
            CharacterEnums.CharacterSubStats.ACCURACY, CurrentCharacter);
        DefItem.SetText(ScriptLocalization.tio_AttributeDefense, curDef + "%",
            CharacterEnums.CharacterSubStats.DEF, CurrentCharacter);
        EvaItem.SetText(ScriptLocalization.tio_AttributeEvasion, curEva + "%",
            CharacterEnums.CharacterSubStats.EVA, CurrentCharacter);
        SpdItem.SetText(ScriptLocalization.tio_AttributeSpeed, curSpd.ToString(),
            CharacterEnums.CharacterSubStats.SPD, CurrentCharacter);
        MovItem.SetText(ScriptLocalization.tio_AttributeMovement, curMov.ToString(),
            CharacterEnums.CharacterSubStats.MOV, CurrentCharacter);

        
        // No points are pending yet, so this first build shows a bonus of zero on every stat.
        BuildLists();
    }

    /// <summary>
    /// Finds the icon that holds CurSkillSelected and opens the next one, wrapping from index 5 to
    /// 0. The loop does not break, so the last match wins. When nothing matches, nothing happens.
    /// The skill goes through OnAbilitySelected, so a locked skill may bring up the unlock prompt
    /// instead of the tree.
    /// </summary>
    public void NextAbility()
    {
        PlayerSkill nextSkill = null;

        for (int i = 0; i < 6; i++)
        {
            if (CurSkillSelected == Icons[i].CurSkill)
            {
                if (i == 5)
                {
                    nextSkill = Icons[0].CurSkill;
                }
                else
                {
                    nextSkill = Icons[i + 1].CurSkill;
                }
            }
        }
        if (nextSkill != null)
        {
            OnAbilitySelected(nextSkill);
        }
    }

    /// <summary>
    /// Mirrors NextAbility, stepping backwards and wrapping from index 0 to 5.
    /// </summary>
    public void PrevAbility()
    {
        PlayerSkill nextSkill = null;
        for (int i = 0; i < 6; i++)
        {
            if (CurSkillSelected == Icons[i].CurSkill)
            {
                if (i == 0)
                {
                    nextSkill = Icons[5].CurSkill;
                }
                else
                {
                    nextSkill = Icons[i - 1].CurSkill;
                }
            }
        }
        if (nextSkill != null)
        {
            OnAbilitySelected(nextSkill);
        }
    }

    public void CloseButton()
    {
        OnCloseButton();
    }

    /// <summary>
    /// Only unspent ability upgrade points trigger the warning popup; unspent attribute points do
    /// not. "Spend points" closes only the popup and leaves the screen open. "Close menu" exits for
    /// real.
    /// </summary>
    protected override void OnCloseButton()
    {
        if (CurrentCharacter.AbilityUpgradePoints > 0)
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Info", "You have unspent ability upgrade points. Select an ability you wish to upgrade. You may also choose to spend the points at a later time in the roster management menu.", true);
            pop.AddButton("Spend points", () =>
            {
                pop.Shutdown();
            });
            pop.AddButton("Close menu", () =>
            {
                ActuallyExit();
                pop.Shutdown();
            });
            pop.Show(true);
        }else
        {
            ActuallyExit();
        }
    }

    /// <summary>
    /// Removes every pending point on this stat at once and lowers the base value by that count.
    /// STR raised from 14 to 16 with two pending entries goes back to 14. Points from earlier
    /// sessions are not in the list and stay as they are.
    /// </summary>
    public void UndoPointToAttribute(CharacterEnums.CharacterStats stat)
    {
        int pointsToRemove = ChosenToLevelUp.RemoveAll(rem => rem == stat);
        CurrentCharacter.GetCoreStat(stat).SetStartingValue(CurrentCharacter.GetCoreStat(stat).BaseValue - pointsToRemove);
        BuildLists();
    }

    /// <summary>
    /// A point is accepted only while pending points are below the available count and the stat's
    /// base value is under 20. With 3 available and 3 already pending, or a stat at 20, the call
    /// does nothing.
    /// </summary>
    public void AddPointToAttribute(CharacterEnums.CharacterStats stat)
    {
        if (ChosenToLevelUp.Count < CurrentCharacter.AttributePointsAvailable && CurrentCharacter.GetCoreStat(stat).BaseValue < 20f)
        {
            CurrentCharacter.GetCoreStat(stat).SetStartingValue(CurrentCharacter.GetCoreStat(stat).BaseValue + 1);
            ChosenToLevelUp.Add(stat);
            BuildLists();
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Commits the session. The base values were already raised, so this only reduces
    /// AttributePointsAvailable by one for each pending entry.
    /// </summary>
    private void ActuallyExit()
    {
        foreach (var item in ChosenToLevelUp)
        {
            CurrentCharacter.AttributePointsAvailable--;
        }
        CurrentCharacter.RecalculateMaxHP();

        // The finished-leveling event fires only when both ability upgrade points and attribute
        // points are used up.
        if (CurrentCharacter.AbilityUpgradePoints == 0 && CurrentCharacter.AttributePointsAvailable == 0)
        {
            EventManager.Instance.TriggerCharacterFinishedLevelingUp(CurrentCharacter);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Routes "Move" input to the attribute scroll list, makes Cancel close the screen, takes sole
    /// input focus and hides the reticle.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        AddCloseOnCancel();
        HasSoloFocus = true;
        UpdateHints();
        TioInputManager.Instance.SetReticleVisible(false);
    }

    /// <summary>
    /// Rebuilds every display from the character's current state. It is safe to call repeatedly;
    /// the only thing it changes on the character is the max HP recalculation.
    /// </summary>
    private void BuildLists()
    {
        CurrentCharacter.RecalculateMaxHP();
        // Rows are matched to stats by child index in a fixed order: STR, DEX, CON, CHA, WIS, INT.
        // The scroll content needs at least six children, each with a LevelUpAttributeListItem.
        AttributesScrollRect.content.GetChild(0).GetComponent<LevelUpAttributeListItem>().SetText(ScriptLocalization.tio_AttributeStrength,
            CurrentCharacter.GetCoreStat(CharacterEnums.CharacterStats.STR).BaseValue.ToString(), CharacterEnums.CharacterStats.STR, this);

        AttributesScrollRect.content.GetChild(1).GetComponent<LevelUpAttributeListItem>().SetText(ScriptLocalization.tio_AttributeDexterity,
            CurrentCharacter.GetCoreStat(CharacterEnums.CharacterStats.DEX).BaseValue.ToString(), CharacterEnums.CharacterStats.DEX, this);

        AttributesScrollRect.content.GetChild(2).GetComponent<LevelUpAttributeListItem>().SetText(ScriptLocalization.tio_AttributeConstitution,
            CurrentCharacter.GetCoreStat(CharacterEnums.CharacterStats.CON).BaseValue.ToString(), CharacterEnums.CharacterStats.CON, this);

        AttributesScrollRect.content.GetChild(3).GetComponent<LevelUpAttributeListItem>().SetText(ScriptLocalization.tio_AttributeCharisma,
            CurrentCharacter.GetCoreStat(CharacterEnums.CharacterStats.CHA).BaseValue.ToString(), CharacterEnums.CharacterStats.CHA, this);

        AttributesScrollRect.content.GetChild(4).GetComponent<LevelUpAttributeListItem>().SetText(ScriptLocalization.tio_AttributeWisdom,
            CurrentCharacter.GetCoreStat(CharacterEnums.CharacterStats.WIS).BaseValue.ToString(), CharacterEnums.CharacterStats.WIS, this);

        AttributesScrollRect.content.GetChild(5).GetComponent<LevelUpAttributeListItem>().SetText(ScriptLocalization.tio_AttributeIntelligence,
            CurrentCharacter.GetCoreStat(CharacterEnums.CharacterStats.INT).BaseValue.ToString(), CharacterEnums.CharacterStats.INT, this);

        NameText.SetText(CurrentCharacter.CharacterInfo.FirstName);
        // Shows progress within the current level. With XP 350, a threshold of 300 for this level
        // and 500 for the next, it reads "50/200".
        XpText.SetText($"{LocalizationManager.GetTranslation("tio_CurrentXP")}: {CurrentCharacter.XP - GuildManager.GetXpForLevel(CurrentCharacter.CurrentCharacterLevel)}/{GuildManager.GetXpForLevel(CurrentCharacter.CurrentCharacterLevel + 1) - GuildManager.GetXpForLevel(CurrentCharacter.CurrentCharacterLevel)}");
        // Shows the points still unspent after the pending ones are taken off, the same value that
        // RemainingPoints returns.
        AttributePointsText.SetText("<sprite name=\"levelUp\">" + LocalizationManager.GetTranslation("tio_AttributePointsAvailable", (CurrentCharacter.AttributePointsAvailable - ChosenToLevelUp.Count).ToString()));
        ClassNameText.SetText(CurrentCharacter.ClassNameDisplay);
        UnlockAbilityText.SetText(CurrentCharacter.ClassIcon);

        // Tests whether any ability slot is still free to unlock. If so, the tooltip and rank text
        // add the unlock prompt.
        if (Mathf.Max(0, CurrentCharacter.NumPotentialCombatAbilities - CurrentCharacter.NumAbilitiesUnlocked) > 0)
        {
            UnlockAbilityText.GetComponent<UiElementWithTooltip>().SetTooltip("Choose a new ability to unock it\n\n" + CurrentCharacter.ClassDescription + "\n\n" + CurrentCharacter.PassiveDescription);
            RankText.SetText($"{LocalizationManager.GetTranslation("tio_Rank")}: {CurrentCharacter.RankLabel} ({CurrentCharacter.NumPotentialCombatAbilities}{Utility.UpIcon} Abilities)\n{LocalizationManager.GetTranslation("tio_AbilityUpgradePoints", CurrentCharacter.AbilityUpgradePoints.ToString())}\n{Utility.PlusIcon}<color=#E0DBCA>Choose New Ability To Unlock</color>");
        }
        else
        {
            UnlockAbilityText.GetComponent<UiElementWithTooltip>().SetTooltip(CurrentCharacter.ClassDescription + "\n\n" + CurrentCharacter.PassiveDescription);
            RankText.SetText($"{LocalizationManager.GetTranslation("tio_Rank")}: {CurrentCharacter.RankLabel} ({CurrentCharacter.NumPotentialCombatAbilities} Abilities)\n{LocalizationManager.GetTranslation("tio_AbilityUpgradePoints", CurrentCharacter.AbilityUpgradePoints.ToString())}");
        }
            

        List<PlayerSkill> skills = CurrentCharacter.GetPlayerSkills();
        // Passed to every icon so that locked icons can show whether they can be unlocked now.
        bool hasUnlockableAbility = CurrentCharacter.NumPotentialCombatAbilities - CurrentCharacter.NumAbilitiesUnlocked > 0;
        for (int i = 0; i < Icons.Length; i++)
        {
            Icons[i].Screen = this;
            Icons[i].SetSkill(skills[i], false, hasUnlockableAbility);
        }

        // Reads the stats again after the change and diffs them against the SetCharacter baseline.
        float hp = CurrentCharacter.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP);
        float spirit = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT);
        float atk = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK);
        float critChance = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.CRIT_CHANCE);
        float critDamage = Utility.RoundToInt(CurrentCharacter.GetBonusCritDamage());
        float acc = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY);
        float def = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF);
        float eva = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.EVA);
        float spd = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD);
        float mov = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.MOV);
        float per = CurrentCharacter.GetCurrentSubStat(CharacterEnums.CharacterSubStats.PER);


        HPItem.SetBonusAmount(hp - curHp);
        AtkItem.SetBonusAmount(atk - curAtk);
        PerceptionItem.SetBonusAmount(per - curPer);
        // Percentage deltas are formatted to at most one decimal. A gain of 0.5 shows as "0.5%"
        // and a gain of 3 as "3%".
        CritChanceItem.SetBonusAmount((critChance - curCritChance).ToString("0.#") + "%");
        SpiritItem.SetBonusAmount(spirit - curSpirit);
        CritDamageItem.SetBonusAmount((critDamage - curCritDamage).ToString("0.#") + "%");
        AccItem.SetBonusAmount((acc - curAcc).ToString("0.#") + "%");
        DefItem.SetBonusAmount((def - curDef).ToString("0.#") + "%");
        EvaItem.SetBonusAmount((eva - curEva).ToString("0.#") + "%");
        SpdItem.SetBonusAmount(spd - curSpd);
        MovItem.SetBonusAmount(mov - curMov);
    }

    /// <summary>
    /// Equals AttributePointsAvailable minus the pending points. Available is reduced only on exit.
    /// </summary>
    public int RemainingPoints()
    {
        return CurrentCharacter.AttributePointsAvailable - ChosenToLevelUp.Count;
    }

    /// <summary>
    /// Hands the "Move" input registered in OnEnable to the scroll list, and returns its handled
    /// result.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        return AttributesScrollRect.HandleInput(action, inputValue);
    }

    /// <summary>
    /// A locked skill prompts for unlocking only when a free slot exists. Otherwise, including for
    /// a locked skill with no slot free, the ability tree opens directly.
    /// </summary>
    public void OnAbilitySelected(PlayerSkill skill)
    {
        if (!skill.IsUnlocked && Mathf.Max(0, CurrentCharacter.NumPotentialCombatAbilities - CurrentCharacter.NumAbilitiesUnlocked) > 0)
        {
            GenPop pop = PopupManager.Instance.SpawnGenPopWithHeader("Unlock Ability?", "Do you want to unlock " + skill.Name + "?", 550);
            pop.AddCancelButton();
            pop.AddButton("Unlock Ability", () =>
            {
                FModSounds.Instance.PlayOneShot(FModEvents.EnterDungeonClick);
                skill.IsUnlocked = true;
                // This check runs after IsUnlocked has been set. When it fails, the skill is
                // unlocked but not put to use in combat.
                if (CurrentCharacter.NumAbilitiesUnlocked <= 4)
                {
                    skill.IsBeingUsedForCombat = true;
                }
                // Rebuilding the lists updates the icons and the rank text. Unlocking does not
                // change CurSkillSelected.
                BuildLists();
                pop.Shutdown();
            });
            pop.AddButton("View Ability Tree",()=>
            {
                ShowSkillTree(skill);
                pop.Shutdown();
            });
            pop.Show(true);
            return;
        }
        ShowSkillTree(skill);
    }

    /// <summary>
    /// The upgrade screen is placed under the object tagged "Canvas" and given this screen as its
    /// helper, so it can call AbilityUpgraded. Recording CurSkillSelected here is what gives
    /// NextAbility and PrevAbility a starting point.
    /// </summary>
    private void ShowSkillTree(PlayerSkill skill)
    {
        UpgradeScreen = Instantiate(AbilityUpgradeScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
        UpgradeScreen.GetComponent<AbilityIconHelper>().SetAbility(CurrentCharacter, skill, this);
        CurSkillSelected = skill;
    }

    public PlayerBaseClass GetCurrentCharacter()
    {
        return CurrentCharacter;
    }

    /// <summary>
    /// Shows the tooltip, which Awake set up as a non-combat tooltip, for the hovered skill.
    /// </summary>
    public void MouseOver(PlayerSkill skill)
    {
        AbilityTooltip.gameObject.SetActive(true);
        AbilityTooltip.SetSkill(skill);
    }

    /// <summary>
    /// The upgrade screen calls this after an upgrade, so the icons and the rank text show the new
    /// state.
    /// </summary>
    public void AbilityUpgraded(PlayerSkill skill)
    {
        BuildLists();
    }

    public void SetAbility(BaseClass character, PlayerSkill skill, AbilityIconHelper screen)
    {
        
    }

    public void RefreshScreen()
    { 
        
    }

    /// <summary>
    /// Hides the tooltip again.
    /// </summary>
    public void MouseExit(PlayerSkill skill)
    {
        AbilityTooltip.gameObject.SetActive(false);
    }

    #endregion
}
