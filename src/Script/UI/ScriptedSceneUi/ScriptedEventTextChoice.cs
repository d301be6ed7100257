/*
 * A numbered, clickable dialogue option in a scripted event. SetText strips a bracketed
 * requirement list from the text and stores what it finds: a disarm difficulty and stat, a time
 * cost, trait tags, or a reason to disable the option. Hovering hands the row to its contract
 * screen or scripted scene panel as the highlighted object. SetHighlighted previews each party
 * member's reaction on their portrait and can spawn speech bubbles. A LinkText click, or a drop
 * after a drag, calls SelectOption. SelectOption applies loyalty changes, time and trap
 * preparation, reports the chosen option, and then alters relationships between characters who
 * reacted. Spawned bubbles are kept in reactionObjects; Update destroys them once they can
 * proceed, and DestroyReactionObjects clears them on disable, on a new highlight and on selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using TIO.Quests;


public class ScriptedEventTextChoice : ScriptedEventTextBase, IPointerEnterHandler, IPointerExitHandler, IDropHandler, IDragHandler
{
    /// <summary>
    /// Receives this option's Index when assigned to SelectOverideCallback, replacing the default
    /// report to QuestAndDialogueLoader.
    /// </summary>
    public delegate void OnSelectOveride(int index);

    //----------------------------------------
    // Variables:
    //----------------------------------------
    public int Index;
    [SerializeField]
    protected TextMeshProUGUI mIndexText;
    [SerializeField]
    protected TextMeshProUGUI mText;
    [SerializeField]
    private Image Outline;
    [SerializeField]
    private LinkText LinkText;



    /// <summary>
    /// Holds the text after tag and bribe replacement but before colour markup and requirement
    /// stripping, so any bracket list is still present.
    /// </summary>
    public string DisplayText { get; protected set; }
    /// <summary>
    /// Overwritten in Awake with mText's own colour; un-highlighting an enabled option restores
    /// this colour.
    /// </summary>
    private Color mDefaultColor = new Color(0, 0, 0);
    private Color mHighlightColor = new Color(79.0f / 255.0f, 150.0f / 255.0f, 192.0f / 255.0f);
    public bool ShowReactions = true;
    /// <summary>
    /// A value of -1 means there is no disarm requirement. SelectOption and SetHighlighted act only
    /// when it is above 0, and the Disarm parsing clamps it to at least 1.
    /// </summary>
    private int mDisarmDifficulty = -1;
    private int mDodgeTrapDifficulty = -1;
    public OnSelectOveride SelectOverideCallback;
    /// <summary>
    /// Stat name taken from a Disarm or Stat requirement and handed to the trap manager.
    /// </summary>
    private string mStatReq = "";
    public bool IsSelectable = true;
    private bool IsEnabled = true;
    /// <summary>
    /// Speech-bubble panels spawned by this option. They are destroyed by Update,
    /// DestroyReactionObjects or OnDisable.
    /// </summary>
    List<DynamicDialogueUiPanel> reactionObjects = new List<DynamicDialogueUiPanel>();
    /// <summary>
    /// One reaction string per party member from an earlier hover, reused by index only while its
    /// count equals the party size.
    /// </summary>
    List<string> cachedReactions = new List<string>();
    /// <summary>
    /// Traits parsed from unrecognised requirement entries; every reaction lookup on this option is
    /// keyed on them.
    /// </summary>
    List<CharacterTrait> TraitTags = new List<CharacterTrait>();
    /// <summary>
    /// Time advanced when the option is chosen; 0 means no time passes.
    /// </summary>
    private int mTimeCost = 0;
    /// <summary>
    /// Once true, hovering is ignored and SetAsDisabled no longer dims the text, so the chosen
    /// option stays readable.
    /// </summary>
    private bool Selected = false;
    private ScriptedSceneUiPanel UiPanel;

    //--------------------------------------------
    // MonoBehaviors:
    //--------------------------------------------
    public override void Awake()
    {
        // Must run first so that RT is set before SetText sizes the row.
        base.Awake();
	    UpdateFontSize();
        // Fetched once here; OnPointerEnter and SetText's scripted-event tag replacement both rely
        // on it.
        UiPanel = QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel();

        mDefaultColor = mText.color;
        mIndexText.color = mDefaultColor;

        // Clicks arrive through LinkText; OnClicked selects only when its flag is false.
        LinkText.ClickCallback = OnClicked;
    }

    public void UpdateFontSize()
    {
        // Large-font mode uses 24pt medium font with the index label at x 22; otherwise the row
        // uses 18pt small font at x 28. Only x changes and the label keeps its y.
        if (GlobalPrefabs.Instance.SystemOptions.UseLargeFonts == 1)
        {
            mText.fontSize = 24f;
            mText.font = FontContainer.Instance.MediumFont;
            mIndexText.fontSize = 24f;
            mIndexText.font = FontContainer.Instance.MediumFont;
            mIndexText.rectTransform.anchoredPosition = new Vector2(22, mIndexText.rectTransform.anchoredPosition.y);
        }
        else
        {
            mText.fontSize = 18f;
            mText.font = FontContainer.Instance.SmallFont;
            mIndexText.fontSize = 18f;
            mIndexText.font = FontContainer.Instance.SmallFont;
            mIndexText.rectTransform.anchoredPosition = new Vector2(28, mIndexText.rectTransform.anchoredPosition.y);
        }
    }

    public void Shutdown()
    {
    }

    public void OnDisable()
    {
        // Removes any bubbles this row spawned and, in a dungeon, resets portrait reactions to
        // neutral.
        DestroyReactionObjects();
    }

    public virtual void SelectOption()
    {
        // Disabled or unselectable options do nothing, so SetAsDisabled makes the option inert.
        if (IsSelectable && IsEnabled)
        {          
            FModSounds.Instance.PlayOneShot(FModEvents.ChooseOptionEvent);
            Selected = true;
            // Clears hover previews before real reactions are applied.
            DestroyReactionObjects();

            List<BaseClass> positive = new List<BaseClass>();
            List<BaseClass> negative = new List<BaseClass>();

            foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty(true, false))
            {
                List<CharacterTrait> traits;
                // The reaction to TraitTags decides loyalty. Positive gives +2 and Negative gives
                // -2, each adding a line to the event text; any other type changes nothing.
                DialogueReactionType reaction = ScriptedDialogueSceneManager.Instance.GetReactionType(TraitTags, character, out traits);
                if (reaction == DialogueReactionType.Positive)
                {
                    positive.Add(character);
                    character.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, 2);

                    QuestAndDialogueLoader.Instance.InsertTextIntoScriptedEvent((character.CharacterInfo.FirstName + " " + Utility.LoyaltyIcon + " " + Utility.PositiveOrNegativeArrowsWithText(2)));
                }
                else if (reaction == DialogueReactionType.Negative)
                {
                    negative.Add(character);
                    character.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, -2);
                    QuestAndDialogueLoader.Instance.InsertTextIntoScriptedEvent((character.CharacterInfo.FirstName + " " + Utility.LoyaltyIcon + " " + Utility.PositiveOrNegativeArrowsWithText(-2)));
                }

                // Spoken bubbles appear only outside the world map, and an empty reaction spawns
                // none.
                if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
                {
                    string reactionResult = ScriptedDialogueSceneManager.Instance.GetReaction(TraitTags, character);
                    if (reactionResult != "")
                    {
                        GameObject dialogueUi = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"), Vector3.zero, Quaternion.identity) as GameObject;

                        dialogueUi.GetComponent<RectTransform>().SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
                        DynamicDialogueUiPanel dialogueBoxPanel = dialogueUi.GetComponent<DynamicDialogueUiPanel>();
                        dialogueBoxPanel.DisableSound();

                        PlayerStatsUI stats = CombatEngineTIO.Instance.GetPlayerStatsUI(character);
                        dialogueBoxPanel.ForceCharacterTalking(stats.transform);

                        dialogueBoxPanel.SetText(reactionResult, 999);
                        reactionObjects.Add(dialogueBoxPanel);
                    }
                }
            }

            // Time and trap preparation run before the option is reported.
            if (mTimeCost != 0)
            {
                TioDungeons.Instance.MapManager.DungeonTime.AdvanceTimeByAmount(mTimeCost);
            }

            if (mDisarmDifficulty > 0)
            {
                QuestAndDialogueLoader.Instance.TrapManager.PrepareToDisarmTrap(mStatReq, mDisarmDifficulty);
            }

            if (SelectOverideCallback != null)
            {
                SelectOverideCallback(Index);
            }
            else
            {
                // Without an override, the option number comes from the object's name:
                // "TextChoice3" becomes SetOption(3), and a name without "TextChoice" sends 0.
                if (name.Contains("TextChoice"))
                {
                    QuestAndDialogueLoader.Instance.SetOption(int.Parse(name.Replace("TextChoice", "")));
                }
                else
                {
                    QuestAndDialogueLoader.Instance.SetOption(0);
                }
            }

            // Characters on the same side agree with each other and characters on opposite sides
            // disagree; the UNIQUE_ID check skips self-pairs. For example, with positive {A, B}
            // and negative {C}: A and B agree with each other, A and B disagree with C, and C
            // disagrees with A and B.
            foreach (BaseClass character in positive)
            {
                foreach (BaseClass agreement in positive)
                {
                    if (agreement.UNIQUE_ID != character.UNIQUE_ID)
                    {
                        character.AlterRelationship(agreement.UNIQUE_ID, RelationshipAlteringEvent.AGREE_WITH);
                    }
                }

                foreach (BaseClass disagreement in negative)
                {
                    if (disagreement.UNIQUE_ID != character.UNIQUE_ID)
                    {
                        character.AlterRelationship(disagreement.UNIQUE_ID, RelationshipAlteringEvent.DISAGREE_WITH);
                    }
                }
            }

            foreach (BaseClass character in negative)
            {
                foreach (BaseClass agreement in positive)
                {
                    if (agreement.UNIQUE_ID != character.UNIQUE_ID)
                    {
                        character.AlterRelationship(agreement.UNIQUE_ID, RelationshipAlteringEvent.DISAGREE_WITH);
                    }
                }

                foreach (BaseClass disagreement in negative)
                {
                    if (disagreement.UNIQUE_ID != character.UNIQUE_ID)
                    {
                        character.AlterRelationship(disagreement.UNIQUE_ID, RelationshipAlteringEvent.AGREE_WITH);
                    }
                }
            }
        }
    }

    public virtual void OnClicked(bool used)
    {
         if (!used)
        {
            SelectOption();
        }
       
    }

    protected void DestroyReactionObjects()
    {
        // Portrait reactions are reset only in a dungeon, and only for members whose stats UI the
        // combat engine can supply.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && PartyManager.Instance != null)
        {

            foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty(false, true))
            {
                if (CombatEngineTIO.Instance?.GetPlayerStatsUI(character) != null)
                {
                    CombatEngineTIO.Instance.GetPlayerStatsUI(character).ShowReaction(DialogueReactionType.Neutral, new List<CharacterTrait>());
                }
            }


        }
        // Bubbles are destroyed in every world state, and the list is replaced with an empty one.
        for (int i = 0; i < reactionObjects.Count; i++)
        {
            Destroy(reactionObjects[i].gameObject);
            reactionObjects[i] = null;
        }
        reactionObjects = new List<DynamicDialogueUiPanel>();
    }

    public void SetHighlighted(bool isHighlighted)
    {
       
        if (isHighlighted)
        {
            Outline.gameObject.SetActive(true);
            FModSounds.Instance.PlayOneShot(FModEvents.MouseOverButton);

            // Previews run only in a dungeon while reactions are shown and the option is enabled.
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && ShowReactions && IsEnabled)
            {
                DestroyReactionObjects();
           
                // Located by a fixed scene path, so this lookup needs that object to exist under
                // Canvas.
                PlayerTeamStatsUI playerStats = GameObject.Find("Canvas/CombatUIOther/PlayerTeamStats").GetComponent<PlayerTeamStatsUI>();
              
                BaseClass bestChanceCharacter = null;
                // For disarm options, only the character with the best chance is given a disarm
                // line.
                if (mDisarmDifficulty > 0)
                {
                    bestChanceCharacter = QuestAndDialogueLoader.Instance.TrapManager.GetCharacterBestChanceToDisarmCurTrap(mStatReq);
                }

                IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty(false, false);
                // Re-enables selection on each dungeon hover. A disabled option never reaches this
                // line, because this branch requires IsEnabled.
                IsSelectable = true;
                for (int i = 0; i < party.Count; i++)
                {
                    string reaction = "";
                    // Uses fresh lookups while the cache size differs from the party size. Only
                    // trait reactions are appended to the cache; disarm lines are never cached.
                    if(cachedReactions.Count != party.Count)
                    {
                        if (bestChanceCharacter != null)
                        {
                            if (party[i] == bestChanceCharacter)
                            {
                                reaction = QuestAndDialogueLoader.Instance.TrapManager.GetDisarmReactionCurrentTrap(mDisarmDifficulty);
                            }
                        }
                        else
                        {
                            reaction = ScriptedDialogueSceneManager.Instance.GetReaction(TraitTags, party[i]);
                            cachedReactions.Add(reaction);
                        }
                    }
                    else
                    {
                        reaction = cachedReactions[i];
                    }

                    // A bubble is spawned only for a non-empty reaction while a best-chance
                    // character exists.
                    if (reaction != "" && bestChanceCharacter != null)
                    {
                        GameObject dialogueUi = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"), Vector3.zero, Quaternion.identity) as GameObject;
                        dialogueUi.GetComponent<RectTransform>().SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
                        DynamicDialogueUiPanel dialogueBoxPanel = dialogueUi.GetComponent<DynamicDialogueUiPanel>();
                        dialogueBoxPanel.DisableSound();
                        PlayerStatsUI stats = playerStats.GetPlayerStatsUI(party[i]);
                        dialogueBoxPanel.ForceCharacterTalking(stats.transform);
                        dialogueBoxPanel.SetText(reaction, 999);
                        reactionObjects.Add(dialogueBoxPanel);
                    }

                    // Every member's portrait shows the reaction type and triggering traits,
                    // whether or not a bubble was spawned.
                    List<CharacterTrait> traits = new List<CharacterTrait>();
                    DialogueReactionType type = ScriptedDialogueSceneManager.Instance.GetReactionType(TraitTags, party[i], out traits);
                    playerStats.GetPlayerStatsUI(party[i])?.ShowReaction(type, traits);
                }
            }
        }
        else
        {
            // Hides the outline, and restores the colour only for enabled options.
            Outline.gameObject.SetActive(false);

            if (IsEnabled)
            {
                mText.color = mDefaultColor;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Forwarded before the guards, so link hover still works on selected or disabled options.
        LinkText.OnPointerEnter(eventData);

        if (Selected || IsEnabled == false)
        {
            return;
        }

        if (IsSelectable == false)
        {
            return;
        }
      
        // A contract negotiation screen above this row takes precedence over the scripted scene
        // panel.
        ContractNegotiationsScreen contractNeg = GetComponentInParent<ContractNegotiationsScreen>();
        if (contractNeg != null)
        {
            contractNeg.SetHighlightedObject(this);
            return;
        }

        UiPanel.SetHighlightedObject(this);

    }

    //---------------------------------------------
    // Public Methods:
    //----------------------------------------------
    public void Update()
    {
        // Bubbles are removed once CanProceed is true. RemoveAt(i--) steps back so the element
        // that shifts into slot i is not skipped.
        for (int i = 0; i < reactionObjects.Count; i++)
        {
            if (reactionObjects[i].CanProceed)
            {
                Destroy(reactionObjects[i].gameObject);
                reactionObjects.RemoveAt(i--);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        LinkText.OnPointerExit(eventData);

        this.SetHighlighted(false);
    }

    public float GetTextHeight()
    {
        // Resizes the outline to the text's preferred height without the +7 padding that SetText
        // adds.
        float height = mText.GetPreferredValues().y;
        RectTransform rectTransform = Outline.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        return height;
    }

    public void SetAsDisabled()
    {
        // Un-highlights while IsEnabled is still true, so the text colour is reset before the
        // option is locked.
        SetHighlighted(false);
        if (!Selected)
        {
            // Dims to 40% opacity unless this option was already chosen.
            mIndexText.alpha = 0.4f;
            mText.alpha = 0.4f;
        }

        IsEnabled = false;
        IsSelectable = false;
    }

    public void SetText(string text, int index)
    {
        // Tags are replaced first, then bribe amounts and colours, and scripted-event tags are
        // replaced before the requirement list is parsed.
        text = Utility.ReplaceTags(text);
        if (text.Contains("[bribeAmount]"))
        {
            BountyTile bountyTile = TioDungeons.Instance.MapManager.BountyEvent;
            if (bountyTile != null)
            {
                // Substitutes the current bounty's bribe amount for the "[bribeAmount]" token when
                // a bounty tile exists.
                text = text.Replace("[bribeAmount]", bountyTile.Event.Bounty.GetBribeAmount().ToString()); 
            }
        }
		
        DisplayText = text;
        text = ScriptedSceneUiPanel.UpdateTextColors(text);

        if (UiPanel != null && UiPanel.ScriptedEventObject != null)
        {
            text = Utility.ReplaceTagsInStringForScriptedEvents(text, UiPanel.ScriptedEventObject);
        }

        // Only the first '[' and the first ']' are used. For example, "Pay [CheckGold:50g,Time:2]"
        // yields the entries "CheckGold:50g" and "Time:2", and the text becomes "Pay ".
        int startIndex = text.IndexOf('[');
        int endIndex = text.IndexOf(']');

        if (startIndex != -1 && endIndex != -1)
        {
       
            // Entries are matched by prefix. CheckGoldItem is tested inside CheckGold, and
            // DisarmWithTools falls into the Disarm branch.
            string[] reqs = text.Substring(startIndex + 1, endIndex - startIndex - 1).Split(',');
            text = text.Remove(startIndex, endIndex - startIndex + 1);

            for (int i = 0; i < reqs.Length; ++i)
            {
                int value = 0;
                if (reqs[i].StartsWith("CheckGold"))
                {
                    if (reqs[i].StartsWith("CheckGoldItem"))
                    {
                        string itemName = reqs[i].Split(':')[1].Trim();
                        // The named item's cost from GetCost(false, false) becomes the gold
                        // required.
                        value = DynamicDataManager.Instance.LootManager.GetCopyOfItem(itemName).GetCost(false, false);
                    }
                    else
                    {
                        // Keeps only the digits after the colon, so "50g" gives 50. The option is
                        // disabled when guild gold is below this value.
                        value = int.Parse(new string(reqs[i].Split(':')[1].Trim().ToCharArray().Where(c => char.IsDigit(c)).ToArray()));
                    }

                    Debug.Log("Option requirement CheckGold " + value);
                    if (GuildManager.Instance.Gold < value)
                    {
                        this.SetAsDisabled();
                    }
                }
                else if (reqs[i].StartsWith("RequireItem"))
                {
                   
                    string itemName = reqs[i].Split(':')[1].Trim();
                    Item item = GuildManager.Instance.GetItemFromGuildInventory(itemName);

                    // Disables the option when the guild inventory lacks the named item.
                    if (item == null)
                    {
                       this.SetAsDisabled();
                    }
                }
                else if (reqs[i].StartsWith("DodgeTrap"))
                {
                    // Random.Range with integers excludes the upper bound, giving a difficulty
                    // from 6 to 9. The dodge stat is stored on the trap manager.
                    mDodgeTrapDifficulty = 6 + UnityEngine.Random.Range(0, 4);
                    QuestAndDialogueLoader.Instance.TrapManager.CachedDodgeStat = reqs[i].Split(':')[1].Trim();
                }
                else if (reqs[i].StartsWith("Disarm")) 
                {
                    ShowReactions = true;
                    mStatReq = reqs[i].Split(':')[1].Trim();

                    mDisarmDifficulty = 4;
                    // Example: 4 + dungeon difficulty 3 = 7. A ProblemSolver in the party
                    // subtracts 2 once, giving 5. DisarmWithTools subtracts 4, giving 1. Math.Max
                    // keeps the result at 1 or above.
                    mDisarmDifficulty += TioDungeons.Instance.DungeonDifficulty;

                    foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty(false, true))
                    {
                        if (character.HasTrait(CharacterTrait.ProblemSolver))
                        {
                            mDisarmDifficulty -= 2;
                            break;
                        }
                    }

                    if (reqs[i].StartsWith("DisarmWithTools"))
                    {
                        mDisarmDifficulty -= 4;
                    }

                    mDisarmDifficulty = Math.Max(1, mDisarmDifficulty);
                    
                }
                else if (reqs[i].StartsWith("Stat"))
                {
                    mStatReq = reqs[i].Split(':')[1].Trim();
                }
                else if(reqs[i].StartsWith("Action"))
                {
                    // Inserts the action text where the bracket list was; several Action entries
                    // all insert at that same point, so later ones end up first.
                    text = text.Insert(startIndex, reqs[i].Split(':')[1]);
                }
                else if (reqs[i].StartsWith("Time"))
                {
                    
                    // An unparsable time resets the cost to 0 with no icon. A parsed value appends
                    // the time icon with the formatted duration in light blue.
                    if (!int.TryParse(reqs[i].Split(':')[1].Trim(), out mTimeCost))
                    {
                        mTimeCost = 0;
                        Debug.LogWarning("Tried to assign a time cost to this event but couldn't parse it correctly");
                    }
					else
                    {
                        text += " " + Utility.TimeCostIcon + Globals.GlobalStyles.ColoredTextWithTags(DungeonTime.GetTimeByAmount(mTimeCost).ToString(), Globals.GlobalStyles.LightBlueColor);
					} 
                }
                else
                {
                    try
                    {
                        // Any other entry is treated as trait names; a name that fails to parse is
                        // logged and skipped.
                        string[] tags = reqs[i].Split(',');
                        foreach (string tag in tags)
                        {
                            CharacterTrait trait = Utility.GetEnumFromString<CharacterTrait>(tag);
                            TraitTags.Add(trait);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Tried to parse a reaction tag but couldn't find it : " + e.Message);
                    }
                }
            }
        }

        mText.SetText(text);
        Index = index;
        // The index label reads like "3.".
        mIndexText.SetText(index + ".");
        // The outline gets 7 units of padding over the text's preferred height. The text and the
        // row itself take the unpadded height, which GetHeight then returns.
        Outline.GetComponent<RectTransform>().sizeDelta = new Vector2(RT.sizeDelta.x, mText.preferredHeight + 7);

        mText.rectTransform.sizeDelta = new Vector2(mText.rectTransform.sizeDelta.x, mText.preferredHeight);
        RT.sizeDelta = new Vector2(RT.sizeDelta.x, mText.preferredHeight);

    }

    public void HideNumber()
    {
        mIndexText.enabled = false;
        // Moves the text into the hidden label's position to fill the gap.
        mText.rectTransform.anchoredPosition = mIndexText.rectTransform.anchoredPosition;

    }

    /// <summary>
    /// Set by OnDrag and cleared on every drop.
    /// </summary>
    bool IsDragging = false;
    
    public void OnDrop(PointerEventData eventData)
    {
        if (IsDragging)
        {
            // A drop counts as a click only after a drag and while the outline is active, that is,
            // while this option is highlighted.
            if (Outline.gameObject.activeInHierarchy)
            {
                this.OnClicked(false);
            }
        }

        IsDragging = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        IsDragging = true;
    }
}
