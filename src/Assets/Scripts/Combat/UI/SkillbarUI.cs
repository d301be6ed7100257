/*
 * Extends SkillbarBase into the combat hotbar. It fades in on an ally's turn and out otherwise or
 * when combat ends, fires skills from fixed shortcut actions by slot index, moves a keyboard
 * highlight across a two-row grid of slots, and shows localized prompts in an info bar. Slots are
 * child objects named "Ability" plus an index, found by name. After the base fills the slots in
 * SetCurrentlySelectedCharacter, this resets CurIndex and registers or removes the navigation
 * inputs. Fade-in does not start until IsActive is set true from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class SkillbarUI : SkillbarBase
{
    // Highlight that displays around the ability icon when hovering over.
    private Transform mAbilityHighlightSmall;

    // Is the skillbar active between player turns
    private bool isActive = false;

    // This is the index the keyboard is currently seeing
    private int CurIndex;

    /// <summary>
    /// Shown for every prompt except None; hidden otherwise.
    /// </summary>
    [SerializeField]
    private GameObject InfoBar;

    [SerializeField]
    private TextMeshProUGUI InfoBarText;

    [SerializeField]
    private RectTransform InfoBarBG;

    /// <summary>
    /// Its alpha is the whole hotbar's visibility: 0 hides it and the Fader coroutine drives it
    /// toward 1.
    /// </summary>
    private CanvasGroup CanvasGroup;

    /// <summary>
    /// Awake sets this false, and Fader's fade-in waits until it becomes true.
    /// </summary>
    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }

    public override void Awake()
    {
        mAbilityHighlightSmall = transform.Find("AbilityHighlightSmall");

        CanvasGroup = GetComponent<CanvasGroup>();
        CanvasGroup.alpha = 0f;

        IsActive = false;

        // Must run after mAbilityHighlightSmall is found, because base Awake calls HideHighlight,
        // and this class's override uses the small highlight.
        base.Awake();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
    }

    /// <summary>
    /// Event listener: called when a combat finishes. Make the skillbar invisible when combat ends.
    /// </summary>
    /// <param name="endOfCombatReason">WIN, LOSE, or INFILTRATE</param>
    private void OnCombatEnd(EndOfCombatReason endOfCombatReason)
    {
        if(CanvasGroup != null)
        {
            // Snaps to invisible at once instead of fading.
            CanvasGroup.alpha = 0f;
        }

        // Drops the navigation registrations so hotbar keys stop moving the highlight after
        // combat.
        SetupInputs(false);
    }

	// override for SkillBarUI, to add ability to fade in/out of battles
	public override void SetCurrentlySelectedCharacter(BaseClass character)
    {
        base.SetCurrentlySelectedCharacter(character);

        // -1 means no slot is keyboard-highlighted: Confirm ignores it, and HotbarUp goes from it
        // to slot 7.
        CurIndex = -1;

        if (character.IsGoodGuy)
        {
            SetupInputs(true);
            StartCoroutine(Fader(false));
        }
        else
        {
            SetupInputs(false);
            StartCoroutine(Fader(true));
        }
    }

    /// <summary>
    /// Returns null when no child carries that name, including for index -1.
    /// </summary>
    public SkillUI GetSkill(int index)
    {
        Transform ability = transform.Find("Ability" + index);

        if (ability != null)
        {
            return ability.GetComponent<SkillUI>();
        }

        return null;
    }

    /// <summary>
    /// Linear scan of the direct children; the first SkillUI whose skill IdName matches wins.
    /// </summary>
    public SkillUI GetSkill(string uniqueId)
    {
        foreach (Transform t in transform)
        {
            SkillUI btn;
            if (t.gameObject.TryGetComponent(out btn))
            {
                if (btn.Skill != null && btn.Skill.IdName == uniqueId)
                {
                    return btn;
                }
            }
        }

        return null;
    }

    public void Update()
    {
        if (StateManager.Instance.CurrentGameState == GameState.Combat)
        {
            // Shortcuts are polled only during PLAYER_TURN or CHOOSE_TARGET. The else-if chain
            // fires at most one slot per frame, and the earliest matching action wins.
            if (CombatEngineTIO.Instance.CurrentCombatState == CombatState.PLAYER_TURN ||
                CombatEngineTIO.Instance.CurrentCombatState == CombatState.CHOOSE_TARGET)
            {
                if (TioInputManager.Instance.HandleInput("BasicAttack").AsBool)
                {
                    GetSkill(0).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Ability 1").AsBool)
                {
                    GetSkill(1).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Ability 2").AsBool)
                {
                    GetSkill(2).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Ability 3").AsBool)
                {
                    GetSkill(3).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Ability 4").AsBool)
                {
                    GetSkill(4).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("MoveAbility").AsBool)
                {
                    GetSkill(5).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("UndoMovement").AsBool)
                {
                    GetSkill(6).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Open Item In Combat").AsBool || TioInputManager.Instance.HandleInput("Open Inventory").AsBool)
                {
                    // Both inventory actions open the same slot 7.
                    GetSkill(7).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Escape From Combat").AsBool)
                {
                    GetSkill(8).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Guard Ability").AsBool)
                {
                    GetSkill(9).UseAbility();
                }
                else if (TioInputManager.Instance.HandleInput("Wait").AsBool)
                {
                    GetSkill(10).UseAbility();
                }
            }
        }
    }

    // change the max value of alpha to change max visibility
    private IEnumerator Fader(bool fadeOut)
    {
        // will fade out over 0.2 seconds
        if (fadeOut)
        {
            // Each frame removes 5 times deltaTime; at 60 fps that is about 0.083 per frame, so
            // roughly 12 frames. The assignment after the loop clamps the final overshoot below 0.
            while (CanvasGroup.alpha > 0)
            {
                CanvasGroup.alpha -= 5f * Time.deltaTime;
                yield return null;
            }
            CanvasGroup.alpha = 0f;
        }
        else
        {
            // Fade-in is held until IsActive becomes true, which this class only sets false.
            while (!IsActive)
            {
                yield return null;
            }

            // will fade in over 0.2 seconds
            while (CanvasGroup.alpha < 1f)
            {
                CanvasGroup.alpha += 5f * Time.deltaTime;
                yield return null;
            }
            // Clamps the overshoot from the last step above 1.
            CanvasGroup.alpha = 1f;
        }

        yield return null;
    }

    public override void HideHighlight()
    {
        base.HideHighlight();
        // Also clears the small frame, which only this class knows about.
        mAbilityHighlightSmall.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0f);
    }

    public override void HideSelection()
    {
        base.HideSelection();
    }

    public override void ShowSelection(BaseSkill skill)
    {
        if (CurrentlySelectedCharacter != null)
        {
            // Slot i holds the character's skill i, so the list index is the slot. A skill not in
            // the list gives -1 and therefore null.
            SkillUI t = GetSkill(CurrentlySelectedCharacter.GetCombatActiveSkills().IndexOf(skill));
            // The old selection is cleared before a new one is placed; icons using the small
            // highlight end with no selection frame.
            HideSelection();

            if (t != null && t.UseLargeHighlight)
            {
                mAbilitySelect.GetComponentInChildren<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                mAbilitySelect.transform.position = t.transform.position;
            }
        }
    }

    public override void HighlightAbility(SkillUI t)
    {
        // Replaces the base placement: the large frame sits on the icon, while the small frame is
        // offset by (4,4) down and left.
        if (t.UseLargeHighlight)
        {
            mAbilityHighlight.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            mAbilityHighlight.transform.position = t.transform.position;
        }
        else
        {
            mAbilityHighlightSmall.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            mAbilityHighlightSmall.transform.position = t.transform.position - new Vector3(4, 4, 0);
        }
    }

    private void SetupInputs(bool active)
    {
        // Clears earlier registrations and starts a new list before adding any, so a call with
        // false leaves Inputs empty.
        RemoveRegisteredInputs();
        Inputs = new System.Collections.Generic.List<TioInputRegister>();
        if (active)
        {
            // Every action routes to HandleInput; "Move" has no case there and ends in the final
            // return false.
            Inputs.Add(TioInputManager.Instance.RegisterInput("HotbarLeft", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("HotbarRight", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("HotbarUp", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("HotbarDown", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        }
    }

    public void UpdateInfoBar(InfoBarDetailEnum details)
    {
        // Each prompt case shows the bar with a localized string; None and any unlisted value hide
        // it.
        switch (details)
        {
            case InfoBarDetailEnum.SelectTarget:
                InfoBar.SetActive(true);
                InfoBarText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SelectTarget")
                );
                break;
            case InfoBarDetailEnum.SelectEmptyCell:
                InfoBar.SetActive(true);
                InfoBarText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SelectEmptyCell")
                );
                break;
            case InfoBarDetailEnum.NoValidTarget:
                InfoBar.SetActive(true);
                InfoBarText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_NoTargetAvailable")
                );
                break;
            case InfoBarDetailEnum.SelectAlly:
                InfoBar.SetActive(true);
                InfoBarText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SelectAlly")
                );
                break;
            case InfoBarDetailEnum.SelectDestination:
                InfoBar.SetActive(true);
                InfoBarText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SelectDestination")
                );
                break;
            case InfoBarDetailEnum.SelectDirection:
                InfoBar.SetActive(true);
                InfoBarText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SelectDirection")
                );
                break;
            case InfoBarDetailEnum.SelectLocation:
                InfoBar.SetActive(true);
                InfoBarText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SelectLocation")
                );
                break;
            case InfoBarDetailEnum.None:
            default:
                InfoBar.SetActive(false);
                break;
        }

        // Resized on every call, even when hidden: for example, a preferred text width of 200
        // gives 240. The height is kept.
        InfoBarBG.sizeDelta = new Vector2(InfoBarText.preferredWidth + 40.0f, InfoBarBG.sizeDelta.y);
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        if (inputValue == null)
        {
            return false;
        }

        switch (action)
        {
            case "HotbarUp":
                if (inputValue.AsBool)
                {
                    TioInputManager.Instance.SetReticleVisible(false);

                    SkillUI next = null;
                    // Up moves only from the lower row (CurIndex below 7, including -1). For
                    // example, slot 2 goes to 8, slot 4 to 11, and slots 5 and 6 both go to 12.
                    if (CurIndex < 7)
                    {
                        HideHighlight();
                        switch (CurIndex)
                        {
                            case -1:
                            case 0:
                            case 1:
                                CurIndex = 7;
                                break;
                            case 2:
                                CurIndex = 8;
                                break;
                            case 3:
                                CurIndex = 9;
                                break;
                            case 4:
                                CurIndex = 11;
                                break;
                            case 5:
                            case 6:
                                CurIndex = 12;
                                break;
                        }

                        next = transform.Find("Ability" + CurIndex).GetComponent<SkillUI>();
                        HighlightAbility(next);
                    }
                }
                return false;

            case "HotbarDown":
                if (inputValue.AsBool)
                {
                    TioInputManager.Instance.SetReticleVisible(false);

                    SkillUI next = null;

                    // Down moves only from the upper row, back to slots 1 to 5; indices 9 and 10
                    // both lead to slot 3.
                    if (CurIndex >= 7)
                    {
                        HideHighlight();
                        switch (CurIndex)
                        {
                            case 7:
                                next = GetSkill(1);
                                break;
                            case 8:
                                next = GetSkill(2);
                                break;
                            case 9:
                                next = GetSkill(3);
                                break;
                            case 10:
                                next = GetSkill(3);
                                break;
                            case 11:
                                next = GetSkill(4);
                                break;
                            case 12:
                                next = GetSkill(5);
                                break;
                        }

                        // A locked target falls back to the left neighbour, then the right one,
                        // which must be below 7. For example, target 3 locked tries 2, then 4. If
                        // every candidate fails, CurIndex keeps its old value.
                        if (next.IsLocked())
                        {
                            int startIndex = next.AbilityIndex;
                            next = GetSkill(startIndex - 1);
                            if (startIndex - 1 < 0 || next.IsLocked())
                            {
                                next = GetSkill(startIndex + 1);
                                if (startIndex + 1 >= 7 || next.IsLocked())
                                {
                                    next = null;
                                }
                            }
                        }

                        if (next != null)
                        {
                            CurIndex = next.AbilityIndex;
                            HighlightAbility(next);
                        }
                    }
                }
                return false;

            case "HotbarLeft":
                if (inputValue.AsBool)
                {
                    TioInputManager.Instance.SetReticleVisible(false);
                    
                    SkillUI next = null;

                    // Scans leftward for the first unlocked slot and may cross from the upper row
                    // into the lower one; from -1 or 0 the loop does not run.
                    for (int i = CurIndex - 1; i >= 0; i--)
                    {
                        next = transform.Find("Ability" + i).GetComponent<SkillUI>();
                        if (!next.IsLocked())
                        {
                            HideHighlight();
                            CurIndex = i;
                            HighlightAbility(next);
                            break;
                        }
                    }
                }
                return true;

            case "HotbarRight":
                if (inputValue.AsBool)
                {
                    TioInputManager.Instance.SetReticleVisible(false);

                    SkillUI next = null;

                    // Scans rightward until no child with the next name exists; from -1 it starts
                    // at slot 0.
                    for (int i =  CurIndex + 1; transform.Find("Ability" + i) != null; i++)
                    {
                        next = transform.Find("Ability" + i).GetComponent<SkillUI>();
                        if (!next.IsLocked())
                        {
                            HideHighlight();
                            CurIndex = i;
                            HighlightAbility(next);
                            break;
                        }
                    }
                }
                return true;

            case "Confirm":

                if (inputValue.AsBool)
                {
                    // Each navigation step hides the reticle and Confirm shows it again. True is
                    // returned only when a highlighted slot was used.
                    if (CurIndex != -1)
                    {
                        SkillUI highlighted = transform.Find("Ability" + CurIndex).GetComponent<SkillUI>();
                        highlighted.UseAbility();
                        TioInputManager.Instance.SetReticleVisible(true);
                        return true;
                    }
                }
                return false;
        }
        return false;
    }
}
