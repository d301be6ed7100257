/*
 * Builds and runs the post-combat results screen: it awards XP, rolls enemy drops, lists loot in a
 * scroll rect, and moves looted items into the party inventory. SetEncounter fills the loot slots
 * and starts ShowCharacterPanels, which spawns one XP panel per living member and then sets
 * IsSetup. Until IsSetup is set and no panel is animating, input is swallowed and the screen
 * cannot close. Closing goes CloseScreen, then ShowExitAnim, which fires the "Exit" animator
 * trigger; OnExit then resolves the battle outcome and destroys the full-screen blocker this
 * object was parented under in OnEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostCombatUI : InputHandlerBase
{
    [SerializeField] private TextMeshProUGUI ElapsedTimeText;

    [SerializeField] private TextMeshProUGUI DescriptionText;

    [SerializeField] private TextMeshProUGUI VictoryText;

    /// <summary>
    /// Its content holds one InvItemGraphic slot per loot item, padded with empty slots.
    /// </summary>
    [SerializeField] private TioScrollRect ScrollRect;

    [SerializeField] private GameObject ListItemPrefab;
    [SerializeField] private Transform PipsContainer;
    /// <summary>
    /// Parent for the XP panels spawned in ShowCharacterPanels.
    /// </summary>
    [SerializeField] private HorizontalLayoutGroup Layout;

    private CombatEncounter Encounter;
    /// <summary>
    /// Every XP panel spawned for this screen; CanCloseScreen polls these for IsAnimating.
    /// </summary>
    private List<EndOfCombatPartyXPGet> CharacterXpComponents = new List<EndOfCombatPartyXPGet>();

    /// <summary>
    /// Set by ShowExitAnim so that input and further close attempts are ignored once the exit
    /// animation has started.
    /// </summary>
    public bool IsExiting = false;

    [SerializeField] private EndOfCombatPartyXPGet EndOfCombatPartyXPGetPrefab;
    /// <summary>
    /// XP awarded to each surviving member, computed in SetEncounter and passed to every panel.
    /// </summary>
    private int XPGained;
    /// <summary>
    /// Becomes true only at the end of ShowCharacterPanels, so nothing can close the screen during
    /// the initial delay.
    /// </summary>
    public bool IsSetup;
    /// <summary>
    /// Count of non-empty loot slots; OnItemSelected counts it down and closes the screen at zero.
    /// </summary>
    private int NumItems;
    /// <summary>
    /// Controls both the blur applied in OnEnable and its removal in OnDisable.
    /// </summary>
    protected bool DoBlurring = true;

    /// <summary>
    /// Returns true only after setup, and only when none of the XP panels reports IsAnimating.
    /// </summary>
    private bool CanCloseScreen()
    {
        if (IsSetup)
        {
            int Returns = CharacterXpComponents.FindAll((EndOfCombatPartyXPGet c) => c.IsAnimating) .Count ;
            return Returns == 0;
        }

        return false;
    }

    /// <summary>
    /// Returns true when the input is consumed. While the screen is locked, every action is
    /// consumed so that nothing reaches screens underneath.
    /// </summary>
    public bool HandleInput(string action, HandledInputObject inputValue)
    {
        if (IsExiting || !CanCloseScreen())

        {
            return true;
        }

        // The scroll rect gets first chance at the input, so navigation it handles never reaches
        // the switch below.
        bool retVal = ScrollRect.HandleInput(action, inputValue);
        if (!retVal)
        {
            switch (action)
            {
                case "Confirm":
                    // With a controller, Confirm takes the highlighted slot by simulating a click,
                    // which ends in OnItemSelected.
                    if (TioInputManager.UsingController && inputValue.AsBool)
                    {
                        // if no items remaining, just close screen
                        if (ScrollRect.content.childCount == 0)
                        {
                            CloseScreen();
                            return true;
                        }

                        ScrollRect.CurrentHighlight?.OnPointerClick(null);
                        return true;
                    }

                    break;

                // Looting everything first means CloseScreen finds no items left and exits
                // directly, with no leave-behind prompt.
                case "Confirm Action":
                    if (inputValue.AsBool)
                    {
                        LootAll();
                        CloseScreen();
                        return true;
                    }

                    break;
                case "Cancel":
                    if (inputValue.AsBool)
                    {
                        CloseScreen();
                        return true;
                    }
                    break;

                default:
                    break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Moves each filled slot's item into the inventory and empties the slot, playing the loot
    /// sound once per item.
    /// </summary>
    void LootAll()
    {
        foreach (Transform child in ScrollRect.content.transform)
        {
            if (child.GetComponent<InvItemGraphic>().item != null)
            {
                FModSounds.Instance.PlayOneShot(FModEvents.LootItems);
                PartyManager.Instance.AddItemToInventory(child.GetComponent<InvItemGraphic>().item, true);
                child.GetComponent<InvItemGraphic>().SetItem(null);
            }
        }
    }

    /// <summary>
    /// Reverses what OnEnable set up: the blur, the primary-popup focus and the hidden reticle.
    /// </summary>
    protected override void OnDisable()
    {
        if (DoBlurring && CameraAnimManager.Instance?.Effects != null) CameraAnimManager.Instance.Effects.UnDoBlur();
        EventManager.Instance.TriggerClosePrimaryPopup(this);
        base.OnDisable();
        TioInputManager.Instance?.SetReticleVisible(true);
    }

    /// <summary>
    /// If the slots are empty, the exit animation plays. A dungeon key left behind raises a warning
    /// with only an OK button, so the screen stays open until the key is taken. Any other leftovers
    /// ask for a yes or no confirmation.
    /// </summary>
    public void CloseScreen()
    {
        if (CanCloseScreen() && !IsExiting)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ClosePopup);

            bool itemsAllLooted = true;
            bool keyLeftBehind = false;
            // do another check to see if any items are left
            //if so, generate a popup on exit confirming they want to leave behind those items.
            foreach (Transform child in ScrollRect.content.transform)
            {
                if (child.GetComponent<InvItemGraphic>().item != null)
                {
                    if (child.GetComponent<InvItemGraphic>().item.uniqueID == "tio_DungeonKey")
                    {
                        keyLeftBehind = true;
                    }

                    itemsAllLooted = false;
                    // The key takes precedence, so the scan stops at the first key found.
                    if (keyLeftBehind) break;
                }
            }

            if (itemsAllLooted)
            {
                ShowExitAnim();
            }
            else if (keyLeftBehind)
            {
                GenPop Warning =
                    PopupManager.Instance.SpawnSimpleGenPop("Important Item",
                        "You are about to leave behind an important item. We might need that key so make sure to grab it.",
                        true);
                Warning.AddOkButton();
                Warning.Show();
            }
            else
            {
                GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Leave Loot?",
                    "Anything we leave behind will be gone, are we sure we don't need it?", true);
                pop.AddButton(I2.Loc.ScriptLocalization.tio_no, () => { pop.Shutdown(); });
                pop.AddButton(I2.Loc.ScriptLocalization.tio_yes, () =>
                {
                    ShowExitAnim();
                    pop.Shutdown();
                });
                pop.Show();
            }
        }
    }

    /// <summary>
    /// Only the animator trigger is fired here; the outcome is resolved in OnExit.
    /// </summary>
    private void ShowExitAnim()
    {
        IsExiting = true;
        GetComponent<Animator>().SetTrigger("Exit");
    }

    /// <summary>
    /// Rechecks CanCloseScreen and then resolves the battle in priority order: the encounter's loss
    /// event on a wipe, its victory event if anyone survived, wipe handling, and otherwise the
    /// normal dialogue and tile view.
    /// </summary>
    public void OnExit()
    {
        if (!CanCloseScreen())
            return;

        // Dungeon time advances by the number of combat rounds, whatever the outcome.
        TioDungeons.Instance.MapManager.DungeonTime.AdvanceTime(TimeActionEnum.Combat,
            CombatEngineTIO.Instance.NumRounds);
        bool players_alive = PartyManager.Instance.GetCurrentAliveParty(true, true).Count > 0;
        // A non-empty loss event takes over wipe handling completely, so the quest-fail and
        // dungeon-exit steps below are skipped.
        if (Encounter.PostBattleLossEvent != null && Encounter.PostBattleLossEvent != "" && !players_alive)
        {
            NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, Encounter.PostBattleLossEvent);
        }
        else if (Encounter.PostBattleEvent != null && Encounter.PostBattleEvent != "" && players_alive)
        {
            NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, Encounter.PostBattleEvent);
        }
        else if (players_alive == false)
        {
            // On a wipe with no loss event, the cached quest's primary objective fails if that
            // quest is set to fail on party wipe. Iron Man mode skips the next autosave before the
            // party leaves the dungeon.
            if (PartyManager.Instance.CurrentCachedQuest != null && PartyManager.Instance.CurrentCachedQuest.Quest.OnPartyWipe == OnPartyWipeType.Fail)
            {
                QuestAndDialogueLoader.Instance.UpdateQuestObjective(PartyManager.Instance.CurrentCachedQuest.Quest.NodeName, "primary", QuestObjectiveStatus.FAILED.ToString());
            }
            if (SystemsManager.Instance.DifficultyOptions.IronManMode ==
                IronManMode.ENABLED)
            {
                SaveLoadManager.Instance.DontDoNextAutoSave();
            }
            TioDungeons.Instance.ExitDungeon();
        }
        else
        {
            DynamicDialogueManager.Instance.PlayDialogue();
            TioDungeons.Instance.ShowTileView();
        }

        // The parent is the UI blocker created in OnEnable, so destroying it also removes this
        // screen.
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Sets the header texts, adds the blur, registers the four input actions with their hints,
    /// hides the reticle and takes solo focus.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        ElapsedTimeText.SetText(I2.Loc.ScriptLocalization.tio_TimeElapsed + " " +
                                CombatEngineTIO.Instance.NumRounds);
        // The victory or defeat label depends on whether any party member is still alive.
        VictoryText.SetText(PartyManager.Instance.GetCurrentAliveParty(true, false).Count == 0
            ? I2.Loc.ScriptLocalization.tio_Defeated
            : I2.Loc.ScriptLocalization.tio_Victory);

        if (DoBlurring) CameraAnimManager.Instance.Effects.DoBlur();

        // All four actions go to HandleInput, which tells them apart by the action string.
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt",
            new TioInputManager.InputHandler(HandleInput), this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm",
            new TioInputManager.InputHandler(HandleInput), this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm Action",
            new TioInputManager.InputHandler(HandleInput), this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel",
            new TioInputManager.InputHandler(HandleInput), this));

        // These hint labels are paired with the same four actions registered above.
        Hints.Add(new HintObject("MoveAlt", "移动"));
        Hints.Add(new HintObject("Confirm", "拿走"));
        Hints.Add(new HintObject("Confirm Action", "全部拿走"));
        Hints.Add(new HintObject("Cancel", "取消"));

        UpdateHints();

        TioInputManager.Instance.SetReticleVisible(false);
        HasSoloFocus = true;

        //parent under full screen game object 
        transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(), false);
        (GetComponent<RectTransform>()).anchoredPosition = Vector2.zero;

        // Focus is claimed after reparenting, so the popup is already inside the blocker when it
        // becomes primary.
        EventManager.Instance.TriggerMakePrimaryPopupFocus(this);
    }

    /// <summary>
    /// Waits a quarter second, then spawns one XP panel per living member with staggered start
    /// delays of 0, 0.15, 0.30 seconds and so on.
    /// </summary>
    IEnumerator ShowCharacterPanels()
    {
        yield return new WaitForSeconds(0.25f);

        IList<BaseClass> playersAlive = PartyManager.Instance.GetCurrentAliveParty();
        if (playersAlive.Count > 0)
        {
            for (int i = 0; i < playersAlive.Count; i++)
            {
                EndOfCombatPartyXPGet character =
                    Instantiate(EndOfCombatPartyXPGetPrefab, Layout.transform);
                character.SetCharacter(playersAlive[i], this, XPGained, i * 0.15f);
                CharacterXpComponents.Add(character);
            }
        }

        // Set even when nobody survived, so a defeat screen can still be closed.
        IsSetup = true;
    }


    private void DestroyLists()
    {
        foreach (Transform content in ScrollRect.content.transform)
        {
            Destroy(content.gameObject);
        }
    }

    /// <summary>
    /// Must run before the screen can close, because only this method starts ShowCharacterPanels.
    /// It computes XP, rolls enemy drops into Encounter.Rewards, converts gold entries, stacks
    /// duplicate items and pads the list to six slots.
    /// </summary>
    public void SetEncounter(CombatEncounter encounter)
    {
        Encounter = encounter;
        bool players_alive = PartyManager.Instance.GetCurrentAliveParty().Count > 0;
        if (players_alive)
        {
            // Example: enemies worth 30 XP in total, with 3 living members, gives 30 * 4 / 3 = 40.
            // The multiply comes before the integer division, which keeps more precision.
            XPGained = Encounter.mEnemies.Sum(d => d.GetXpWorth());
            int otherp = PartyManager.Instance.GetCurrentAliveParty(false, false).Count;
            if (otherp > 0)
            {
                XPGained = XPGained * 4 / otherp;
            }
        }
        DescriptionText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_PostCombatUiMsg",
            XPGained.ToString(), true));
        DestroyLists();
        if (TioInputManager.UsingController)
        {
            ScrollRect.SetCurSelection();
        }

        if (players_alive)
        {
            // DROP ITEM
            int m = 0;
            List<string> already = new List<string>();
            foreach (BaseEnemy d in Encounter.mEnemies)
            {
                foreach (string j in d.ItemIdToDrop)
                {
                    // A drop entry is an item ID with an optional ":chance" suffix, where the
                    // chance is a fraction. Entries without a suffix always drop.
                    string[] split = j.Split(':');
                    bool should_drop = true;
                    if (split.Length > 1)
                    {
                        // Example: ":0.25" gives a threshold of 25, and Range(0,100) yields 0 to
                        // 99, so 26 of the 100 rolls pass. InvariantCulture makes the decimal
                        // point parse the same in every locale.
                        should_drop = UnityEngine.Random.Range(0, 100) <= Utility.RoundToInt(float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture) * 100);
                    }

                    if (should_drop)
                    {
                        // The same item ID dropped by several enemies is added only once; m counts
                        // the IDs appended to the end of Rewards.
                        if (already.Contains(split[0]) == false)
                        {
                            Encounter.Rewards.Add(split[0]);
                            already.Add(split[0]); //Save already for if the same drop happened twice
                            m++;
                        }
                    }
                }
            }

            List<InvItemGraphic> stacks = new List<InvItemGraphic>();
            for (int i = 0; i < Encounter.Rewards.Count; i++)
            {
                string s = Encounter.Rewards[i];
                int val = 0;
                // Example: "50gold" adds 50 gold and shows no slot. If the prefix is not an
                // integer, the entry is treated as an item ID.
                if (s.EndsWith("gold") && int.TryParse(s.Substring(0, s.Length - 4), out val))
                {
                    GuildManager.Instance.ModifyGold(val, GuildManager.GoldOriginType.Looted);
                    continue;
                }

                Item item =
                    DynamicDataManager.Instance.LootManager.GetCopyOfItem(s);

                // A duplicate fills an existing slot below its maxStack, and the freshly copied
                // item is then discarded.
                bool notstacked = true;
                foreach (var listitem in stacks)
                {
                    if (listitem.item.uniqueID == s && listitem.item.itenCount < listitem.item.maxStack)
                    {
                        notstacked = false;
                        listitem.item.itenCount++;
                        listitem.SetItem(listitem.item);
                        break;
                    }
                }

                // Range(0,9) yields 0 to 8: rolls 0 to 6 give a count of 1 (7 in 9), and rolls 7
                // and 8 give 2.
                if (item.uniqueID == "tioScrap")
                {
                    // random between 1 and 2

                    int chance = UnityEngine.Random.Range(0, 9);
                    if (chance < 7)
                    {
                        item.itenCount = 1;
                    }
                    else if (chance < 9)
                    {
                        item.itenCount = 2;
                    }

                }

                if (notstacked == true)
                {
                    // The last m entries are this fight's drops, so their roll is fixed at 0 and
                    // always passes; earlier rewards roll 0 to 100 against the item's
                    // special-enemy chance. Example: 3 rewards with m = 1 means only index 2 skips
                    // the roll.
                    float rand = i >= Encounter.Rewards.Count - m ? 0 : UnityEngine.Random.Range(0f, 100f);
                    Debug.Log("Rolling for loot " + rand + ". Needs to be lower than " +
                                     item.ChanceToLootFromSpecialEnemy * 100);
                    if (rand <= item.ChanceToLootFromSpecialEnemy * 100)
                    {
                        var invitem = Instantiate(ListItemPrefab,
                                ScrollRect.content)
                            .GetComponent<InvItemGraphic>();
                        invitem.HideCost();
                        invitem.SelectedCallback = OnItemSelected;
                        invitem.SetItem(item);
                        stacks.Add(invitem);
                        NumItems++;
                    }
                }
            }
        }

        // The current tile's stored combat rewards are replaced by an empty list.
        TioDungeons.Instance.CurrentTile.mTileObject.combatRewards = new List<string>();

        // pad loot inventory with empty slots
        int n = NumItems;
        // Tops the list up to six slots: with 2 items, 4 empty slots are added; with 6 or more,
        // none are.
        while (n++ < 6)
        {
            Instantiate(ListItemPrefab,
                ScrollRect.content).GetComponent<InvItemGraphic>();
        }

        StartCoroutine(ShowCharacterPanels());
    }

    /// <summary>
    /// Does nothing until the screen can close. It moves the clicked item into the inventory and
    /// replaces its slot with an empty one, so the slot count stays the same.
    /// </summary>
    private void OnItemSelected(GridListItem element)
    {
        if (CanCloseScreen())
        {
            InvItemGraphic item = element as InvItemGraphic;
            PartyManager.Instance.AddItemToInventory(item.item, true);
            item.SetItem(null);
            Destroy(element.gameObject);
            // pad the inventory back out
            Instantiate(ListItemPrefab,
                ScrollRect.content).GetComponent<InvItemGraphic>();
            FModSounds.Instance.PlayOneShot(FModEvents.LootItems);
            // Taking the last real item closes the screen; with no items left, CloseScreen goes
            // straight to the exit animation.
            if (--NumItems == 0)
            {
                CloseScreen();
            }
        }
    }
}
