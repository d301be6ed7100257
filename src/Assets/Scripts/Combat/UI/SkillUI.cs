/*
 * Drives one hotbar skill icon: it shows the skill's ally/enemy indicator, charge pips and
 * rebindable shortcut label, hides itself while combat is WAITING, and turns hover and click into
 * calls on the combat engine and the skillbar. SkillbarBase assigns the skill through
 * SetToolTipItemInfo and then adjusts SetUsable and SetActive. Together, mActive and mIsUsable
 * decide whether hover and use do anything. When either one switches on, mCheckForMouseOver makes
 * the next Update replay the hover for a pointer already resting on the icon. Hovering opens the
 * inherited tooltip, highlights the icon through SkillbarUI and notifies the engine; leaving
 * undoes the highlight and notifies the engine again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// this is the only script for handling a ui skill icon
public class SkillUI : ShowHideOnMouseOver, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Found by tag in Start. Update reads the combat state from it, and UseAbility hands the
    /// chosen skill to it.
    /// </summary>
    private CombatEngineTIO mCombatEngine;
    private SkillbarUI mSkillbar;

    // main text object
    [SerializeField]
    private TextMeshProUGUI ShortcutText;

    [SerializeField]
    private Transform NumChargesRemaining;

    [SerializeField]
    private Image OffensiveIndicator;

    [SerializeField]
    private Image DefensiveIndicator;

    /// <summary>
    /// SkillbarUI keyboard navigation reads this to set its CurIndex and to step to neighbouring
    /// slots.
    /// </summary>
    public int AbilityIndex = -1;

    /// <summary>
    /// False while combat is WAITING; together with mIsUsable it gates UseAbility. Start sets it
    /// false before the first frame.
    /// </summary>
    private bool mActive = true;

    /// <summary>
    /// Holds the last value given to SetUsable, possibly narrowed by PlayerSkill.CanUseSkill.
    /// </summary>
    private bool mIsUsable = true;

    /// <summary>
    /// SkillbarUI picks the large or the small highlight frame from this, and it shows the
    /// selection frame only when this is true.
    /// </summary>
    public bool UseLargeHighlight = true;

    private BaseSkill mSkill;

    /// <summary>
    /// Set on pointer enter even when the icon is gated, so a later activation can replay the
    /// hover.
    /// </summary>
    public bool IsMouseOver = false;

    /// <summary>
    /// One-frame request, consumed by Update, to replay the hover after the icon becomes active or
    /// usable.
    /// </summary>
    private bool mCheckForMouseOver = false;

    public BaseSkill Skill
    {
        get { return mSkill; }
    }

    // Use this for initialization
    public void Start()
    {
        UiLayer = "UiTooltip";
        mCombatEngine = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();
        mSkillbar = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();

        // The icon starts inactive; Update turns it on during the first active-combat frame whose
        // state is not WAITING.
        SetActive(false);
    }

    // Must subscribe in OnEnable, not in Start because we are disabled in the beginning
    public void OnEnable()
    {
        TioInputManager.rebindComplete += UpdateUI;
    }

    // Must remove the event subscription when disabled, otherwise we will get an error
    public void OnDisable()
    {
        TioInputManager.rebindComplete -= UpdateUI;
    }

    // Will be called when an action has been rebinded
    private void UpdateUI()
    {
        if (ShortcutText != null)
        {
            // The label is looked up for this specific icon and uppercased, so it follows
            // rebinding.
            ShortcutText.SetText(TioInputManager.Instance.GetShortCutKey(this).ToUpperInvariant());
        }
    }

    public void SetToolTipItemInfo(BaseSkill baseSkill)
    {
        if (OffensiveIndicator != null)
        {
            // A null skill hides both indicators; otherwise exactly one is shown, chosen by
            // ForUseOnAlly.
            OffensiveIndicator.gameObject.SetActive(baseSkill != null && !baseSkill.ForUseOnAlly);
            DefensiveIndicator.gameObject.SetActive(baseSkill != null && baseSkill.ForUseOnAlly);
        }

        mSkill = baseSkill;

        // Charge pips apply only to a PlayerSkill; other skills leave the pip container as it was.
        if (NumChargesRemaining != null && mSkill != null && baseSkill is PlayerSkill)
        {
            PlayerSkill ps = (PlayerSkill)baseSkill;
            if (ps.IsUnlocked)
            {
                NumChargesRemaining.gameObject.SetActive(true);
                // Example with 4 pip children, MaxUses 3 and CurrentUsesRemaining 1: pip 0 is
                // shown with its second child hidden, pips 1 and 2 are shown with their second
                // child shown, and pip 3 is hidden.
                for (int i = 0; i < NumChargesRemaining.childCount; i++)
                {
                    if (i < ps.UpgradeData.MaxUses)
                    {
                        NumChargesRemaining.GetChild(i).gameObject.SetActive(true);
                        if (i < ps.UpgradeData.CurrentUsesRemaining)
                        {
                            NumChargesRemaining.GetChild(i).GetChild(1).gameObject.SetActive(false);
                        }
                        else
                        {
                            NumChargesRemaining.GetChild(i).GetChild(1).gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        NumChargesRemaining.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                NumChargesRemaining.gameObject.SetActive(false);
            }
        }

        if (ShortcutText != null)
        {
            ShortcutText.SetText(TioInputManager.Instance.GetShortCutKey(this).ToUpperInvariant());
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Polled every frame. Outside active combat, mActive is left as it was.
        if (mCombatEngine != null && mCombatEngine.IsCombatActive)
        {
            CombatState state = mCombatEngine.CurrentCombatState;

            if (state == CombatState.WAITING)
            {
                SetActive(false);
            }
            else
            {
                SetActive(true);
            }
        }

        // Pointer enter may have fired while the icon was gated, so the hover is replayed once it
        // becomes active or usable.
        if (mCheckForMouseOver)
        {
            mCheckForMouseOver = false;

            if (IsMouseOver)
            {
                OnMouseOverEvent();
            }
        }
    }

    /// <summary>
    /// Returns true only on an ally's turn for a PlayerSkill that is not unlocked; on an enemy turn
    /// it is always false.
    /// </summary>
    public bool IsLocked()
    {
        BaseClass hero = CombatEngineTIO.Instance.GetCurrentCharactersTurn();

        if (hero.IsGoodGuy)
        {
            BaseSkill skill = mSkill;
            if (skill.IsPlayerSkill && !((PlayerSkill)skill).IsUnlocked)
            {
                return true;
            }
        }

        return false;
    }

    public virtual void OnMouseOverEvent()
    {
        // The hover shows only on an ally turn, for a skill that is not a locked PlayerSkill,
        // outside the WAITING state.
        if (CombatEngineTIO.Instance.IsCurrentTurnAlly)
        {
            if (!mSkill.IsPlayerSkill || ((PlayerSkill)mSkill).IsUnlocked)
            {
                if (CombatEngineTIO.Instance.CurrentCombatState != CombatState.WAITING)
                {
                    // Calls the inherited enter handler with no event data, so the hover can also
                    // be replayed from code.
                    base.OnPointerEnter(null);

                    // Place the tooltip at the bottom left corner of each relevant ability
                    mLoadedObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-50f, 50f);

                    mSkillbar.HighlightAbility(this);

                    // An unusable skill still gets its tooltip and highlight, but the engine is
                    // not told about the hover.
                    if (mIsUsable)
                    {
                        CombatEngineTIO.Instance.SkillUiMouseOver(mSkill);
                    }
                }
            }
        }
    }

    public void SetUsable(bool isUsable)
    {
        // If the icon becomes usable while the pointer is over it, the hover is replayed at once.
        if (mActive && isUsable)
        {
            if (IsMouseOver)
            {
                if (StateManager.Instance.CurrentGameState == GameState.Combat)
                {
                    if (CombatEngineTIO.Instance.GetCurrentCharactersTurn().IsGoodGuy)
                    {
                        if (!mSkill.IsPlayerSkill || ((PlayerSkill)mSkill).IsUnlocked)
                        {
                            OnMouseOverEvent();
                        }
                    }
                }
            }
        }

        // Computed before mIsUsable is overwritten, so it is true only on a false-to-true change;
        // any other call clears a pending request.
        mCheckForMouseOver = isUsable && !mIsUsable;

        mIsUsable = isUsable;

        // CanUseSkill can only turn true into false here, never the reverse.
        if (mIsUsable && mSkill is PlayerSkill)
        {
            mIsUsable = ((PlayerSkill)mSkill).CanUseSkill;
        }

        // Only restores full white; dimmed colours are set by the skillbar.
        if (mActive && mIsUsable)
        {
            GetComponent<Image>().color = Color.white;
        }
    }

    public void SetActive(bool active)
    {
        // Same transition rule as SetUsable. Whichever of the two runs last decides the pending
        // request.
        mCheckForMouseOver = active && !mActive;

        mActive = active;

        if (mActive && mIsUsable)
        {
            GetComponent<Image>().color = Color.white;
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        IsMouseOver = true;

        if (mActive)
        {
            if (StateManager.Instance.CurrentGameState == GameState.Combat)
            {
                if (CombatEngineTIO.Instance.GetCurrentCharactersTurn().IsGoodGuy)
                {
                    // The null check is needed because this can fire before SetToolTipItemInfo has
                    // assigned a skill.
                    if (mSkill != null && (!mSkill.IsPlayerSkill || ((PlayerSkill)mSkill).IsUnlocked))
                    {
                        OnMouseOverEvent();
                    }
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks go through the same gate as the keyboard shortcuts polled in SkillbarUI.Update.
        UseAbility();
    }

    public virtual void UseAbility()
    {
        if (mActive && mIsUsable)
        {
            if (StateManager.Instance.CurrentGameState == GameState.Combat)
            {
                if (mSkill != null)
                {
                    if (!mSkill.IsPlayerSkill || ((PlayerSkill)mSkill).IsUnlocked)
                    {
                        if (mLoadedObject != null)
                        {
                            // Removes the open tooltip before the engine acts on the skill.
                            Destroy(mLoadedObject);
                        }

                        mCombatEngine.UseAbility(mSkill);
                        FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);
                    }
                }
            }
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        IsMouseOver = false;
        base.OnPointerExit(eventData);
        if (mActive && mSkillbar != null)
        {
            mSkillbar.HideHighlight();
            // The engine exit notice depends only on usable and unlocked; it does not check turn
            // owner or combat state.
            if (mIsUsable && mSkill != null)
            {
                if (!mSkill.IsPlayerSkill || ((PlayerSkill)mSkill).IsUnlocked)
                {
                    CombatEngineTIO.Instance.SkillUiMouseExit(mSkill);
                }
            }
        }
    }
}
