/*
 * Runs the shrine dialog. Awake switches the game into the scripted-event state, reads the active
 * quest's shrine data, builds the sacrifice item grid when needed, fills in the header, text and
 * choice buttons, and marks the shrine completed straight away. Choice buttons lead to
 * HandleOptionSelection, which applies an option's effect, or on a sacrifice shrine finds the
 * highlighted item and hands it to SacrificeItem. SacrificeItem switches to results mode and
 * rebuilds the text and choices for the matching reward or for the wrong-sacrifice message. Close
 * returns to the dungeon tile view and fades the panel out before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ShrineUi : MonoBehaviour
{
    /// <summary>
    /// Same object as the active quest's ShrineData, assigned in Awake before anything reads it.
    /// </summary>
    public ShrineDataObject Data;


    protected RectTransform mPanelRect;
    string BodyText;
    public TextMeshProUGUI SceneText;
    public TextMeshProUGUI HeaderText;
    public RectTransform ChoicesPanel;
    CanvasGroup canvasGroup;
    public RectTransform DivBottom;
    /// <summary>
    /// Base height added under the scene text for the choice area when sizing the panel. Subclasses
    /// can override it.
    /// </summary>
    protected virtual float SizeOffsetOfChoices => 110;
    protected List<GameObject> mOptions = new List<GameObject>();
    /// <summary>
    /// Sum of the choice button heights plus 10 per button, computed in SetChoices and also used by
    /// SetText when sizing the panel.
    /// </summary>
    float mTextChoiceHeight;

    public RectTransform SacrificeContent;
    public GameObject ShrineItemPrefab;
    /// <summary>
    /// Once true, the sacrifice grid is removed and only an Exit choice is offered.
    /// </summary>
    public bool ShowingSacrificeResults;
    public bool IsVisible => canvasGroup.alpha > 0; 

    protected virtual void Awake()
    {
        StateManager.Instance.ChangeGameState(GameState.ScriptedEvent);
        mPanelRect = transform.Find("Content").GetComponent<RectTransform>();
        canvasGroup = gameObject.GetComponent<CanvasGroup>();

        // The panel stays invisible until ShowPanel fades it in after SetText.
        canvasGroup.alpha = 0;
        DivBottom.gameObject.SetActive(false);

        FModSounds.Instance.PlayOneShot(FModEvents.ShowScriptedEvent);

        CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;

        Data = quest.ShrineData;

        // Must run after Data is set, because it reads the shrine and sacrifice types.
        InitItemSelection();
        
        SetHeader(quest.ShrineData.ShrineName);
        SetText(quest.ShrineData.ShrineText);
        // SetText runs before any choices exist, so its panel height uses a choice height of 0.
        // SetChoices then sets the final height.
        SetChoices();

        // The shrine is marked completed as soon as the dialog opens, so the dungeon trigger won't
        // reopen it even if the player leaves without choosing.
        quest.ShrineData.ShrineCompleted = true;
    }

    void InitItemSelection()
    {
        if (!ShowingSacrificeResults && Data.ShrineType == ShrineTypeEnum.MakeSacrifice)
        {
            // A right margin of 160 keeps the text clear of the item grid.
            SceneText.margin = new Vector4(0, 0, 160);

            // Counts placed items. Item n goes into the n-th child slot of SacrificeContent, so
            // the grid needs at least as many slots as there are listed items.
            int selectionIndex = 0;
            for (int i = 0; i < PartyManager.Instance.InventoryItems.Count; i++)
            {
                // Only ItemWorth sacrifices list items, and only items that cost more than zero.
                // Other sacrifice types leave the grid empty.
                if (Data.SacrificeType == ShrineSacrificeTypeEnum.ItemWorth && PartyManager.Instance.InventoryItems[i].GetCost(true) > 0)
                {

                    GameObject itemObj = Instantiate(ShrineItemPrefab);
                    itemObj.GetComponent<ItemOnObject>().item = PartyManager.Instance.InventoryItems[i];
                    itemObj.transform.SetParent(SacrificeContent.transform.GetChild(selectionIndex));
                    itemObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
                    itemObj.transform.GetChild(0).GetComponent<Image>().sprite = itemObj.GetComponent<ItemOnObject>().item.itemIcon.Art;

                    selectionIndex++;
                }
            }
        }
        else
        {
            SceneText.margin = new Vector4(0, 0, 0);
            // Removes the whole grid container two levels above the content, both for
            // non-sacrifice shrines and after a sacrifice.
            Destroy(SacrificeContent.parent.parent.gameObject);
        }
    }

    public void SetHeader(string text)
    {
        if (HeaderText != null) { HeaderText.SetText(text); }
    }

    protected string UpdateTextColors(string text)
    {
        // Applies the global main-color tagging first, then turns square brackets into light-blue
        // color spans. For example, "Gain [5] gold" becomes "Gain <color=#…>5</color> gold".
        text = Globals.GlobalStyles.ColoredTextWithTags(text, Globals.GlobalStyles.MainColorInt);
        text = text.Replace("[", "<color=#" + Globals.GlobalStyles.LightBlueColor.ToString("X") + ">");
        text = text.Replace("]", "</color>");
        return text;
    }

    public void SetText(string text)
    {
        SetText(text, true);
    }

    public void SetText(string text, bool showPanel)
    {
        // Literal backslash-n sequences in the data become real newlines before tags are replaced
        // and colors applied.
        text = text.Replace("\\n", "\n");
        string newText = Utility.ReplaceTagsInStringForDialogue(text);
        newText = UpdateTextColors(newText);
        SceneText.SetText(newText);

        // Panel height is the text height plus 24, with a minimum of 80, then the choice height is
        // added and 15 subtracted. For example, a text 40 high gives max(64, 80) = 80.
        float panelSize = Mathf.Max(SceneText.preferredHeight + 24, 80);
        mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, panelSize + mTextChoiceHeight - 15);

        // The panel is hidden on every text change, so each new text fades in again when showPanel
        // is true.
        canvasGroup.alpha = 0;

        // The raw text is kept so SetChoices can hide the divider when the body is empty.
        BodyText = text;
        if (text == "")
        {
            DivBottom.gameObject.SetActive(false);
        }

        if (showPanel)
        {
            StartCoroutine(ShowPanel());
        }
    }


    IEnumerator ShowPanel()
    {
        // Delay a frame so the layout gets set, or else the panel will shift into position over 1 frame
        yield return null;

        while (canvasGroup.alpha < 1)
        {
            // Fades in at 6 alpha per second, about a sixth of a second, then clamps to exactly 1.
            canvasGroup.alpha += 6 * Time.deltaTime;
            yield return null;
        }
        canvasGroup.alpha = 1;
    }


    public void HidePanel()
    {
        StartCoroutine(FadeOut());
    }

    /// <summary>
    /// Fades at the same rate as ShowPanel and destroys the whole UI object once it is transparent,
    /// so nothing may use it after HidePanel.
    /// </summary>
    IEnumerator FadeOut()
    {
        while (canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= 6 * Time.deltaTime;
            yield return null;
        }
        canvasGroup.alpha = 0;
        Destroy(gameObject);
    }


    public virtual void SetChoices()
    {
        // Existing buttons are shut down and destroyed first, because SetChoices runs again after
        // a sacrifice.
        foreach (GameObject go in mOptions)
        {
            go.GetComponent<ScriptedEventTextChoice>().Shutdown();
            Destroy(go.gameObject);
        }
        mOptions.Clear();
        mOptions = new List<GameObject>();

        // Make Sacrifice carries no option data and doesn't force a close, while Exit does force
        // one.
        if (Data.ShrineType == ShrineTypeEnum.MakeSacrifice)
        {
            if (!ShowingSacrificeResults)
            {
                AddDialogueChoice("SacrificeText", "Make Sacrifice", 0, ChoicesPanel, null, false);
            }
            AddDialogueChoice("ContinueText", "Exit", 0, ChoicesPanel, null, true);

        }
        else if (Data.ShrineOptions != null && Data.ShrineOptions.Count > 0)
        {
            // Options are numbered from 1 in their labels, carry their own option data, and each
            // one closes the dialog when pressed.
            for (int i = 0; i < Data.ShrineOptions.Count; i++)
            {
                AddDialogueChoice("TextChoice" + i, (i + 1).ToString() + ". " + Data.ShrineOptions[i].Text, i, ChoicesPanel, Data.ShrineOptions[i], true);
            }
        }
        else
        {
            AddDialogueChoice("ContinueText", "Exit", 0, ChoicesPanel, null, true);
        }

        mTextChoiceHeight = 0;

        // Buttons are stacked from the last one upward. Each is placed at the running height minus
        // 30, then 10 is added for the gap. For example, with two choices 20 high, the second sits
        // at 20 - 30 = -10, the first at 50 - 30 = 20, and the total height is 60.
        for (int i = mOptions.Count - 1; i >= 0; i--)
        {
            mTextChoiceHeight += mOptions[i].GetComponent<ScriptedEventTextChoice>().GetTextHeight();

            mOptions[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(0, mTextChoiceHeight - 30, 0);
            mTextChoiceHeight += 10;
        }

        //Update panel height
        float panelSize = SceneText.preferredHeight + SizeOffsetOfChoices;
        float textHeightPref = SceneText.preferredHeight;
        // Before a sacrifice, the panel is at least 260 high and the divider sits below at least
        // 150 of text, which leaves room for the item grid.
        if (Data.ShrineType == ShrineTypeEnum.MakeSacrifice && !ShowingSacrificeResults)
        {
            panelSize = Mathf.Max(panelSize, 260);
            textHeightPref = Mathf.Max(SceneText.preferredHeight, 150);
        }
        

        mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, panelSize + mTextChoiceHeight - 15);

        // The divider shows only when there are choices and non-empty body text, and it is placed
        // 74 below the bottom of the text area.
        if (mOptions.Count > 0 && BodyText != "")
        {
            DivBottom.gameObject.SetActive(true);
            DivBottom.anchoredPosition = new Vector2(DivBottom.anchoredPosition.x, Mathf.Round(-SceneText.GetComponent<RectTransform>().anchoredPosition.y - textHeightPref - 74));
        }
        else
        {
            DivBottom.gameObject.SetActive(false);
        }
    }

    protected void AddDialogueChoice(string gameObjectName, string text, int choiceIndex, Transform parent, ShrineDataObject.ShrineOption optionData, bool forceCloseOnPress)
    {
        // Gives the button its label, 1-based number, option data, close behaviour and a link back
        // to this UI. It is tracked in mOptions for layout and cleanup.
        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/Shrine/ShrineTextChoice.prefab"), Vector3.zero, Quaternion.identity);
        obj.name = gameObjectName;
        obj.transform.SetParent(parent);

        obj.GetComponent<ShrineTextChoice>().ShowReactions = false;
        obj.GetComponent<ShrineTextChoice>().OptionData = optionData;
        obj.GetComponent<ShrineTextChoice>().SetText(text, choiceIndex + 1);
        obj.GetComponent<ShrineTextChoice>().ForceCloseOnPress = forceCloseOnPress;
        obj.GetComponent<ShrineTextChoice>().UiRef = this;

        mOptions.Add(obj);
    }

    public void SacrificeItem(Item item)
    {
        // Results mode is set first, so InitItemSelection removes the grid.
        ShowingSacrificeResults = true;
        InitItemSelection();

        // Options are checked from last to first, and the first whose requirement the item's cost
        // strictly exceeds pays out. For example, with requirements 10, 50 and 100 and an item
        // costing 60, index 2 fails and index 1 matches. The item is removed only on a match.
        for (int i = Data.ShrineOptions.Count-1; i >= 0; i--)
        {
            if (item.GetCost(true) > Data.ShrineOptions[i].RequirementAmount)
            {
                GuildManager.Instance.RemoveItemFromGuildInventory(item);
                // The effect is applied without closing, so the result text and an Exit choice
                // replace the dialog content.
                HandleOptionSelection(Data.ShrineOptions[i], false);

                SetText(Data.ShrineOptions[i].Text);
                SetChoices();
                return;
            }
        }

        SetText(Data.WrongSacrificeMsg);
        SetChoices();
    }

    public void Close()
    {
        StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
        HidePanel();

    }

    public void HandleOptionSelection(ShrineDataObject.ShrineOption option, bool forceClose)
    {
        if (option != null)
        {
            // Effects that pick a member choose only among the alive party members.
            IList<BaseClass> partyMembers = PartyManager.Instance.GetCurrentAliveParty(false, true);
            switch (option.Effect)
            {
                // Variable must be a whole number. The member with the lowest current HP is healed
                // by that amount, and ties go to the earlier member. A value that won't parse is
                // only logged, and an empty party changes nothing.
                case ShrineEffectEnum.HpChangeWeakest:
                    int amount = 0;
                    if (!int.TryParse(option.Variable, out amount))
                    {
                        Debug.LogError("Tried to resolve a shrine but the variable was not a number | " + option.ToString());
                        break;
                    }
                    BaseClass weakestPartyMember = null;
                    float weakest = 9999999;
                    for (int i = 0; i < partyMembers.Count; i++)
                    {
                        float partyMemberHp = partyMembers[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
                        if (partyMemberHp < weakest)
                        {
                            weakest = partyMemberHp;
                            weakestPartyMember = partyMembers[i];
                        }
                    }

                    if (weakestPartyMember == null)
                    {
                        break;
                    }

                    weakestPartyMember.HealSelf(amount);
                    break;
                case ShrineEffectEnum.ReceiveGold:
                    int goldAmount = 0;
                    if (!int.TryParse(option.Variable, out goldAmount))
                    {
                        Debug.LogError("Tried to resolve a shrine but the variable was not a number | " + option.ToString());
                        break;
                    }
                    GuildManager.Instance.ModifyGold(goldAmount, GuildManager.GoldOriginType.Looted);
                    break;
                default:
                    // Any other effect is stored with its raw variable string in the party's
                    // active shrine effects and is not applied here.
                    PartyManager.ShrineEffect effect = new PartyManager.ShrineEffect();
                    effect.effect = option.Effect;
                    effect.value = option.Variable;
                    PartyManager.Instance.ActiveShrineEffects.Add(effect);
                    break;
            }
        }
        else
        {
            // With no option data on a sacrifice shrine, the item whose highlight is active is
            // looked up. If none is highlighted, nothing happens.
            if (Data.ShrineType == ShrineTypeEnum.MakeSacrifice)
            {
                //Find out which item is being selected
                GameObject[] objs = GameObject.FindGameObjectsWithTag("SacrificeItem");
                Item selectedItem = null;
                for (int i = 0; i < objs.Length; i++)
                {
                    if (objs[i].GetComponent<ClickHighlightItem>().Highlight.activeInHierarchy)
                    {
                        selectedItem = objs[i].GetComponent<ItemOnObject>().item;
                        break;
                    }
                }

                if (selectedItem != null)
                {
                    SacrificeItem(selectedItem);
                }
            }
        }
        


        // Closing runs after the effect, so a forced close still applies it.
        if (forceClose)
        {
            Close();
        }
    }


}
