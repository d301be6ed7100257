/*
 * Drives one character's stat box in the combat and dungeon UI: HP and spirit fills, bleed-out
 * pips, injury icons, buff and debuff icons, reaction text and a hover details panel. SetCharacter
 * binds the box to a BaseClass held in mCharacter, which most other methods then read, so it must
 * be called before fills, pips or hover logic run. EventManager subscriptions made in OnEnable and
 * dropped in OnDisable refresh level-up, broken-gear, targeting and critical-injury state, and
 * each handler acts only for the bound character. Pointer hover goes through OnOver, OnOff and a
 * delayed hide coroutine, while dragging in dungeon tile view reorders the party through
 * PlayerTeamStatsUI. UseItemMode switches clicks from opening the gear screen to using the
 * selected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TinyTween;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UI widget that shows a character's combat stats.
/// </summary>
public class PlayerStatsUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Full width in pixels of the spirit bar; SetSpiritPercent scales it by the percent and caps
    /// it at this value.
    /// </summary>
    protected static int BAR_WIDTH = 100;
    /// <summary>
    /// Side length of the square HP and heal fills; subclasses may override it, and both fill
    /// heights are computed against it.
    /// </summary>
    protected virtual float IconSize { get { return 100; } }

    /// <summary>
    /// Position of this box in the party list, compared with the slot under the cursor while
    /// dragging.
    /// </summary>
    public int CurrentSlotIndex { get; set; }

    [SerializeField] private GameObject TargetBorder;
    [SerializeField] private Image Selection;
    private Image mTargetHighlight;
    [SerializeField] private RectTransform mBleedOutContainer;
    [SerializeField] private RectTransform mBuffsDebuffsAndInjuriesContainer;
    [SerializeField] private RectTransform mInjuriesContainer;
    public GameObject BleedOutPip;
    public RectTransform Rect;
    [SerializeField] public EnemyHoverDetailsUi HoverStatsUi;
    [SerializeField] protected InjuryIconUI HeadInjury;	
    [SerializeField] protected InjuryIconUI TorsoInjury;	
    [SerializeField] protected InjuryIconUI LegInjury;	
    [SerializeField] protected InjuryIconUI ArmInjury;
    [SerializeField] protected TextMeshProUGUI ClassIcon;
    [SerializeField]
    protected Image LevelUpIcon;
    [SerializeField] GameObject PositiveReaction;
    [SerializeField] GameObject NegativeReaction;
    [SerializeField] GameObject NeutralReaction;
    [SerializeField] GameObject BrokenGear;
    [SerializeField]
    public GameObject Fader;
    [SerializeField] protected Image BloodFill;
    [SerializeField] protected Image HealFill;
    [SerializeField] protected Image Focus;
    [SerializeField] private Image Spirit;
    [SerializeField] private TioPortraits PlayerIcon;
    [SerializeField] public TextMeshProUGUI HpText;
    [SerializeField] public TextMeshProUGUI FocusText;
    [SerializeField] public TextMeshProUGUI SpiritText;
    [SerializeField] public TextMeshProUGUI ExtraText;
    private TextMeshProUGUI CharacterName;
    private PaperDollUI PaperDoll;
    public BaseClass mCharacter;
    [SerializeField] private RectTransform mBuffsDebuffsContainer;
    private bool HasSpiritBar;
    private bool mAnimatingHealth;
    [SerializeField] private CharacterPortraitUI CharacterPortrait;
    /// <summary>
    /// True after SetMode(false): clicks use the selected inventory item on this character, the box
    /// is not brought to front, the hover panel stays hidden on targeting and OnOff skips its hide
    /// delay.
    /// </summary>
    public bool UseItemMode;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Reordering only starts from dungeon tile view, and the state change below is what lets
        // OnDrag move the box.
        if (StateManager.Instance.CurrentGameState == GameState.DungeonTileView)
        {
            mUiWindowBeingDragged = this.gameObject;
            var origParent = transform.parent;
            // Parenting to the root and straight back keeps the same parent but leaves the box as
            // its last child, so it draws above the other boxes while dragged.
            transform.SetParent(transform.root);
            transform.SetParent(origParent);
            StateManager.Instance.ChangeGameState(GameState.ChangingPartyOrder);
        }
    }

    /// <summary>
    /// Static, so it is shared by all instances and only one box counts as being dragged;
    /// HandleStopDrag clears it.
    /// </summary>
    public static GameObject mUiWindowBeingDragged;
    public void OnDrag(PointerEventData eventData)
    {
        if (StateManager.Instance.CurrentGameState == GameState.ChangingPartyOrder)
        {
            if (mUiWindowBeingDragged != null)
            {
                // Only the vertical position follows the cursor; x is kept so the box stays in its
                // column.
                transform.position = new Vector3(transform.position.x, TioInputManager.Instance.CursorPosition.y, 0);
                var party = transform.parent.GetComponent<PlayerTeamStatsUI>();

                // The slot is the box's downward offset divided by the slot height, rounded and
                // clamped to the party range. Example: slot height 100 and local y of -240 give
                // 2.4, rounded to 2; with a party of two the clamp makes it 1.
                var newIndex = Mathf.Max(0, Mathf.Min(PartyManager.Instance.GetCurrentParty().Count - 1, Utility.RoundToInt(-transform.localPosition.y / party.PLAYER_STAT_BOX_SIZE)));
                if (newIndex != CurrentSlotIndex)
                {
                    // The list is reordered as soon as the slot under the cursor changes, not only
                    // when the box is dropped.
                    party.MoveItemInList(newIndex, CurrentSlotIndex);
                    CurrentSlotIndex = newIndex;
                }
            }
        }
        else
        {
            // If the game state has left party reordering while the drag is still going, the drag
            // is ended here.
            HandleStopDrag();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        HandleStopDrag();
    }

    /// <summary>
    /// Runs on drag end and from OnDrag once the state is no longer reordering. It returns to tile
    /// view, then, only if a drag was in progress, clears the shared drag field, passes the final
    /// slot as both arguments of MoveItemInList and clears the camera player.
    /// </summary>
    private void HandleStopDrag()
    {
        if (StateManager.Instance.CurrentGameState == GameState.ChangingPartyOrder)
        {
            StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
        }

        if (mUiWindowBeingDragged != null)
        {
            mUiWindowBeingDragged = null;
            transform.parent.GetComponent<PlayerTeamStatsUI>().MoveItemInList(CurrentSlotIndex, CurrentSlotIndex);
            CameraAnimManager.Instance.ClearPlayer();
        }
    }

    public virtual void Awake()
    {
        // Cached for the drag code and for callers that position the box.
        Rect = GetComponent<RectTransform>();
        if (BrokenGear != null)
        {
            BrokenGear.gameObject.SetActive(false);
        }
        // The paper doll and name label are optional children found by name; later code
        // null-checks both fields.
        if (transform.Find("PaperDoll") != null)
        {
            PaperDoll = (transform.Find("PaperDoll").GetComponent<PaperDollUI>());
        }

        if (transform.Find("CharacterName") != null)
        {
            CharacterName = transform.Find("CharacterName").GetComponent<TextMeshProUGUI>();
            CharacterName.SetText("");
        }

        if (ExtraText != null)
        {
            ExtraText.SetText("");
        }
        if (LevelUpIcon != null)
        {
            LevelUpIcon.gameObject.SetActive(false);
        }
        if (HealFill != null)
        {
            HealFill.gameObject.SetActive(false);
        }

        // Selection must be assigned, since both calls touch it unguarded; the box starts
        // unhighlighted with an opaque selection color.
        HideHighlight();
        HideTargetInfo();
    }

    /// <summary>
    /// HealFill must be assigned and mCharacter bound. The preview is sized from the current
    /// BloodFill height, so SetHealthPercent should have run first.
    /// </summary>
    public void SetHealPreviewVisibility(bool visible, float healAmount = 0)
    {
        HealFill.gameObject.SetActive(visible);
        if (visible)
        {
            // mod is the heal as a fraction of max HP, and the current HP fraction is recovered
            // from BloodFill, whose height is the missing share of IconSize. Example: IconSize
            // 100, BloodFill height 40, heal 20 of max 100: mod 0.2, size min(1, 0.6 + 0.2) = 0.8,
            // HealFill height 100 - 80 = 20. Overheal caps size at 1, giving height 0.
            float mod = healAmount / (float)mCharacter.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP);
            float size = Mathf.Min(1f, (IconSize - BloodFill.rectTransform.sizeDelta.y) / IconSize + mod);
            HealFill.rectTransform.sizeDelta = new Vector2(IconSize, Mathf.Min(IconSize, IconSize - size * IconSize));
        }
    }

    /// <summary>
    /// The true branch is the normal layout with injuries under the box, and it re-runs the
    /// bleed-out layout because that also sets the buff container offset; the false branch enters
    /// use-item layout and zeroes that offset itself.
    /// </summary>
    public void SetMode(bool injuriesOnRightSide)
    {
        if (injuriesOnRightSide)
        {
            UseItemMode = false;
            mInjuriesContainer.anchoredPosition = new Vector2(0, -123);
            UpdateBleedOutPips();
        }
        else
        {
			UseItemMode = true;
            mInjuriesContainer.anchoredPosition = new Vector2(-150, 10);
            mBuffsDebuffsAndInjuriesContainer.anchoredPosition = new Vector2(0, 0);
        }
    }

    public void UpdateBuffDebuffInfo()
    {
        // Refreshes the text of each buff and debuff icon currently under the container.
        foreach (var buff in mBuffsDebuffsContainer.GetComponentsInChildren<BuffDebuffMouseOverUI>())
        {
            buff.UpdateText();
        }
    }

    public Vector2 GetDialoguePosition()
    {
        return ExtraText.GetComponent<RectTransform>().anchoredPosition;
    }

    public void ShowHighlight()
    {
        Selection.gameObject.SetActive(true);
    }

    public void HideHighlight()
    {
        Selection.gameObject.SetActive(false);
    }

    /// <summary>
    /// Targeting makes the selection image transparent rather than hiding it, and HideTargetInfo
    /// restores white; subclasses can extend both.
    /// </summary>
    public virtual void ShowTargetInfo(BaseClass caster, BaseSkill skill, BaseClass target)
    {
        Selection.color = new Color(0,0,0,0);
    }
    
    public virtual void HideTargetInfo()
    {
        Selection.color = Color.white;
    }

    /// <summary>
    /// Only acts for good-guy characters whose reaction objects are assigned. All three reaction
    /// objects are hidden first, and trait display names are joined with ", ", so traits A and B
    /// read "A, B". Negative wraps the text in red; Neutral and any other value fall to the default
    /// and clear the text.
    /// </summary>
    public void ShowReaction(DialogueReactionType reaction, List<CharacterTrait> trait)
    {
        if (mCharacter.IsGoodGuy && PositiveReaction != null)
        {
            PositiveReaction.SetActive(false);
            NegativeReaction.SetActive(false);
            NeutralReaction.SetActive(false);
            List<string> traits = new List<string>();
            foreach (var t in trait)
            {
                traits.Add(CharacterTraitObject.GetTraitDisplayName(t));
            }
            string traitString = string.Join(", ", traits);
            switch (reaction)
            {
                case DialogueReactionType.DisplayOnly:
                    ExtraText.SetText(traitString);
                    break;
                case DialogueReactionType.Positive:
                    ExtraText.SetText(traitString);
                    PositiveReaction.SetActive(true);
                    break;
                case DialogueReactionType.Negative:
                    ExtraText.SetText("<color=red>" + traitString + "</color>");
                    NegativeReaction.SetActive(true);
                    break;
                default:
                    ExtraText.SetText("");
                    break;
            }
        }
    }
    
    /// <summary>
    /// Binds the character the other methods read. Class icon, injuries and level-up icon are
    /// filled only for good guys, so those fields are needed only on such boxes. The level-up icon
    /// is only switched on here; Awake hides it and the finished-leveling handler hides it again.
    /// The hover panel is filled but left hidden, and the neutral reaction with no traits clears
    /// ExtraText.
    /// </summary>
    public virtual void SetCharacter(BaseClass character)
    {
        mCharacter = character;
        if (character.IsGoodGuy)
        {
            ClassIcon.SetText(character.ClassIcon);
            HeadInjury.UpdateInjuries(character, InjuryLocationCategory.head);
            TorsoInjury.UpdateInjuries(character, InjuryLocationCategory.torso);
            ArmInjury.UpdateInjuries(character, InjuryLocationCategory.arm);
            LegInjury.UpdateInjuries(character, InjuryLocationCategory.leg);
            if (character.HasLevelUpPointsToSpend)
            {
                LevelUpIcon.gameObject.SetActive(true);
            }
            LevelUpIcon.GetComponent<PlayerStatsUiLevelUpIcon>().Character = character;
        }
        
        if (PaperDoll != null)
        {
            PaperDoll.SetCharacter(character);
        }

        if (CharacterName != null)
        {
            CharacterName.SetText(character.CharacterInfo.FirstLastName);
        }

        if (PlayerIcon != null)
        {
            PlayerIcon.SetCharacter(character);
        }
        HoverStatsUi.SetData(character);
        HoverStatsUi.gameObject.SetActive(false);
        UpdateBleedOutPips();

        ShowReaction(DialogueReactionType.Neutral, new List<CharacterTrait>());
    }

    public void OnTakeDamage()
    {
        if(CharacterPortrait != null)
        {
            CharacterPortrait.RunAttackAnim();
        }
    }

    /// <summary>
    /// Redraws the optional paper doll and, for good guys, the four injury icons from the bound
    /// character's current state.
    /// </summary>
    public void UpdatePaperDoll()
    {
        if (PaperDoll != null)
        {
            PaperDoll.UpdateCharacter();
        }        
        if(mCharacter.IsGoodGuy)
        {
            HeadInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.head);
            TorsoInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.torso);
            ArmInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.arm);
            LegInjury.UpdateInjuries(mCharacter, InjuryLocationCategory.leg);
        }
    }

    /// <summary>
    /// Walks the pip children from last to first, so pips are used from the end of the container.
    /// The first TotalBleedOutPips children met are used, and each one's first child is active
    /// while its count is below CurrentBleedOutPips; the rest are deactivated. Example: 5 children,
    /// 3 total, 1 current: child 4 is filled, children 3 and 2 are empty, children 1 and 0 are
    /// hidden.
    /// </summary>
    private void ShowBleedOut()
    {
        if (mBleedOutContainer != null)
        {
            int index = 0;
            for (int i = mBleedOutContainer.childCount - 1; i >= 0; i--)
            {
                if (index >= mCharacter.TotalBleedOutPips)
                {
                    mBleedOutContainer.GetChild(i).gameObject.SetActive(false);
                    continue;
                }

                var child = mBleedOutContainer.GetChild(i);
                child.GetChild(0).gameObject.SetActive(index < mCharacter.CurrentBleedOutPips);

                index++;
            }
        }
    }

    private void OnEnable()
    {
        // Each subscription has a matching removal in OnDisable, so a disabled box gets no
        // callbacks; the events are shared by all boxes, so each handler checks the character
        // itself.
        EventManager.Instance.OnCharacterTargetted += Instance_OnCharacterTargetted;
        EventManager.Instance.OnCharacterLevelUp += Instance_OnCharacterLevelUp;
        EventManager.Instance.OnCharacterFinishedLevelingUp += Instance_OnCharacterFinishedLevelingUp;
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnGearEquipmentChange += Instance_OnGearEquipmentChange;
        // One handler serves equip, remove and zero-durability events, since it recomputes the
        // broken state from scratch each time.
        EventManager.Instance.OnGearEquipmentRemoved += Instance_OnGearEquipmentChange;
        EventManager.Instance.OnGearHit0Durability += Instance_OnGearEquipmentChange;
    }

    /// <summary>
    /// Flags broken gear when any equipped Equipment that can break has a durability percent at or
    /// below zero; items that cannot break never count, and the scan stops at the first broken
    /// item.
    /// </summary>
    private void Instance_OnGearEquipmentChange(BaseClass user, Equipment eq)
    {
        if (user != mCharacter) return;
        var brokenGear = false;
        foreach (var x in user.GetEquippedItems())
        {
            if (x != null && x is Equipment)
            {
                Equipment item = (Equipment)x;
                if (item.Durability.CanBreak)
                {
                    if (item.Durability.DurabilityPercent <= 0)
                    {
                        brokenGear = true;
                        break;
                    }
                }
            }
        }
        // Unity's object-to-bool conversion makes this a null check for the optional icon.
        if (BrokenGear)
        {
            BrokenGear.gameObject.SetActive(brokenGear);
        }

    }

    /// <summary>
    /// At the start of the bound character's turn, each injury's definition at tier offset 1 is
    /// looked up; if any of its debuffs maps to an effect of type Dead, a red critical-injury
    /// status line is added. The inner break limits this to one line per injury, and injuries with
    /// no such definition are skipped.
    /// </summary>
    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        if (user == mCharacter)
        {
            foreach (var injury in mCharacter.GetInjuries())
            {
                var injuryObj = InjuriesManager.Instance.GetInjuryByTierOffset(injury.TypeEnum, injury.InjuryTier, 1);
                if (injuryObj == null) continue;
                foreach (var effect in injuryObj.Debuffs)
                {
                    if (InjuriesManager.Instance.InjuryEffectsDictionary.TryGetValue(effect, out var effectObject)
                    && effectObject.TypeEnum == InjuryEffectEnum.Dead)
                    {
                        mCharacter.AddStatusText("<color=red>Critical injury! " + injury.InjuryLabel + "</color>");
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the level-up icon only once the character has no points left, so partial spending
    /// keeps it visible.
    /// </summary>
    private void Instance_OnCharacterFinishedLevelingUp(BaseClass character)
    {
        if(character == mCharacter && LevelUpIcon != null)
        {
            if (!character.HasLevelUpPointsToSpend)
            {
                LevelUpIcon.gameObject.SetActive(false);
            }
        }
    }

    private void Instance_OnCharacterLevelUp(BaseClass character)
    {
        if (character == mCharacter && LevelUpIcon != null)
        {
            LevelUpIcon.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        EventManager.Instance.OnCharacterTargetted -= Instance_OnCharacterTargetted;
        EventManager.Instance.OnCharacterLevelUp -= Instance_OnCharacterLevelUp;
        EventManager.Instance.OnCharacterFinishedLevelingUp -= Instance_OnCharacterFinishedLevelingUp;
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnGearEquipmentChange -= Instance_OnGearEquipmentChange;
        EventManager.Instance.OnGearEquipmentRemoved -= Instance_OnGearEquipmentChange;
        EventManager.Instance.OnGearHit0Durability -= Instance_OnGearEquipmentChange;
    }

    private void UpdateExtraText()
    {
    }

    /// <summary>
    /// Targeting shows the target border and, outside use-item mode, the hover details panel;
    /// untargeting hides both.
    /// </summary>
    private void Instance_OnCharacterTargetted(BaseClass character, bool show)
    {
        if (character == mCharacter)
        {
            TargetBorder.gameObject.SetActive(show);
            if (!UseItemMode)
            {
                this.HoverStatsUi.gameObject.SetActive(show);
            }

            if (ExtraText != null)
            {
                if (show)
                {
                    UpdateExtraText();
                }
            }
        }
    }

    public void UpdateBleedOutPips()
    {
        if (mBleedOutContainer != null)
        {
            // Pips are shown when the character is knocked down or has lost any pip; then the buff
            // container shifts 24 pixels right, otherwise it returns to zero.
            if (mCharacter.IsKnockedDown || (mCharacter.CurrentBleedOutPips < mCharacter.TotalBleedOutPips))
            {
                mBuffsDebuffsAndInjuriesContainer.anchoredPosition = new Vector2(24, 0);

                mBleedOutContainer.gameObject.SetActive(true);
                ShowBleedOut();
            }
            else
            {
                mBuffsDebuffsAndInjuriesContainer.anchoredPosition = new Vector2(0, 0);

                mBleedOutContainer.gameObject.SetActive(false);
            }

            // Forces the parent layout to recalculate now, so the container's new size and
            // position apply this frame rather than at the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(mBleedOutContainer.transform.parent.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Bleed-out pips are refreshed first on each call. The HP text is clamped at zero, and
    /// BloodFill's height is the missing share of IconSize: with IconSize 100 and a stat Percent of
    /// 0.25 it is 75, and a negative Percent is capped at 100.
    /// </summary>
    public virtual void SetHealthPercent(float percent)
    {
        UpdateBleedOutPips();

        var stat = mCharacter.GetSubStat(CharacterEnums.CharacterSubStats.HP);
        this.HpText.SetText(Math.Max(0f, stat.CalculatedValue).ToString());
        BloodFill.rectTransform.sizeDelta = new Vector2(IconSize, Mathf.Min(IconSize, IconSize - stat.Percent * IconSize));
    }

    public void SetSpiritPercent(float percent)
    {
        if (Spirit != null)
        {
            // Width scales with percent and caps at BAR_WIDTH, so 0.4 gives 40 pixels. The image
            // is disabled at zero or below, and the number is only shown while below full.
            var size = Mathf.Min(BAR_WIDTH * percent, BAR_WIDTH);
            Spirit.enabled = percent > 0;
            Spirit.rectTransform.sizeDelta = new Vector2(size, Spirit.rectTransform.sizeDelta.y);
            SpiritText.gameObject.SetActive(percent < 1);
            var stat = mCharacter.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT);
            if (percent < 1)
            {
                this.SpiritText.SetText(stat.CalculatedValue.ToString());
            }
        }
    }
    public BuffDebuffMouseOverUI AddBuff(BuffBase buff)
    {
        return AddBuffDebuffIcon(mBuffsDebuffsContainer.transform, buff);
    }

    public BuffDebuffMouseOverUI AddDebuff(DebuffBase debuff)
    {
        return AddBuffDebuffIcon(mBuffsDebuffsContainer.transform, debuff);
    }

    /// <summary>
    /// Instantiates the buff icon prefab under the container keeping its local layout, names it
    /// after the buff so RemoveBuffDebuff can find it, and starts the coroutine with skipAnim true,
    /// which only updates the text now. When ResourcePrefab is empty, the sprite is loaded from the
    /// status folder using ResourceIcon plus ".png".
    /// </summary>
    private BuffDebuffMouseOverUI AddBuffDebuffIcon(Transform iconContainer, TempAttributeModBase buffDebuff)
    {
        var obj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/BuffIcon.prefab"), Vector3.zero, Quaternion.identity);
        obj.transform.SetParent(iconContainer, false);

        var buffUi = obj.GetComponent<BuffDebuffMouseOverUI>();
        buffUi.SetBuffOrDebuff(buffDebuff);
        buffUi.name = buffDebuff.Name;

        StartCoroutine(_animateBuffIntoPosition(buffUi, true));
        if (buffDebuff.ResourcePrefab == "")
        {
            var img = obj.GetComponentInChildren<Image>();
            img.sprite = Loader.Instance.LoadSpriteAsset(BuffBase.RESOURCE_STATUS_FOLDER + buffDebuff.ResourceIcon + ".png", BundleEnum.UiArt);
            img.gameObject.name = buffDebuff.ResourceIcon;
        }

        return buffUi;
    }

    /// <summary>
    /// With skipAnim false, the icon is pinned for about one second to the screen point of the
    /// character's head, rounded and 10 pixels higher, then tweened to anchored (0,0) over 0.75
    /// seconds with sine easing. Each step rechecks buff, since Unity reports a destroyed icon as
    /// null and the loop then stops.
    /// </summary>
    private IEnumerator _animateBuffIntoPosition(BuffDebuffMouseOverUI buff, bool skipAnim)
    {
        if (skipAnim)
        {
            if (buff != null)
            {
                buff.UpdateText();
            }
            yield break;
        }

        var time = 0f;
        while (time < 1 && buff != null)
        {
            buff.Rt.transform.position = Utility.GetScreenPositionFromWorldPosition(mCharacter.StageObject.GetHeadOfCharacter().transform.position);
            buff.Rt.transform.position = new Vector3(Mathf.Round(buff.Rt.transform.position.x), Mathf.Round(buff.Rt.transform.position.y + 10), 0);
            time += Time.deltaTime;
            yield return null;
        }

        if (buff != null)
        {
            Vector2Tween buffTween = new Vector2Tween();
            buffTween.Start(buff.Rt.anchoredPosition, new Vector2(0, 0), 0.75f, TinyTween.ScaleFuncs.SineEaseInOut);
            while (buffTween.State == TweenState.Running && buff != null)
            {
                buffTween.Update(Time.deltaTime);
                buff.Rt.anchoredPosition = buffTween.CurrentValue;
                yield return null;
            }

            if (buff != null)
            {
                buff.UpdateText();
            }
        }
    }

    /// <summary>
    /// Destroys each child whose name matches, so duplicates of one buff are all removed. Unity
    /// defers Destroy to the end of the frame, so the child count and indices stay valid during the
    /// loop.
    /// </summary>
    public void RemoveBuffDebuff(BuffBase buffDebuff)
    {
        for (int i = mBuffsDebuffsContainer.transform.childCount, j = 0; j < i; j++)
        {
            if (mBuffsDebuffsContainer.transform.GetChild(j).gameObject.name == buffDebuff.Name)
            {
                Destroy(mBuffsDebuffsContainer.transform.GetChild(j).gameObject);
            }
        }
    }

    /// <summary>
    /// Pointer entry marks the mouse as over this box, which keeps Update from overriding the hover
    /// panel, then runs the full hover path.
    /// </summary>
    public virtual void OnOver()
    {
        MouseOverCurrently = true;
        OnOver(true);
    }

    /// <summary>
    /// Closes the other alive party members' hover panels, marks this box highlighted, outlines the
    /// character unless Fader is active and points the targeting UI at it. The selection highlight
    /// only shows outside combat, and the full panel only when requested and outside use-item mode.
    /// </summary>
    public virtual void OnOver(bool showFullStats)
    {
        if (!UseItemMode)
        {
            transform.SetAsLastSibling();
        }
        // Set all extra stats off
        PartyManager.Instance.GetCurrentAliveParty(false).ToList().ForEach(c =>
        {
            if (c != mCharacter)
            {
                var ui = CombatEngineTIO.Instance.GetPlayerStatsUI(c);
                ui?.HoverStatsUi.gameObject.SetActive(false);
            }
        });

        IsHighlighted = true;
        if (!UseItemMode)
        {
            transform.SetAsLastSibling();
        }
        
        if (!Fader.activeInHierarchy)
        {
            mCharacter.StageObject.ShowOutline(true);
        }

        CombatEngineTIO.Instance.ShowTargettingUi(mCharacter);

        if (!CombatEngineTIO.Instance.IsCombatActive)
        {
            ShowHighlight();
        }

        if (showFullStats && !UseItemMode)
        {
            HoverStatsUi.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// When highlighted by something other than the mouse, the hover panel follows the details
    /// button: it is visible only while the button is held and this character is the targeted one.
    /// </summary>
    public void Update()
    {
        if (!MouseOverCurrently && IsHighlighted && !UseItemMode)
        {
            if (TioInputManager.Instance.DetailsButtonHeld && CombatEngineTIO.Instance.GetTargetedCharacter() == mCharacter)
            {
                HoverStatsUi.gameObject.SetActive(true);
            }
            else
            {
                HoverStatsUi.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears both flags at once, then hides through a coroutine.
    /// </summary>
    public virtual void OnOff(bool delayHide = true)
    {
        MouseOverCurrently = false;
        IsHighlighted = false;
        StartCoroutine(_hideDetails(delayHide));
    }

    /// <summary>
    /// Waits 0.15 seconds unless no delay is asked for or the box is in use-item mode, then hides
    /// only if nothing re-highlighted it meanwhile; moving the pointer back within the delay sets
    /// IsHighlighted again and the hide is skipped.
    /// </summary>
    private IEnumerator _hideDetails(bool delayHide)
    {
        if (delayHide && !UseItemMode)
        {
            yield return new WaitForSeconds(0.15f);
        }

        if (!IsHighlighted)
        {
            DoHidingLogic();
        }
    }

    /// <summary>
    /// After hiding this box's outline, highlight and panel, it checks the other alive party
    /// members and the enemies; the targeting UI is cleared with null only if none of them still
    /// shows a hover panel.
    /// </summary>
    public void DoHidingLogic()
    {
        mCharacter.StageObject.ShowOutline(false);
        if (!CombatEngineTIO.Instance.IsCombatActive)
        {
            HideHighlight();
        }

        if (HoverStatsUi.gameObject != null)
        {
            HoverStatsUi.gameObject.SetActive(false);
        }

        bool foundSomethingHidden = false;
        PartyManager.Instance.GetCurrentAliveParty(false).ToList().ForEach(c =>
        {
            if (c != mCharacter)
            {
                PlayerStatsUI ui = CombatEngineTIO.Instance.GetPlayerStatsUI(c);
                if (ui != null && ui.HoverStatsUi.gameObject.activeInHierarchy)
                {
                    foundSomethingHidden = true;
                }
            }
        });

        CombatEngineTIO.Instance.GetEnemies().ForEach(e =>
        {
            if (e != mCharacter)
            {
                PlayerStatsUI ui = CombatEngineTIO.Instance.GetPlayerStatsUI(e);
                if (ui != null && ui.HoverStatsUi.gameObject.activeInHierarchy)
                {
                    foundSomethingHidden = true;
                }
            }
        });

        if (!foundSomethingHidden)
        {
            CombatEngineTIO.Instance.ShowTargettingUi(null);
        }
    }

    /// <summary>
    /// Only good guys react. Normally this opens the gear screen under the object tagged Canvas
    /// with the alive party and the current combat flag; in use-item mode the selected item is used
    /// on this character, unless Fader is active, which is reported as out of range.
    /// </summary>
    public virtual void OnClick()
    {
        if (mCharacter.IsGoodGuy)
        {
            if (!UseItemMode)
            {
                GuildManager.Instance.GoToGearScreen(GameObject.FindGameObjectWithTag("Canvas").transform, mCharacter, PartyManager.Instance.GetCurrentAliveParty(false), CombatEngineTIO.Instance.IsCombatActive, false);
            }
            else if (UseItemMode)
            {
                // Uses the item on the actor.
                if (!Fader.activeInHierarchy)
                {
                    PlayerInventory.Instance.useItemUi.GetComponent<UseItemUi>().UseCurrentlySelectedItem(mCharacter);
                }
                else
                {
                    mCharacter.AddStatusText("Out of range.");
                }
            }
        }
    }

    /// <summary>
    /// Set only by the parameterless OnOver and cleared by OnOff; lets Update tell mouse hover
    /// apart from other highlighting.
    /// </summary>
    bool MouseOverCurrently = false;
    /// <summary>
    /// True from OnOver until OnOff; read after the hide delay to cancel a pending hide.
    /// </summary>
    protected bool IsHighlighted = false;
}
