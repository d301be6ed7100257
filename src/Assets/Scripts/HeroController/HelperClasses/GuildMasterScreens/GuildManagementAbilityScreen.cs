/*
 * Shows one roster character's combat abilities: a row of ability icons, a detail tooltip and
 * augment text for the previewed skill, the class passive, and an equipped-count and
 * upgrade-points line. SetCharacter must run after the screen is created, because it sets
 * CurrentCharacter and Roster, which nearly every other member dereferences, and it builds the
 * icons and hints. Every way out (closing, tab switches, character switches) is blocked by an
 * alert unless the activated skill count equals NumActiveAbilitiesRequired. Clicking an ability
 * either offers to unlock it, or opens a GuildCharacterAbilityUpgradesScreen that is handed this
 * screen as its AbilityIconHelper. AbilityUpgraded and RefreshScreen then redraw the icons or the
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;

public class GuildManagementAbilityScreen : BaseGuildManagementScreen, AbilityIconHelper
{
    [SerializeField] private TextMeshProUGUI Header;
    [SerializeField] private TextMeshProUGUI DescriptionHeader;
    [SerializeField] private TextMeshProUGUI UpgradePoints;
    
    [SerializeField] private TextMeshProUGUI AugmentsHeader;
    [SerializeField] private TextMeshProUGUI AugmentsText;

    [SerializeField] private GuildMemberRosterCard RosterCard;
    /// <summary>
    /// Large preview of the skill the pointer or controller is currently on. CurrentSkillUi shows
    /// the same skill's tooltip.
    /// </summary>
    [SerializeField] private AbilityIcon SelectedSkillArt;

    [SerializeField] private AbilityToolTipUi CurrentSkillUi;

    [SerializeField] private GameObject AbilityUpgradeScreenPrefab;

    [SerializeField] private TextMeshProUGUI Passive;

    /// <summary>
    /// NextAbility and PrevAbility assume at least six entries here. BuildLists needs
    /// GetPlayerSkills to return at least as many skills as there are icons.
    /// </summary>
    [SerializeField] private AbilityIcon[] Icons;

    [SerializeField] private GameObject ChangeCharacterContainer;
    
    /// <summary>
    /// Holds the list the character was picked from. Prev/next cycling and the hand-off to the gear
    /// and details screens use it.
    /// </summary>
    private IList<BaseClass> Roster;
    public PlayerBaseClass CurrentCharacter;
    private bool usingController;

    public void Awake()
    {
        CurrentSkillUi.IsCombatTooltip = false;
        Header.SetText(I2.Loc.ScriptLocalization.tio_GuildMngmntHeader);
        DescriptionHeader.SetText(I2.Loc.ScriptLocalization.tio_GuildMngmntDesc);
        // The preview icon reports hover and click events back to this screen, just like the icons
        // in the row.
        SelectedSkillArt.Screen = this;
        
        usingController = TioInputManager.UsingController;
        
        // set the correct tab
        Tabs.SetTabSelected(2);
    }

    /// <summary>
    /// Rebuilds the hint bar from the current mode. Scout and Customize hints appear only on the
    /// world map, which matches the condition HandleInput checks for "Customize". Character-cycling
    /// hints appear only when a roster with at least one member is set and the screen is not in
    /// minimal mode.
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
                Hints.Add(new HintObject("ScoutDungeon", "Add/Remove Ability"));
                Hints.Add(new HintObject("Customize", "Customize"));
            }

            if (Roster != null && Roster.Count > 0)
            {
                Hints.Add(new HintObject("PrevCharacter", "Previous"));
                Hints.Add(new HintObject("NextCharacter", "Next"));
            }
        }
        
        
        Hints.Add(new HintObject("Cancel", "Close"));

        UpdateHints();
    }

    /// <summary>
    /// Steps to the previous roster member and wraps around. With 3 members and the current one at
    /// index 0, curIndex is -1, so Roster[2] is chosen. A roster of one does nothing.
    /// </summary>
    public void OnPrevCharacter()
    {
        if (Roster.Count > 1)
        {
            int curIndex = Roster.IndexOf(CurrentCharacter)-1;
            SetCharacter(Roster, curIndex < 0 ? Roster[Roster.Count-1] : Roster[curIndex]);
        }
    }

    /// <summary>
    /// Steps to the next member and wraps around. With 3 members and the current one at index 2,
    /// curIndex is 3, which is at least Count, so Roster[0] is chosen.
    /// </summary>
    public void OnNextCharacter()
    {
        if (Roster.Count > 1)
        {
            int curIndex = Roster.IndexOf(CurrentCharacter) + 1;
            SetCharacter(Roster, curIndex >= Roster.Count ? Roster[0] : Roster[curIndex]);
        }
    }

    /// <summary>
    /// This is an exact equality check, so having more activated skills than required blocks
    /// leaving just as having too few does.
    /// </summary>
    private bool HasRequiredAbilitiesActive => CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count == CurrentCharacter.NumActiveAbilitiesRequired;

    /// <summary>
    /// If the requirement is unmet, an alert is shown and the screen stays open. Otherwise, the
    /// screen returns to the owning management screen's roster view if one is set, or destroys
    /// itself.
    /// </summary>
    protected override void OnCloseButton()
    {
        if (!HasRequiredAbilitiesActive)
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Alert",
                "You need to have " + CurrentCharacter.NumActiveAbilitiesRequired + " abilities active before you can resume.",
                true);
            pop.AddOkButton();
            pop.Show(true);
            return;
        }

        if (GuildManagementUiScreen != null)
        {
            GuildManagementUiScreen.OnRoster();
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// Finds the icon whose skill matches the tooltip's skill and moves to the next icon, wrapping
    /// from 5 to 0. If several icons hold that skill, the last match wins. If none matches, nothing
    /// happens. The preview is updated without a hover sound.
    /// </summary>
    public void NextAbility()
    {
        PlayerSkill nextAbility = null;
        for (int i = 0; i < 6; i++)
        {
            if (CurrentSkillUi.Skill == Icons[i].CurSkill)
            {
                
                if (i == 5)
                {
                    nextAbility = Icons[0].CurSkill;
                }
                else
                {
                    nextAbility = Icons[i + 1].CurSkill;
                }
            }
        }

        if(nextAbility != null)
        {
            OnAbilitySelected(nextAbility);
            MouseOver(nextAbility, false);
        }
    }

    /// <summary>
    /// Mirror of NextAbility: moves to the previous icon and wraps from 0 to 5.
    /// </summary>
    public void PrevAbility()
    {
        PlayerSkill prevAbility = null;
        for (int i = 0; i < 6; i++)
        {
            if (CurrentSkillUi.Skill == Icons[i].CurSkill)
            {
                if (i == 0)
                {
                    prevAbility = Icons[5].CurSkill;
                }
                else
                {
                    prevAbility = Icons[i - 1].CurSkill;
                }
            }
        }
        
        if(prevAbility != null)
        {
            OnAbilitySelected(prevAbility);
            MouseOver(prevAbility, false);
        }
    }
    

    /// <summary>
    /// Entry point after instantiation. It stores the character as a PlayerBaseClass along with its
    /// roster, then fills the passive icon, the icons and the hints. The switch-character controls
    /// are hidden when there is no roster, only one member, or minimal mode is on. Nothing here
    /// shows them again.
    /// </summary>
    public void SetCharacter(IList<BaseClass> roster, BaseClass character)
    {
        RosterCard.SetCharacter(character, this);

        CurrentCharacter = character as PlayerBaseClass;
        Roster = roster;

        
        // The passive tooltip set here is overwritten by RefreshText during BuildLists.
        Passive.SetText(character.ClassIcon);
        Passive.GetComponent<UiElementWithTooltip>().SetTooltip(character.ClassDescription + "\n\n" + character.PassiveDescription);
        
        BuildLists();
        
        if (roster == null || roster.Count == 1 || MinimalMode)
        {
            ChangeCharacterContainer.SetActive(false);
        }
        
        SetHints();
    }

    public void Update()
    {
        usingController = TioInputManager.UsingController;
    }

    /// <summary>
    /// Only registers inputs and updates the hint bar. The icons and the screen-specific hints come
    /// from SetCharacter.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveVert", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Customize", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevCharacter", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextCharacter", HandleInput, this));

        HasSoloFocus = true;
        UpdateHints();
        TioInputManager.Instance.SetReticleVisible(false);     
    }

    public void MouseOver(PlayerSkill skill)
    {
        MouseOver(skill, true);
    }
    
    /// <summary>
    /// Updates the preview icon, the tooltip and the augments text for a skill. The one-argument
    /// overload always plays the hover sound, while keyboard and controller paths pass false.
    /// </summary>
    public void MouseOver(PlayerSkill skill, bool playHoverSound)
    {
        if (playHoverSound)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.HoverOverTile);
        }
        
        SelectedSkillArt.SetSkill(skill, false, false);
        CurrentSkillUi.FullTooltipInfo = false;
        CurrentSkillUi.SetSkill(skill);

        AugmentsHeader.SetText(LocalizationManager.GetTranslation("tio_AbilityScreenAugmentHeader"));
        
        // Upgrade text of four characters or fewer is treated as empty and replaced by the
        // localized "none" text.
        if (skill.UpgradeData.GetTooltipString().Length > 4)
        {
            AugmentsText.SetText(skill.UpgradeData.GetTooltipString());    
        }
        else
        {
            AugmentsText.SetText(LocalizationManager.GetTranslation("tio_None"));    
        }
        
        // Forces the canvases to rebuild their layout now, so the resized tooltip and augment text
        // are laid out in this frame.
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Assigns skills to the icons by index and flags them with showNewUnlock whenever the
    /// character has fewer abilities unlocked than NumPotentialCombatAbilities. It then previews
    /// element 1 of GetSkills (not GetPlayerSkills), with a hover sound only outside minimal mode,
    /// and refreshes the text.
    /// </summary>
    private void BuildLists()
    {
        var skills = CurrentCharacter.GetPlayerSkills();
        var showNewUnlock = CurrentCharacter.NumPotentialCombatAbilities - CurrentCharacter.NumAbilitiesUnlocked > 0;
        for (int i = 0; i < Icons.Length; i++)
        {
            Icons[i].Screen = this;
            Icons[i].SetSkill(skills[i], true, showNewUnlock);
        }
        MouseOver(CurrentCharacter.GetSkills()[1] as PlayerSkill, !MinimalMode);
        RefreshText();
    }

    /// <summary>
    /// A locked skill offers an unlock popup only while NumPotentialCombatAbilities exceeds
    /// NumAbilitiesUnlocked. In every other case, the click opens the skill tree directly.
    /// </summary>
    public void OnAbilitySelected(PlayerSkill skill)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        
        var numLearnableSkills = CurrentCharacter.NumPotentialCombatAbilities - CurrentCharacter.NumAbilitiesUnlocked;
        if (!skill.IsUnlocked && Mathf.Max(0, numLearnableSkills) > 0)
        {
            var pop = PopupManager.Instance.SpawnGenPopWithHeader("Unlock Ability?",
                "Do you want to unlock " + skill.Name + "?", 550);

            pop.AddCancelButton();
            pop.AddButton("Unlock Ability", () =>
            {
                FModSounds.Instance.PlayOneShot(FModEvents.EnterDungeonClick);
                
                skill.IsUnlocked = true;

                // Whether the new skill is also put into combat use depends on
                // NumAbilitiesUnlocked being at most 4 at this point.
                if (CurrentCharacter.NumAbilitiesUnlocked <= 4)
                {
                    skill.IsBeingUsedForCombat = true;
                }
                
                // Rebuilding after unlocking clears the new-unlock flags once no learnable slots
                // remain, and resets the preview to the default skill.
                BuildLists();
                pop.Shutdown();
            });
            pop.AddButton("View Ability Tree", () =>
            {
                ShowSkillTree(skill);
                pop.Shutdown();
            });
            pop.Show(true);
        }
        else
        {
            ShowSkillTree(skill);
        }
    }

    /// <summary>
    /// The tree screen is parented to the object tagged "Canvas" rather than to this screen's
    /// parent, and it receives this screen as its helper.
    /// </summary>
    private void ShowSkillTree(PlayerSkill skill)
    {
        var obj = Instantiate(AbilityUpgradeScreenPrefab,
            GameObject.FindGameObjectWithTag("Canvas").transform);
        var upgradesScreen = obj.GetComponent<GuildCharacterAbilityUpgradesScreen>();
        upgradesScreen.SetAbility(CurrentCharacter, skill, this);
    }

    /// <summary>
    /// Redraws the icons and the text like BuildLists, but leaves the previewed skill and its
    /// tooltip as they are.
    /// </summary>
    public void AbilityUpgraded(PlayerSkill skill)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.EnterDungeonClick);
        RefreshText();
        
        var showNewUnlock = CurrentCharacter.NumPotentialCombatAbilities - CurrentCharacter.NumAbilitiesUnlocked > 0;
        var skills = CurrentCharacter.GetPlayerSkills();
        for (int i = 0; i < Icons.Length; i++)
        {
            Icons[i].Screen = this;
            Icons[i].SetSkill(skills[i], true, showNewUnlock);
        }
    }

    private void RefreshText()
    {
        var numLearnableSkills = CurrentCharacter.NumPotentialCombatAbilities - CurrentCharacter.NumAbilitiesUnlocked;
        if (Mathf.Max(0, numLearnableSkills) > 0)
        {
            Passive.GetComponent<UiElementWithTooltip>().SetTooltip(
                "New ability unlocked! Select a new one to unlock it.\n\n" + CurrentCharacter.ClassDescription + "\n\n" +
                CurrentCharacter.PassiveDescription);
        }
        else
        {
            Passive.GetComponent<UiElementWithTooltip>().SetTooltip(CurrentCharacter.PassiveDescription);
        }

        // Inside a dungeon and outside a city, the line explains that active abilities are locked
        // and shows only the points. Otherwise it reads, for example, "3/4 Abilities Equipped |
        // Upgrade Points : 2".
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity)
        {
            UpgradePoints.SetText("Cannot change active abilities during missions | Ability Points Available: " + CurrentCharacter.AbilityUpgradePoints);
        }
        else
        {
            UpgradePoints.SetText(
                CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count + "/" + CurrentCharacter.NumActiveAbilitiesRequired + 
                " Abilities Equipped | Upgrade Points : " + CurrentCharacter.AbilityUpgradePoints);
        }
    }

    private bool FocusingOnLeft = true;
    
    
    /// <summary>
    /// Returns true only for a "Customize" press outside minimal mode and for a "Confirm" press.
    /// Character switching and Customize do nothing in minimal mode, and Customize acts only on the
    /// world map. PrevTab is gated by the active-ability count before it opens the gear screen.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        bool value = false;

        if (!value)
        {
            switch (action)
            {                
                case "PrevCharacter":
                    if (inputValue.AsBool && !MinimalMode)
                    {
                        if (CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count !=
                            CurrentCharacter.NumActiveAbilitiesRequired)
                        {
                            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Alert",
                                "You need to have " + CurrentCharacter.NumActiveAbilitiesRequired +
                                " abilities active before you can resume.",
                                true);
                            pop.AddOkButton();
                            pop.Show(true);
                        }
                        else
                        {
                            OnPrevCharacter();
                        }
                    }
                    break;
                case "NextCharacter":
                    if (inputValue.AsBool && !MinimalMode)
                    {
                        if (CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count !=
                            CurrentCharacter.NumActiveAbilitiesRequired)
                        {
                            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Alert",
                                "You need to have " + CurrentCharacter.NumActiveAbilitiesRequired +
                                " abilities active before you can resume.",
                                true);
                            pop.AddOkButton();
                            pop.Show(true);
                        }
                        else
                        {
                            OnNextCharacter();
                        }
                    }
                    break;
                case "Customize":
                    if (inputValue.AsBool && !MinimalMode)
                    {
                        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
                        {
                            if (CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count !=
                                CurrentCharacter.NumActiveAbilitiesRequired)
                            {
                                GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Alert", "You need to have " + CurrentCharacter.NumActiveAbilitiesRequired + " abilities active before you do that.", true);
                                pop.AddOkButton();
                                pop.Show(true);
                            }
                            else
                            {
                                GuildManager.Instance.ShowCharacterCustomizer(RosterCard.Character);
                            }
                            
                        }

                        value = true;
                    }
                    break;
                case "PrevTab":
                    if (inputValue.AsBool)
                    {
                        if (CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count !=
                            CurrentCharacter.NumActiveAbilitiesRequired)
                        {
                            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Alert",
                                "You need to have 4 abilities active before you can resume.",
                                true);
                            pop.AddOkButton();
                            pop.Show(true);
                        }
                        else
                        {
                            // The current character, roster and both mode flags are handed to the
                            // gear screen before this one is destroyed.
                            GuildManager.Instance.GoToGearScreen(transform.parent, RosterCard.Character, Roster, IsRestrictiveMode, MinimalMode);
                            Destroy(gameObject);
                        }
                    }
                    break;
                case "Confirm":
                    if (inputValue.AsBool)
                    {
                        value = true;
                    }
                    break;
                default:
                    break;
            }            
        }

        return value;
    }

    /// <summary>
    /// Same gate as OnGearTab, but it opens the details screen with the same character, roster and
    /// mode flags.
    /// </summary>
    public void OnDetailsTab()
    {
        if (CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count !=
            CurrentCharacter.NumActiveAbilitiesRequired)
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Alert",
                "You need to have " + CurrentCharacter.NumActiveAbilitiesRequired +
                " abilities active before you can resume.",
                true);
            pop.AddOkButton();
            pop.Show(true);
        }
        else
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
            GuildManager.Instance.GoToDetailsScreen(transform.parent, RosterCard.Character, Roster, IsRestrictiveMode, MinimalMode);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs the normal close first. If the requirement is unmet, the alert from OnCloseButton is
    /// all that happens. Otherwise, a fresh ability screen for the same character is opened under
    /// the same parent. The destroyed screen's transform is still readable here because Unity
    /// defers Destroy to the end of the frame.
    /// </summary>
    public override void RefreshPage()
    {
        OnCloseButton();
        if (!HasRequiredAbilitiesActive)
        {
            return;
        }
        GuildManager.Instance.GoToAbilityScreen(transform.parent, CurrentCharacter, Roster, IsRestrictiveMode, MinimalMode);
    }

    /// <summary>
    /// After the base applies the mode, the roster card's edit button is hidden.
    /// </summary>
    public override void SetRestrictiveMode(bool minimalMode)
    {
        base.SetRestrictiveMode(minimalMode);
        RosterCard.SetEditButtonVisibility(false);
    }
    
    protected override void OnDisable()
    {
        // GetCombatActiveSkills(true) is called on the current character every time the screen is
        // disabled, before the base teardown runs.
        CurrentCharacter.GetCombatActiveSkills(true);
        base.OnDisable();
    }

    public void OnGearTab()
    {
        if (CurrentCharacter.GetPlayerSkillsCurrentlyActivated().Count !=
            CurrentCharacter.NumActiveAbilitiesRequired)
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Alert",
                "You need to have " + CurrentCharacter.NumActiveAbilitiesRequired +
                " abilities active before you can resume.",
                true);
            pop.AddOkButton();
            pop.Show(true);
        }
        else
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
            GuildManager.Instance.GoToGearScreen(transform.parent, RosterCard.Character, Roster, IsRestrictiveMode, MinimalMode);
            Destroy(gameObject);
        }
    }

    public PlayerBaseClass GetCurrentCharacter()
    {
        return CurrentCharacter;
    }

    public void SetAbility(BaseClass character, PlayerSkill skill, AbilityIconHelper screen)
    {
    }

    public void RefreshScreen()
    {
        RefreshText();
    }

    public void MouseExit(PlayerSkill skill)
    {
        
    }
}
