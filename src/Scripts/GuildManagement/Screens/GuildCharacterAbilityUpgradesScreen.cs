/*
 * Lets the player spend a character's upgrade points on one ability's upgrade tree and take them
 * back again. SetAbility links the ability icon and the twelve tier items to this screen, fills
 * each item from the skill's upgrade data, and refreshes the text, hints and revert-all button.
 * Each unlock is applied to the character at once and also recorded in JustUpgraded, which works
 * as the undo list. Undo reverts the recorded entries, while apply, or switching abilities through
 * the confirm popup, only clears the list. Closing with pending entries asks for confirmation
 * first, and RevertAll refunds every unlocked upgrade on all of the character's skills for gold.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements AbilityIconHelper so it can be assigned as the Screen of its own AbilityIcon in
/// SetAbility.
/// </summary>
public class GuildCharacterAbilityUpgradesScreen : InputHandlerBase, AbilityIconHelper
{
    [SerializeField] private TextMeshProUGUI Header;
    [SerializeField] private TextMeshProUGUI PointsAvailableText;
    [SerializeField] private TextMeshProUGUI AbilityDescription;
    [SerializeField] private AbilityIcon AbilityIcon;
    
    [SerializeField] private GameObject ApplyButton;
    [SerializeField] private GameObject UndoButton;
    [SerializeField] private GameObject RevertAllButton;

    /// <summary>
    /// Tier items are named TierN_index: tiers 0 and 3 have two slots and tiers 1 and 2 have four,
    /// and SetAbility fills each one from UpgradeData.GetUpgrade(tier, index).
    /// </summary>
    [SerializeField] private AbilityUpgradeScreenItem Tier0_0;
    [SerializeField] private AbilityUpgradeScreenItem Tier0_1;
    
    [SerializeField] private AbilityUpgradeScreenItem Tier1_0;
    [SerializeField] private AbilityUpgradeScreenItem Tier1_1;
    [SerializeField] private AbilityUpgradeScreenItem Tier1_2;
    [SerializeField] private AbilityUpgradeScreenItem Tier1_3;
    
    [SerializeField] private AbilityUpgradeScreenItem Tier2_0;
    [SerializeField] private AbilityUpgradeScreenItem Tier2_1;
    [SerializeField] private AbilityUpgradeScreenItem Tier2_2;
    [SerializeField] private AbilityUpgradeScreenItem Tier2_3;
    
    [SerializeField] private AbilityUpgradeScreenItem Tier3_0;
    [SerializeField] private AbilityUpgradeScreenItem Tier3_1;

    public PlayerSkill Ability;
    public BaseClass Character;

    /// <summary>
    /// The screen that opened this one. It is told through AbilityUpgraded after every unlock or
    /// revert, and it is asked to move to the next or previous ability.
    /// </summary>
    private AbilityIconHelper PrevScreen;
    
    /// <summary>
    /// Call this right after the screen is created, because every other method reads the Ability,
    /// Character and PrevScreen values that are set here.
    /// </summary>
    public void SetAbility(BaseClass character, PlayerSkill skill, AbilityIconHelper screen)
    {
        PrevScreen = screen;
        Character = character;
        
        Ability = skill;
        
        AbilityIcon.Screen = this;
        AbilityIcon.SetSkill(skill);

        Tier0_0.Screen = this;
        Tier0_1.Screen = this;
        Tier1_0.Screen = this;
        Tier1_1.Screen = this;
        Tier1_2.Screen = this;
        Tier1_3.Screen = this;
        Tier2_0.Screen = this;
        Tier2_1.Screen = this;
        Tier2_2.Screen = this;
        Tier2_3.Screen = this;
        Tier3_0.Screen = this;
        Tier3_1.Screen = this;
        
        Tier0_0.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(0, 0));
        Tier0_1.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(0, 1));
        Tier1_0.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(1, 0));
        Tier1_1.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(1, 1));
        Tier1_2.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(1, 2));
        Tier1_3.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(1, 3));
        Tier2_0.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(2, 0));
        Tier2_1.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(2, 1));
        Tier2_2.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(2, 2));
        Tier2_3.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(2, 3));
        Tier3_0.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(3, 0));
        Tier3_1.SetAbilityUpgrade(skill.UpgradeData.GetUpgrade(3, 1));

        Header.SetText(LocalizationManager.GetTranslation("tio_AbilityUpgradeHeader", skill.Name));
        AbilityDescription.SetText(skill.BasicDescription);
        
        UpdateText();
        DoHints();
        
        ShowOrHideRevertButton();
        
        // Forces a layout pass now, so the texts and items set above are sized before the next
        // frame.
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Can only hide the revert-all button, never show it. The button is hidden when the character
    /// is not in the guild roster, when the world state is the world map, or when none of the
    /// character's skills has an unlocked upgrade; otherwise it keeps its current state.
    /// </summary>
    private void ShowOrHideRevertButton()
    {
        if (GuildManager.Instance.GetRoster().Contains(Character))
        {
            int numUnlocked = 0;
            foreach (PlayerSkill skill in (Character as PlayerBaseClass).GetPlayerSkills())
            {
                foreach (KeyValuePair<string, AbilityUpgradeTierObject> upgrades in skill.UpgradeData.AllUpgrades)
                {
                    if (upgrades.Value.IsUnlocked)
                    {
                        numUnlocked++;
                    }
                }
            }

            if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP || numUnlocked == 0)
            {
                RevertAllButton.SetActive(false);
            }
        }
        else
        {
            RevertAllButton.SetActive(false);
        }
    }

    public void NextAbility()
    {
        
    }

    public void PrevAbility()
    {
    }

    /// <summary>
    /// A refund costs 50 gold per unlocked upgrade across every skill of the character. For
    /// example, 3 unlocked upgrades cost 150 gold, and with less gold than that only a notice is
    /// shown.
    /// </summary>
    public void RevertAll()
    {
        int numUpgrades = 0;
        foreach (PlayerSkill skill in (Character as PlayerBaseClass).GetPlayerSkills())
        {
            foreach (KeyValuePair<string, AbilityUpgradeTierObject> upgrades in skill.UpgradeData.AllUpgrades)
            {
                if (upgrades.Value.IsUnlocked)
                {
                    numUpgrades++;
                }
            }
        }
        
        if (GuildManager.Instance.Gold < numUpgrades*50)
        {
            GenPop pop = PopupManager.Instance.SpawnGenPop("Insufficient Funds", "In order to refund all upgrade points you will need " + numUpgrades*50 + Utility.CoinAbbrev + ".");
            pop.AddOkButton();
            pop.Show();
            return;
        }
        
        GenPop refundPop = PopupManager.Instance.SpawnGenPop("Revert All Upgrades?", "This will revert all upgrades for ALL abilities and cost 50" + Utility.CoinAbbrev + " per upgrade. Are you sure you spend " + numUpgrades*50 + Utility.CoinAbbrev + " to refund all spent upgrade points?");
        // The lambda captures numUpgrades from when the popup opened, so the gold taken matches
        // the amount quoted in the message.
        refundPop.AddButton("Revert Upgrades", () =>

        {
            foreach (PlayerSkill skill in (Character as PlayerBaseClass).GetPlayerSkills())
            {
                foreach (KeyValuePair<string, AbilityUpgradeTierObject> upgrades in skill.UpgradeData.AllUpgrades)
                {
                    if (upgrades.Value.IsUnlocked)
                    {
                        upgrades.Value.IsUnlocked = false;
                        // Each reverted upgrade gives back one upgrade point.
                        Character.AbilityUpgradePoints++;
                    }
                }
            }
            GuildManager.Instance.ModifyGold(-numUpgrades*50, GuildManager.GoldOriginType.GuildCouncil);
            
            // OnClose either destroys the screen or, if JustUpgraded still holds entries, asks for
            // confirmation first.
            OnClose();
            refundPop.Shutdown();
        });
        refundPop.AddCancelButton();
        refundPop.Show();
    }

    /// <summary>
    /// When JustUpgraded has entries, Apply runs OnApplyButton, which empties the list and calls
    /// back here, so the second pass destroys the screen. Cancel only dismisses the popup and
    /// leaves the screen open.
    /// </summary>
    public void OnClose()
    {
        if (JustUpgraded.Count > 0)
        {
            GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Confirm Upgrades", "Do you want to apply your upgrades and exit?");
            pop.AddButton("Apply Upgrades", () =>
            {
                OnApplyButton();
                pop.Shutdown();
            });
            pop.AddCancelButton(() => { pop.Shutdown(); });
            pop.Show();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private bool usingController;
    public void Awake()

    {
        usingController = TioInputManager.UsingController;
    }

    /// <summary>
    /// Upgrades are already applied to the character when they are unlocked, so applying only
    /// discards the undo record before closing.
    /// </summary>
    public void OnApplyButton()
    {
        JustUpgraded = new List<AbilityUpgradeTierObject>();
        OnClose();
    }

    /// <summary>
    /// Each pass reverts the newest entry, and RevertUnlockAbility removes at least that entry, so
    /// the loop ends once the list is empty. For example, [A, B] reverts B and then A.
    /// </summary>
    public void OnUndoButton()
    {
        while (JustUpgraded.Count > 0)
        {
            RevertUnlockAbility(JustUpgraded[JustUpgraded.Count - 1]);
        }
        
        ShowOrHideRevertButton();
    }

    /// <summary>
    /// Upgrades unlocked since the screen opened or since the last apply, kept in unlock order.
    /// </summary>
    public List<AbilityUpgradeTierObject> JustUpgraded = new List<AbilityUpgradeTierObject>();

    /// <summary>
    /// Rebuilds the hint bar from scratch and toggles the Undo and Apply buttons. It reruns after
    /// every unlock and revert so both match AbilityUpgradePoints and JustUpgraded.
    /// </summary>
    private void DoHints()
    {
        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Move", "Navigate"));
        Hints.Add(new HintObject("PrevCharacter", "Previous Ability"));
        Hints.Add(new HintObject("NextCharacter", "Next Ability"));
        if (Character.AbilityUpgradePoints > 0)
        {
            Hints.Add(new HintObject("Confirm", "Unlock"));
        }

        if (JustUpgraded.Count > 0)
        {

            Hints.Add(new HintObject("ScoutDungeon", "Undo Upgrades"));
            UndoButton.gameObject.SetActive(true);
            ApplyButton.gameObject.SetActive(true);
        }
        else
        {
            UndoButton.gameObject.SetActive(false);
            ApplyButton.gameObject.SetActive(false);
        }
        Hints.Add(new HintObject("Cancel", "Close"));
        
        UpdateHints();
    }

    /// <summary>
    /// Tier 2 and higher only shows a notice. Lower tiers are applied only while fewer than 6
    /// upgrades of this ability are unlocked; at that limit the call only refreshes the hints.
    /// </summary>
    public void UnlockedAbility(AbilityUpgradeTierObject upgrade)
    {
        if (upgrade.Tier >= 2)
        {
            GenPop pop = PopupManager.Instance.SpawnGenPop("Not Available", "Tier 2 and above ability upgrades coming in future builds.");
            pop.AddOkButton();
            pop.Show();
        }
        else
        {
            if (NumUnlocked() <6)
            {
                Character.UpgradeAbility(Ability, upgrade.Tier, upgrade.Index);
                UpdateText();
                PrevScreen.AbilityUpgraded(Ability);
                JustUpgraded.Add(upgrade);
                // Hidden as soon as an unlock is pending, so revert-all is not offered while undo
                // entries exist.
                RevertAllButton.SetActive(false);
            }
        }



        DoHints();
    }

    /// <summary>
    /// Asks every tier item to recompute its locked state, so the items reflect the unlocks that
    /// remain after a revert.
    /// </summary>
    private void ValidateScreen()
    {
        Tier0_0.UpdateLockedStatus();
        Tier0_1.UpdateLockedStatus();
        
        Tier1_0.UpdateLockedStatus();
        Tier1_1.UpdateLockedStatus();
        Tier1_2.UpdateLockedStatus();
        Tier1_3.UpdateLockedStatus();
        
        Tier2_0.UpdateLockedStatus();
        Tier2_1.UpdateLockedStatus();
        Tier2_2.UpdateLockedStatus();
        Tier2_3.UpdateLockedStatus();
        
        Tier3_0.UpdateLockedStatus();
        Tier3_1.UpdateLockedStatus();
    }

    /// <summary>
    /// Reverts this upgrade, then recursively reverts any of its NextNodes that are also in
    /// JustUpgraded, then drops it from the list. For example, with [A, B] and B among A's
    /// NextNodes, reverting A also reverts B and empties the list. Upgrades unlocked before the
    /// screen opened are left alone.
    /// </summary>
    public void RevertUnlockAbility(AbilityUpgradeTierObject upgrade)
    {
        Character.RevertUpgradeAbility(Ability, upgrade.Tier, upgrade.Index);
        UpdateText();
        PrevScreen.AbilityUpgraded(Ability);

        for (int i = 0; i < upgrade.NextNodes.Count; i++)
        {
            if (JustUpgraded.Contains(upgrade.NextNodes[i]))
            {
                RevertUnlockAbility(upgrade.NextNodes[i]);
            }
        }

        JustUpgraded.Remove(upgrade);
        ValidateScreen();
        DoHints();
    }

    /// <summary>
    /// Counts unlocked upgrades of the displayed ability only; this is the number held against the
    /// limit of 6.
    /// </summary>
    private float NumUnlocked()
    {
        int numUnlocked = 0;
        foreach (KeyValuePair<string, AbilityUpgradeTierObject> upgrades in Ability.UpgradeData.AllUpgrades)
        {
            if (upgrades.Value.IsUnlocked)
            {
                numUnlocked++;
            }
        }

        return numUnlocked;
    }
    
    private void UpdateText()
    {
        // For example, 3 unlocked upgrades give "Ability Limit: 3/6", appended after the localized
        // points-available text.
        string abilityLimit = "Ability Limit: "  + NumUnlocked() + "/6";
        PointsAvailableText.SetText(LocalizationManager.GetTranslation("tio_CharacterUpgradePointsAvailable_X", Character.AbilityUpgradePoints.ToString()) + " | " + abilityLimit);
    }

    public void Update()
    {
        usingController = TioInputManager.UsingController;
    }

    /// <summary>
    /// Registers the actions routed to HandleInput and takes solo input focus.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm Action", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevCharacter", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextCharacter", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("ScoutDungeon", HandleInput, this));
        HasSoloFocus = true;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// With no pending upgrades it closes and moves straight to the next ability. Otherwise the
    /// popup's Apply clears the undo list first, so the OnClose that follows destroys the screen
    /// without asking again.
    /// </summary>
    public void OnNextButton()
    {
        if (JustUpgraded.Count==0)
        {
            OnClose();
            PrevScreen.NextAbility();
            return;
        }
        GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Confirm Upgrades", "Do you want to apply your upgrades and change abilities?");
        pop.AddButton("Apply Upgrades", () =>
        {
            JustUpgraded = new List<AbilityUpgradeTierObject>();
            PrevScreen.NextAbility();
            OnClose();
            pop.Shutdown();
        });
        pop.AddCancelButton(() => { pop.Shutdown(); });
        pop.Show();
    }

    /// <summary>
    /// Follows the same flow as OnNextButton, but moves to the previous ability.
    /// </summary>
    public void OnPreviousButton()
    {
        if (JustUpgraded.Count==0)
        {
            PrevScreen.PrevAbility();
            OnClose();
            return;
        }
        
        GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Confirm Upgrades", "Do you want to apply your upgrades and change abilities?");
        pop.AddButton("Apply Upgrades", () =>
        {
            JustUpgraded = new List<AbilityUpgradeTierObject>();
            PrevScreen.PrevAbility();
            OnClose();
            pop.Shutdown();
        });
        pop.AddCancelButton(() => { pop.Shutdown(); });
        pop.Show();
    }

    
    /// <summary>
    /// Next and Prev switch abilities without marking the input as used. Confirm is only marked as
    /// used, while ScoutDungeon (undo) and Cancel (close) both act and mark it used. Inputs whose
    /// AsBool is false do nothing.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        bool used = false;
        switch (action)
        {
            case "NextCharacter":
                if (inputValue.AsBool)
                {
                    OnNextButton();
                }

                break;
            case "PrevCharacter":
                if (inputValue.AsBool)
                {
                    OnPreviousButton();
                }

                break;
            case "Confirm":
                if (inputValue.AsBool)
                {
                    used = true;

                }
                break;
            case "ScoutDungeon":
                if (inputValue.AsBool)
                {
                    OnUndoButton();
                    used = true;
                }
                break;

            case "Cancel":
                if (inputValue.AsBool)
                {
                    OnClose();
                    used = true;
                }
                break;

        }
        return used;
    }

    public void OnAbilitySelected(PlayerSkill skill)
    {
    }

    public PlayerBaseClass GetCurrentCharacter()
    {
        return null;
    }

    public void MouseOver(PlayerSkill skill)
    {
    }

    public void AbilityUpgraded(PlayerSkill skill)
    {
    }

    public void RefreshScreen()
    {
    }

    public void MouseExit(PlayerSkill skill)
    {
    }
}
