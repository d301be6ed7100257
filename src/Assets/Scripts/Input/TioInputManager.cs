/*
 * Central input hub: it owns one shared generated TioInput action set, enables its actions, and in
 * LateUpdate passes each action's value to callbacks that screens register in InputRegistry. A
 * screen with solo focus cuts off the handlers registered beneath it. HandleInput turns an action
 * name into a HandledInputObject and records acted-on names in ActionsUsedThisFrame, so one press
 * is consumed by the newest handler unless its callback returns false. The class also switches
 * between mouse-and-keyboard and a virtual controller cursor, sets hardware cursor textures, and
 * maps binding paths through GamePadIconStrings and ControllerBtnNameMappings to prompt sprites
 * for the hint bar. Static rebinding helpers persist per-binding overrides to PlayerPrefs, and
 * Awake reloads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// Used as one scene-persistent instance reached through Instance. Inputs, the icon tables and the
/// registry dispatch are only usable after Awake has run, because Awake fills all of them.
/// </summary>
public class TioInputManager : MonoBehaviour
{
    /// <summary>
    /// Cached by the Instance getter and never assigned in Awake, so the first Instance access
    /// performs a scene search.
    /// </summary>
    private static TioInputManager _instance;

    private HintBar mHintBar;
    /// <summary>
    /// Looked up lazily with a scene search and then cached. Unity's null comparison treats a
    /// destroyed bar as null, so the getter searches again. It returns null when no HintBar exists,
    /// and the hint helpers treat that as a no-op.
    /// </summary>
    public HintBar HintBar
    {
        get
        {
            if (mHintBar == null)
            {
                mHintBar = FindObjectOfType<HintBar>();
            }

            return mHintBar;
        }
    }

    /// <summary>
    /// The anchored position of the object tagged Cursor is the controller cursor position. This
    /// stays null until InitControllerCursor finds that tag.
    /// </summary>
    private RectTransform ControllerCursor;
    /// <summary>
    /// The alpha of this group alone shows or hides the controller cursor when the input mode
    /// changes: 1 in controller mode, 0 otherwise.
    /// </summary>
    private CanvasGroup ControllerCursorGroup;
    /// <summary>
    /// Static and shared by all code. It selects the position source used by the cursor properties
    /// and decides whether SetCursor touches the hardware cursor.
    /// </summary>
    public static bool UsingController = false;
    /// <summary>
    /// Wrapper over the shared InputActions set, built in Awake. Every value read in HandleInput
    /// and every Enable call goes through it.
    /// </summary>
    public TioInput.InputControlsActions Inputs;
    /// <summary>
    /// One TioInput instance shared by the static rebinding helpers and by Inputs. GetBindingName,
    /// LoadBindingOverride and Awake create it if it is missing, while ResetBinding, StartRebind
    /// and ResetAllBindings expect it to exist already.
    /// </summary>
    public static TioInput InputActions;
    /// <summary>
    /// Receives the build string in Awake.
    /// </summary>
    public TMPro.TextMeshProUGUI VersionNumber;

    public Image CursorHand;
    public Image CursorMove;
    public Image CursorAttack;
    public Image CursorBuy;
    public Image CursorCamera;
    public Image CursorPickup;
    public Image CursorPickupInvalid;
    public Image CursorSell;
    public Image CursorSwap;
    public Image CursorSwapInvalid;
    public Image CursorUseItem;
    public Image CursorDrawPath;


    /// <summary>
    /// SetCursor deactivates this image's GameObject before choosing a hardware cursor; when the
    /// field is null nothing is hidden.
    /// </summary>
    public Image CurrentCursor;

    /// <summary>
    /// Hardware cursor textures applied by SetCursor in mouse-and-keyboard mode, one per CursorType
    /// case, each with its hotspot at the texture's top-left corner.
    /// </summary>
    public Texture2D TextureCursorHand;
    public Texture2D TextureCursorMove;
    public Texture2D TextureCursorAttack;
    public Texture2D TextureCursorBuy;
    public Texture2D TextureCursorCamera;
    public Texture2D TextureCursorPickup;
    public Texture2D TextureCursorPickupInvalid;
    public Texture2D TextureCursorSell;
    public Texture2D TextureCursorSwap;
    public Texture2D TextureCursorSwapInvalid;
    public Texture2D TextureCursorUseItem;
    public Texture2D TextureCursorDrawPath;

    /// <summary>
    /// True from the moment the details action starts until it is canceled, driven by the handlers
    /// subscribed in Awake. Other code can poll this held state instead of a one-frame trigger.
    /// </summary>
    public bool DetailsButtonHeld = false;
    /// <summary>
    /// Set by the MoveAlt performed event and cleared at the end of every LateUpdate. It therefore
    /// means "performed during this frame" for the MoveAlt case of HandleInput.
    /// </summary>
    private bool MoveAltIsPressed = false;

    /// <summary>
    /// In controller mode this is the virtual cursor's anchored position in its canvas space;
    /// otherwise it is the raw mouse position in screen pixels. The two modes therefore return
    /// values in different spaces.
    /// </summary>
    public Vector3 CursorPosition
    {
        get
        {
            return UsingController ? ControllerCursor.anchoredPosition : Mouse.current.position.ReadValue();
        }
    }

    /// <summary>
    /// Scales the mouse position to a 1920 by 1080 reference so callers get the same value at any
    /// resolution. The controller branch returns the anchored position unscaled.
    /// </summary>
    public Vector3 CursorResIndependentPosition
    {
        get
        {
            if (UsingController)
                return ControllerCursor.anchoredPosition;
            else
            {
                var mpos = Mouse.current.position.ReadValue();
                // Example: on a 2560 by 1440 screen the mouse at (1280, 720) becomes (1280 × 0.75,
                // 720 × 0.75) = (960, 540).
                mpos.x *= 1920f / Screen.width;
                mpos.y *= 1080f / Screen.height;
                return mpos;
            }
        }
    }

    /// <summary>
    /// Mirrors the enabled state of the controller cursor Image, as last set by SetReticleVisible.
    /// </summary>
    public bool ReticleVisible { get; private set; }

    /// <summary>
    /// Callback shape for registrations: it receives the action name and the value HandleInput
    /// produced this frame. Returning false hands the action back, so older registrations for the
    /// same name are still called.
    /// </summary>
    public delegate bool InputHandler(string action, HandledInputObject inputValue);

    /// <summary>
    /// Sprite for each InputIcons value. Awake fills it by casting the index of each loaded icon to
    /// InputIcons, so the load order must follow the enum order.
    /// </summary>
    public Dictionary<InputIcons, Sprite> ControllerIcons = new();
    /// <summary>
    /// Two-level table from a GamePadIconCode to the InputIcons glyph for each platform. A code may
    /// lack an entry for some platforms, in which case GetButtonIcon returns null for it.
    /// </summary>
    public Dictionary<GamePadIconCode, Dictionary<PlatformEnum, InputIcons>> ControllerBtnNameMappings = new();
    /// <summary>
    /// Names of actions that HandleInput found active since LateUpdate last cleared the list. Any
    /// name listed here is skipped by the remaining registrations in the dispatch loop.
    /// </summary>
    public List<string> ActionsUsedThisFrame = new();

    /// <summary>
    /// Ordered registrations. LateUpdate walks the list from the end, so later entries get first
    /// claim on an action and entries inserted at the front are served last.
    /// </summary>
    public List<TioInputRegister> InputRegistry = new();
    /// <summary>
    /// Handlers that took part in the last dispatch. LateUpdate compares this with the current
    /// frame's set to decide when the hint bar is rebuilt.
    /// </summary>
    HashSet<InputHandlerBase> ScreensWithFocus = new();
    private RectTransform Canvas;
    /// <summary>
    /// Maps a full effective binding path, such as &lt;Keyboard&gt;/w, to the GamePadIconCode used
    /// as the first key of ControllerBtnNameMappings. Paths not listed get no icon.
    /// </summary>
    public Dictionary<string, GamePadIconCode> GamePadIconStrings = new();
    /// <summary>
    /// Static switch checked by LateUpdate. While it is true no registered callback runs, although
    /// direct HandleInput calls still read and record actions.
    /// </summary>
    public static bool BlockInput = false;
    /// <summary>
    /// Must be true, together with the other conditions at the end of LateUpdate, for the cursor to
    /// be confined to the window.
    /// </summary>
    public bool CursorLockAllowedOverride;

    /// <summary>
    /// Always reports true; no loading state is tracked here.
    /// </summary>
    public bool IsFullyLoaded => true;

    /// <summary>
    /// Selects the column of ControllerBtnNameMappings used for icons. It is PC at start and after
    /// SwitchToMouseKb, and XBOX after SwitchToController.
    /// </summary>
    PlatformEnum PlatformIcons = PlatformEnum.PC;

    /// <summary>
    /// Lazily finds the component in the scene and caches it. Returns null if none exists, and
    /// searches again after the cached object is destroyed because of Unity's null comparison.
    /// </summary>
    public static TioInputManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof (TioInputManager)) as TioInputManager;
            }
            return _instance;
        }
    }

    /// <summary>
    /// The three hint helpers forward to the hint bar and do nothing when the scene has no HintBar.
    /// </summary>
    public void RemoveAllHints()
    {
        if (HintBar != null)
        {
            HintBar.ClearHints();
        }
    }
    public void AddHint(string input, string hintText)
    {
        if (HintBar != null)
        {
            HintBar.AddHint(input, hintText);
        }
    }

    public void RemoveHint(string input)
    {
        if (HintBar != null)
        {
            HintBar.RemoveHint(input);
        }
    }

    /// <summary>
    /// Static events raised by the rebinding helpers. rebindStarted fires just before an
    /// interactive rebind starts, rebindComplete after each finished rebind and after
    /// ResetAllBindings, and rebindCanceled when the user cancels.
    /// </summary>
    public static event System.Action rebindComplete;
    public static event System.Action rebindCanceled;
    public static event System.Action<InputAction, int> rebindStarted;

    private string GetInputBindingPath(InputAction input)
    {
        return input.GetBindingForControl( input.activeControl).Value.effectivePath;
    }

    /// <summary>
    /// Picks the prompt sprite for an action by its name. Each name matched below copies the
    /// bindings of the matching Inputs action in asset order. Any other name leaves the list empty,
    /// and the method returns null.
    /// </summary>
    public Sprite GetControllerIcon(InputAction action)
    {
        //Bindings should be in order priority, the first one that is usable should be found
        var bindings = new List<InputBinding>();
        switch (action.name)
        {
            case "Move Camera":
                bindings = Inputs.MoveCamera.bindings.ToList();
                break;
            case "Confirm":
                bindings = Inputs.Confirm.bindings.ToList();
                break;
            case "HotbarRight":
                bindings = Inputs.HotbarRight.bindings.ToList();
                break;
            case "HotbarLeft":
                bindings = Inputs.HotbarLeft.bindings.ToList();
                break;
            case "HotbarDown":
                bindings = Inputs.HotbarDown.bindings.ToList();
                break;
            case "HotbarUp":
                bindings = Inputs.HotbarUp.bindings.ToList();
                break;
            case "Open Company Management":
                bindings = Inputs.OpenCompanyManagement.bindings.ToList();
                break;
            case "SpeedUp":
                bindings = Inputs.SpeedUp.bindings.ToList();
                break;
            case "Open Quest Journal":
                bindings = Inputs.OpenQuestJournal.bindings.ToList();
                break;
            case "Show Map":
                bindings = Inputs.ShowMap.bindings.ToList();
                break;
            case "ScrollWheel":
                bindings = Inputs.ScrollWheel.bindings.ToList();
                break;
            case "OpenCodex":
                bindings = Inputs.OpenCodex.bindings.ToList();
                break;
            case "Cancel":
                bindings = Inputs.Cancel.bindings.ToList();
                break;
            case "StopSim":
                bindings = Inputs.StopSim.bindings.ToList();
                break;
            case "AltConfirm":
                bindings = Inputs.AltConfirm.bindings.ToList();
                break;
            case "Click":
                bindings = Inputs.Click.bindings.ToList();
                break;
            case "Zoom":
                bindings = Inputs.Zoom.bindings.ToList();
                break;
            case "AugmentButton":
                bindings = Inputs.AugmentButton.bindings.ToList();
                break;
            case "Customize":
                bindings = Inputs.Customize.bindings.ToList();
                break;
            case "Sort":
                bindings = Inputs.Sort.bindings.ToList();
                break;
            case "ScoutDungeon":
                bindings = Inputs.ScoutDungeon.bindings.ToList();
                break;
            case "Details Button":
                bindings = Inputs.DetailsButton.bindings.ToList();
                break;
            case "Show Legend":
                bindings = Inputs.ShowLegend.bindings.ToList();
                break;
            case "Option1":
                bindings = Inputs.Option1.bindings.ToList();
                break;
            case "Option2":
                bindings = Inputs.Option2.bindings.ToList();
                break;
            case "Option3":
                bindings = Inputs.Option3.bindings.ToList();
                break;
            case "Option4":
                bindings = Inputs.Option4.bindings.ToList();
                break;
            case "Option5":
                bindings = Inputs.Option5.bindings.ToList();
                break;
            case "PrevCharacter":
                bindings = Inputs.PrevCharacter.bindings.ToList();
                break;
            case "NextCharacter":
                bindings = Inputs.NextCharacter.bindings.ToList();
                break;
            case "Repair Item":
                bindings = Inputs.RepairItem.bindings.ToList();
                break;
            case "Repair With Coin":
                bindings = Inputs.RepairWithCoin.bindings.ToList();
                break;
            case "PrevGuildCategory":
                bindings = Inputs.PrevGuildCategory.bindings.ToList();
                break;
            case "NextGuildCategory":
                bindings = Inputs.NextGuildCategory.bindings.ToList();
                break;
            case "OpenMenu":
                bindings = Inputs.OpenMenu.bindings.ToList();
                break;
            case "Confirm Action":
                bindings = Inputs.ConfirmAction.bindings.ToList();
                break;
            case "Begin Camping":
                bindings = Inputs.BeginCamping.bindings.ToList();
                break;
            case "Draw Movement Path":
                bindings = Inputs.DrawMovementPath.bindings.ToList();
                break;

        }

        // In PC icon mode the first binding whose path contains "Keyboard" wins, for example
        // <Keyboard>/space. If that path has no icon the result is null; it does not fall through
        // to the first binding.
        if (PlatformIcons == PlatformEnum.PC)
        {
            // Find on a list of structs returns a default InputBinding when nothing matches. Its
            // effective path is null, and the next check relies on that.
            var keyBindings = bindings.Find(d => d.effectivePath.Contains("Keyboard"));
            if (keyBindings.effectivePath != null)
            {
                return GetButtonIcon(keyBindings.effectivePath);
            }
        }


        // Otherwise the first binding in asset order decides. For a composite that is the
        // composite header, whose path names the composite rather than a device control.
        if (bindings.Count > 0)
        {
            if (bindings[0].effectivePath != null)
            {
                return GetButtonIcon(bindings[0].effectivePath);
            }
        }

        return null;

    }

    

    /// <summary>
    /// Convenience overloads that all end in the five-argument form, with forceToBottom and
    /// inputBuffered defaulting to false. The inputBuffered overload takes that flag before the
    /// handler object.
    /// </summary>
    public TioInputRegister RegisterInput(string input, InputHandler cb, InputHandlerBase go)
    {
        return RegisterInput(input, cb, go, false);
    }

    public TioInputRegister RegisterInput(string input, InputHandler cb, bool inputBuffered, InputHandlerBase go)
    {
        return RegisterInput(input, cb, go, false, inputBuffered);
    }

    public TioInputRegister RegisterInput(string input, InputHandler cb, InputHandlerBase go, bool forceToBottom)
    {
        return RegisterInput(input, cb, go, forceToBottom, false);
    }

    /// <summary>
    /// Creates the registration and returns it so the caller can later pass it to
    /// RemoveRegisteredInput. Example: registering A, B, then C with forceToBottom gives [C, A, B],
    /// and LateUpdate visits B, then A, then C.
    /// </summary>
    public TioInputRegister RegisterInput(string input, InputHandler cb, InputHandlerBase go, bool forceToBottom, bool inputBuffered)
    {
        var newInputRegister = new TioInputRegister();
        newInputRegister.Action = input;
        newInputRegister.Callback = cb;
        newInputRegister.Obj = go;
        // Stored on the registration only; nothing in this class reads it.
        newInputRegister.Buffered = inputBuffered;

        if (forceToBottom)
        {
            InputRegistry.Insert(0, newInputRegister);
        }
        else
        {
            InputRegistry.Add(newInputRegister);
        }

        return newInputRegister;
    }

    public void RemoveRegisteredInput(TioInputRegister r)
    {
        // Removes the first equal entry and ignores a registration that is not in the list.
        // Registrations whose handler object has been destroyed are also removed automatically
        // during LateUpdate.
        InputRegistry.Remove(r);
    }

    /// <summary>
    /// Shorthand for the two-argument form with alsoPcCursor false.
    /// </summary>
    public void SetReticleVisible(bool vis)
    {
        SetReticleVisible(vis, false);
    }

    /// <summary>
    /// Resets the hardware cursor to the hand and finds the controller cursor on first use. It then
    /// shows or hides only that cursor's Image. The CanvasGroup alpha set by the mode switches must
    /// also be 1 for the reticle to appear.
    /// </summary>
    public void SetReticleVisible(bool vis, bool alsoPcCursor)
    {
        InitCursor();

        if (ControllerCursor == null)
        {
            InitControllerCursor();
        }

        bool changed = false;
        if (ReticleVisible != vis)
        {
            changed = true;
        }
        ReticleVisible = vis;

        if (ControllerCursor != null)
        {
            // Only the Image is toggled; the cursor object stays active, so its RectTransform
            // keeps moving while hidden.
            ControllerCursor.GetComponent<Image>().enabled = ReticleVisible;
        }
    }


    IEnumerator UpdateReticle()
    {
        //we wait a sneak so the event system can exists
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// grabs the ref to a standard cursor object and makes it controllable
    /// </summary>
    public void InitControllerCursor()
    {
        // Finds the object tagged Cursor. If none exists, both cursor fields keep their previous
        // values.
        var cursorObject = GameObject.FindGameObjectWithTag("Cursor");
        if (cursorObject != null)
        {
            ControllerCursor = cursorObject.GetComponent<RectTransform>();
            // GetComponentInParent checks the cursor object itself before its ancestors. The
            // group's alpha is then synced to the current input mode.
            ControllerCursorGroup = ControllerCursor.GetComponentInParent<CanvasGroup>();
            ControllerCursorGroup.alpha = UsingController ? 1 : 0;

        }
    }

    /// <summary>
    /// Maps a skill slot index from 0 to 13 to its action and returns the display string of that
    /// action's first binding. Any other index yields an empty string. Example: AbilityIndex 3
    /// selects Ability3 and shows binding index 0 of that action.
    /// </summary>
    public string GetShortCutKey(SkillUI skill)
    {
        InputAction action = null;
        switch (skill.AbilityIndex)
        {
            case 0:
                action = Instance.Inputs.BasicAttack;
                break;
            case 1:
                action = Instance.Inputs.Ability1;
                break;
            case 2:
                action = Instance.Inputs.Ability2;
                break;
            case 3:
                action = Instance.Inputs.Ability3;
                break;
            case 4:
                action = Instance.Inputs.Ability4;
                break;
            case 5:
                action = Instance.Inputs.MoveAbility;
                break;
            case 6:
                action = Instance.Inputs.UndoMovement;
                break;
            case 7:
                action = Instance.Inputs.OpenItemInCombat;
                break;
            case 8:
                action = Instance.Inputs.EscapeFromCombat;
                break;
            case 9:
                action = Instance.Inputs.GuardAbility;
                break;
            case 10:
                action = Instance.Inputs.Wait;
                break;
            case 11:
                action = Instance.Inputs.Shortcut12;
                break;
            case 12:
                action = Instance.Inputs.Shortcut13;
                break;
            case 13:
                action = Instance.Inputs.Shortcut14;
                break;
        }

        if (action != null)
        {
            // The name is looked up again in the shared asset, which is the same asset Inputs
            // wraps, so applied overrides show in the returned text.
            return GetBindingName(action.name, 0, InputBinding.DisplayStringOptions.DontIncludeInteractions);
        }

        return "";
    }

    public void Start()
    {
    }

    /// <summary>
    /// Creates the shared action set on demand, so it also works before Awake. The binding index
    /// counts every binding of the action in asset order, composite headers and parts included.
    /// </summary>
    public static string GetBindingName(string actionname, int bindingIndex, InputBinding.DisplayStringOptions displayOptions)
    {
        if (InputActions == null)
        {
            InputActions = new TioInput();
        }
        // The display options decide how much of the binding text appears; callers in this class
        // pass DontIncludeInteractions.
        var binding = InputActions.asset.FindAction(actionname).GetBindingDisplayString(bindingIndex, displayOptions);
        return binding;
    }

    /// <summary>
    /// Clears overrides for one binding and persists the result. For a composite header it clears
    /// the parts that follow and stops at the first binding that is not a part. Example: with a
    /// header at 1 and parts at 2 to 5, indexes 2, 3, 4 and 5 are cleared and the header is left
    /// alone. A missing action or an index past the last binding logs a message and returns.
    /// </summary>
    public static void ResetBinding(string actionname, int bindingIndex)
    {
        var action = InputActions.asset.FindAction(actionname);
        if (action == null || action.bindings.Count <= bindingIndex)
        {
            Debug.Log("Could not find action or binding");
            return;
        }

        if (action.bindings[bindingIndex].isComposite)
        {
            var i = bindingIndex + 1;
            while (i < action.bindings.Count && action.bindings[i].isPartOfComposite)
            {
                action.RemoveBindingOverride(i);
                i++;
            }
        }
        else
        {
            action.RemoveBindingOverride(bindingIndex);
        }

        // Writes every binding of the action, not only the reset ones, so the stored entries match
        // the action's current override paths.
        SaveBindingOverride(action);
    }

    /// <summary>
    /// Entry point for rebinding from the options screen. A composite index starts the interactive
    /// rebind at its first part, which then chains through the remaining parts. A plain binding is
    /// rebound on its own. A missing action or an out-of-range index does nothing and raises no
    /// event.
    /// </summary>
    public static void StartRebind(string actionName, int bindingIndex, Text statusText)
    {
        InputAction action = InputActions.asset.FindAction(actionName);
        if (action != null)
        {
            if (bindingIndex < action.bindings.Count)
            {
                if (action.bindings[bindingIndex].isComposite)
                {
                    var nextBindingIndex = bindingIndex + 1;
                    // A composite header with no part right after it starts nothing.
                    if (nextBindingIndex < action.bindings.Count && action.bindings[nextBindingIndex].isPartOfComposite)
                    {
                        DoRebind(action, nextBindingIndex, statusText, true);
                    }
                }
                else
                {
                    DoRebind(action, bindingIndex, statusText, false);
                }
            }
        }
    }

    /// <summary>
    /// Runs one interactive rebind for one binding. statusText must sit under an OptionsScreen,
    /// whose RebindPanel stays shown while the rebind waits for input and is hidden on completion
    /// or cancel.
    /// </summary>
    private static void DoRebind(InputAction actionToRebind, int bindingIndex, Text statusText, bool allCompositeParts) {
        if (actionToRebind == null || bindingIndex < 0)
            return;

        statusText.gameObject.GetComponentInParent<OptionsScreen>().RebindPanel.SetActive(true);

        if (allCompositeParts)
        {
            // For composite parts the prompt names the part being captured. For plain bindings it
            // names the control type the action expects.
            statusText.text = $"Press key to bind to '{actionToRebind.bindings[bindingIndex].name}'";
        }
        else
        {
            statusText.text = $"Press a {actionToRebind.expectedControlType}";
        }

        // The Input System does not allow interactive rebinding of an enabled action, so the
        // action is disabled here and enabled again in both callbacks.
        actionToRebind.Disable();

        var rebind = actionToRebind.PerformInteractiveRebinding(bindingIndex)
            .OnComplete(operation =>
            {
                statusText.gameObject.GetComponentInParent<OptionsScreen>().RebindPanel.SetActive(false);
                actionToRebind.Enable();
                // Each way the operation ends, complete or cancel, disposes it.
                operation.Dispose();

                // For composites the next part starts from inside this callback. Example with a
                // header at 0 and parts at 1 to 4: StartRebind(…, 0) rebinds 1, its completion
                // starts 2, and so on until index 5 is past the end. The next rebind only starts
                // here, so saving and rebindComplete still run after every part, four times in
                // this example.
                if (allCompositeParts)
                {
                    var nextBindingIndex = bindingIndex + 1;
                    if (nextBindingIndex < actionToRebind.bindings.Count &&
                    actionToRebind.bindings[nextBindingIndex].isPartOfComposite)
                    {
                        DoRebind(actionToRebind, nextBindingIndex, statusText, allCompositeParts);
                    }
                }

                // Saves the whole action after each part, so a chain cancelled halfway keeps the
                // parts already captured.
                SaveBindingOverride(actionToRebind);
                rebindComplete?.Invoke();
            });

        // Cancelling ends the chain. Parts already completed stay bound and saved, and
        // rebindCanceled fires once.
        rebind.OnCancel(
            operation =>
            {
                statusText.gameObject.GetComponentInParent<OptionsScreen>().RebindPanel.SetActive(false);
                actionToRebind.Enable();
                operation.Dispose();
                rebindCanceled?.Invoke();
            });

        // Pressing Escape cancels instead of binding, and controls matching Mouse cannot be
        // picked.
        rebind.WithCancelingThrough("<Keyboard>/escape");
        rebind.WithControlsExcluding("Mouse");

        // Listeners learn which binding index is being captured before the operation starts
        // listening.
        rebindStarted?.Invoke(actionToRebind, bindingIndex);
        rebind.Start();

    }

    /// <summary>
    /// Drops every override in every action map of the shared asset, then rewrites the stored
    /// entries for each action from the cleared bindings. rebindComplete is raised once at the end.
    /// </summary>
    public void ResetAllBindings()
    {
        foreach (var actionMap in InputActions.asset.actionMaps)
        {
            actionMap.RemoveAllBindingOverrides();
            foreach (var action in actionMap.actions)
            {
                SaveBindingOverride(action);
            }
        }
        rebindComplete?.Invoke();

    }

    private static bool CheckDuplicateBindings(InputAction action, int bindingIndex, bool allCompositeParts) {
        InputBinding newBinding = action.bindings[bindingIndex];
        foreach (InputBinding binding in action.actionMap.bindings) {
            if (binding.action == newBinding.action) {
                continue;
            }

            if (binding.effectivePath == newBinding.effectivePath) {
                return true;
            }

        }

        if (allCompositeParts) {
            for (int i = 1; i < bindingIndex; i++) {
                if (action.bindings[i].effectivePath == newBinding.effectivePath) {
                    return true;
                }
            }

        }

        return false;
    }

    /// <summary>
    /// Stores one PlayerPrefs string per binding. Its key joins the action map's string form, the
    /// action name and the binding index. For example, binding 2 of Confirm uses the map string
    /// followed by "Confirm2". Reordering bindings in the asset therefore makes stored overrides
    /// land on different bindings.
    /// </summary>
    static void SaveBindingOverride(InputAction action)
    {
        for (int i = 0; i < action.bindings.Count; ++i)
        {
            PlayerPrefs.SetString(action.actionMap + action.name + i, action.bindings[i].overridePath);
        }
    }

    /// <summary>
    /// Looks the action up by name in the shared asset and uses the same key scheme as
    /// SaveBindingOverride. Each stored, non-empty path is applied as an override; missing or empty
    /// entries leave the asset's binding as it is.
    /// </summary>
    public static void LoadBindingOverride(string actionname)
    {
        if (InputActions == null)
        {
            InputActions = new TioInput();
        }

        var action = InputActions.asset.FindAction(actionname);

        for (int i = 0; i < action.bindings.Count; ++i)
        {
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString(action.actionMap + action.name + i)))
            {
                action.ApplyBindingOverride(i, PlayerPrefs.GetString(action.actionMap + action.name + i));
            }
        }
    }

    /// <summary>
    /// Builds everything the rest of the class reads. In order: the shared action set, the enabled
    /// actions and their event handlers, the path, icon and platform tables, the initial cursor
    /// state, the binding mask, and the stored rebinding overrides.
    /// </summary>
    public void Awake()
    {
        // Keeps this object alive across scene loads, so registrations, focus sets and the shared
        // actions persist between scenes.
        DontDestroyOnLoad(this);

        // Demo builds show a fixed build string; other builds combine the version and extra text
        // from Loader.
        if (Boot.DEMO_MODE)
            VersionNumber.SetText("Build 032022");
        else
            VersionNumber.SetText(Loader.Instance.Version + Loader.Instance.VersionExtra);


        // Reuses the shared set if a static helper already created it, so bindings looked up
        // earlier refer to the same asset.
        if (InputActions == null)
        {
            InputActions = new TioInput();
        }
        Inputs = new TioInput.InputControlsActions(InputActions);
        // Actions are enabled one by one. An action added to the asset reads no value until it is
        // enabled here, and it needs a HandleInput case to reach registered callbacks.
        Inputs.MoveCamera.Enable();
        Inputs.Move.Enable();
        Inputs.MoveAlt.Enable();
        // MoveAlt and the details button also drive fields through events. HandleInput needs a
        // per-frame performed flag for MoveAlt, and other code can poll the held state of the
        // details button.
        Inputs.MoveAlt.performed += MoveAlt_performed;
        Inputs.MoveAlt.canceled += MoveAlt_canceled;
        Inputs.Confirm.Enable();
        Inputs.Cancel.Enable();
        Inputs.AugmentButton.Enable();
        Inputs.Customize.Enable();
        Inputs.HotbarDown.Enable();
        Inputs.HotbarLeft.Enable();
        Inputs.HotbarRight.Enable();
        Inputs.HotbarUp.Enable();
        Inputs.NextCharacter.Enable();
        Inputs.NextGuildCategory.Enable();
        Inputs.NextTab.Enable();
        Inputs.OpenCodex.Enable();
        Inputs.OpenCompanyManagement.Enable();
        Inputs.OpenInventory.Enable();
        Inputs.OpenMenu.Enable();
        Inputs.PrevCharacter.Enable();
        Inputs.PrevGuildCategory.Enable();
        Inputs.PrevTab.Enable();
        Inputs.ScoutDungeon.Enable();
        Inputs.ScrollListVert.Enable();
        Inputs.Ability1.Enable();
        Inputs.Ability2.Enable();
        Inputs.Ability3.Enable();
        Inputs.Ability4.Enable();
        Inputs.MoveAbility.Enable();
        Inputs.UndoMovement.Enable();
        Inputs.OpenItemInCombat.Enable();
        Inputs.EscapeFromCombat.Enable();
        Inputs.BasicAttack.Enable();
        Inputs.GuardAbility.Enable();
        Inputs.Wait.Enable();
        Inputs.Shortcut12.Enable();
        Inputs.Shortcut13.Enable();
        Inputs.Shortcut14.Enable();
        Inputs.ShowMap.Enable();
        Inputs.OpenQuestJournal.Enable();
        Inputs.SpeedUp.Enable();
        Inputs.Sort.Enable();
        Inputs.BeginCamping.Enable();
        Inputs.ToggleBorders.Enable();
        Inputs.UndoMovement.Enable();
        Inputs.Zoom.Enable();
        Inputs.StopSim.Enable();
        Inputs.ScrollWheel.Enable();
        Inputs.DetailsButton.Enable();
        Inputs.DetailsButton.started += DetailsButton_started;
        Inputs.DetailsButton.canceled += DetailsButton_canceled;
        Inputs.ShowLegend.Enable();
        Inputs.Option1.Enable();
        Inputs.Option2.Enable();
        Inputs.Option3.Enable();
        Inputs.Option4.Enable();
        Inputs.Option5.Enable();
        Inputs.ConfirmAction.Enable();
        Inputs.AltConfirm.Enable();
        Inputs.Click.Enable();
        Inputs.RepairItem.Enable();
        Inputs.RepairWithCoin.Enable();
        Inputs.DrawMovementPath.Enable();

        // Binding paths are matched as whole strings, so only these exact effective paths get
        // icons. A rebound path not listed here shows no icon.
        GamePadIconStrings["<Gamepad>/buttonSouth"] = GamePadIconCode.buttonSouth;
        GamePadIconStrings["<Gamepad>/buttonNorth"] = GamePadIconCode.buttonNorth;
        GamePadIconStrings["<Gamepad>/buttonEast"] = GamePadIconCode.buttonEast;
        GamePadIconStrings["<Gamepad>/buttonWest"] = GamePadIconCode.buttonWest;
        GamePadIconStrings["<Gamepad>/start"] = GamePadIconCode.startButton;
        GamePadIconStrings["<Gamepad>/select"] = GamePadIconCode.selectButton;
        GamePadIconStrings["<Gamepad>/leftTrigger"] = GamePadIconCode.leftTrigger;
        GamePadIconStrings["<Gamepad>/rightTrigger"] = GamePadIconCode.rightTrigger;
        GamePadIconStrings["<Gamepad>/leftShoulder"] = GamePadIconCode.leftShoulder;
        GamePadIconStrings["<Gamepad>/rightShoulder"] = GamePadIconCode.rightShoulder;
        GamePadIconStrings["<Gamepad>/dpad"] = GamePadIconCode.dpad;
        GamePadIconStrings["<Gamepad>/dpad/up"] = GamePadIconCode.dpadUp;
        GamePadIconStrings["<Gamepad>/dpad/down"] = GamePadIconCode.dpadDown;
        GamePadIconStrings["<Gamepad>/dpad/left"] = GamePadIconCode.dpadLeft;
        GamePadIconStrings["<Gamepad>/dpad/right"] = GamePadIconCode.dpadRight;
        GamePadIconStrings["<Gamepad>/leftStick"] = GamePadIconCode.leftStick;
        GamePadIconStrings["<Gamepad>/rightStick"] = GamePadIconCode.rightStick;
        GamePadIconStrings["<Gamepad>/leftStickPress"] = GamePadIconCode.leftStickPress;
        GamePadIconStrings["<Gamepad>/rightStickPress"] = GamePadIconCode.rightStickPress;

        GamePadIconStrings["<Keyboard>/a"] = GamePadIconCode.keyboard_a;
        GamePadIconStrings["<Keyboard>/b"] = GamePadIconCode.keyboard_b;
        GamePadIconStrings["<Keyboard>/c"] = GamePadIconCode.keyboard_c;
        GamePadIconStrings["<Keyboard>/d"] = GamePadIconCode.keyboard_d;
        GamePadIconStrings["<Keyboard>/e"] = GamePadIconCode.keyboard_e;
        GamePadIconStrings["<Keyboard>/f"] = GamePadIconCode.keyboard_f;
        GamePadIconStrings["<Keyboard>/g"] = GamePadIconCode.keyboard_g;
        GamePadIconStrings["<Keyboard>/h"] = GamePadIconCode.keyboard_h;
        GamePadIconStrings["<Keyboard>/i"] = GamePadIconCode.keyboard_i;
        GamePadIconStrings["<Keyboard>/j"] = GamePadIconCode.keyboard_j;
        GamePadIconStrings["<Keyboard>/k"] = GamePadIconCode.keyboard_k;
        GamePadIconStrings["<Keyboard>/l"] = GamePadIconCode.keyboard_l;
        GamePadIconStrings["<Keyboard>/m"] = GamePadIconCode.keyboard_m;
        GamePadIconStrings["<Keyboard>/n"] = GamePadIconCode.keyboard_n;
        GamePadIconStrings["<Keyboard>/o"] = GamePadIconCode.keyboard_o;
        GamePadIconStrings["<Keyboard>/p"] = GamePadIconCode.keyboard_p;
        GamePadIconStrings["<Keyboard>/q"] = GamePadIconCode.keyboard_q;
        GamePadIconStrings["<Keyboard>/r"] = GamePadIconCode.keyboard_r;
        GamePadIconStrings["<Keyboard>/s"] = GamePadIconCode.keyboard_s;
        GamePadIconStrings["<Keyboard>/t"] = GamePadIconCode.keyboard_t;
        GamePadIconStrings["<Keyboard>/u"] = GamePadIconCode.keyboard_u;
        GamePadIconStrings["<Keyboard>/v"] = GamePadIconCode.keyboard_v;
        GamePadIconStrings["<Keyboard>/w"] = GamePadIconCode.keyboard_w;
        GamePadIconStrings["<Keyboard>/x"] = GamePadIconCode.keyboard_x;
        GamePadIconStrings["<Keyboard>/y"] = GamePadIconCode.keyboard_y;
        GamePadIconStrings["<Keyboard>/z"] = GamePadIconCode.keyboard_z;
        GamePadIconStrings["<Keyboard>/shift"] = GamePadIconCode.keyboard_shift;
        GamePadIconStrings["<Keyboard>/space"] = GamePadIconCode.keyboard_space;

        GamePadIconStrings["<Keyboard>/f1"] = GamePadIconCode.keyboard_f1;
        GamePadIconStrings["<Keyboard>/f2"] = GamePadIconCode.keyboard_f2;
        GamePadIconStrings["<Keyboard>/f3"] = GamePadIconCode.keyboard_f3;
        GamePadIconStrings["<Keyboard>/f4"] = GamePadIconCode.keyboard_f4;
        GamePadIconStrings["<Keyboard>/f5"] = GamePadIconCode.keyboard_f5;
        GamePadIconStrings["<Keyboard>/f6"] = GamePadIconCode.keyboard_f6;
        GamePadIconStrings["<Keyboard>/f7"] = GamePadIconCode.keyboard_f7;
        GamePadIconStrings["<Keyboard>/f8"] = GamePadIconCode.keyboard_f8;
        GamePadIconStrings["<Keyboard>/f9"] = GamePadIconCode.keyboard_f9;
        GamePadIconStrings["<Keyboard>/f10"] = GamePadIconCode.keyboard_f10;
        GamePadIconStrings["<Keyboard>/f11"] = GamePadIconCode.keyboard_f11;
        GamePadIconStrings["<Keyboard>/f12"] = GamePadIconCode.keyboard_f12;
        GamePadIconStrings["<Keyboard>/ctrl"] = GamePadIconCode.keyboard_cntrl;
        GamePadIconStrings["<Keyboard>/tab"] = GamePadIconCode.keyboard_tab;
        GamePadIconStrings["<Keyboard>/capsLock"] = GamePadIconCode.keyboard_caps;
        GamePadIconStrings["<Keyboard>/alt"] = GamePadIconCode.keyboard_alt;
        GamePadIconStrings["<Keyboard>/backspace"] = GamePadIconCode.keyboard_backspace;
        GamePadIconStrings["<Keyboard>/delete"] = GamePadIconCode.keyboard_delete;
        GamePadIconStrings["<Keyboard>/home"] = GamePadIconCode.keyboard_home;
        GamePadIconStrings["<Keyboard>/pageDown"] = GamePadIconCode.keyboard_pageDown;
        GamePadIconStrings["<Keyboard>/pageUp"] = GamePadIconCode.keyboard_pageUp;
        GamePadIconStrings["<Keyboard>/insert"] = GamePadIconCode.keyboard_insert;
        GamePadIconStrings["<Keyboard>/end"] = GamePadIconCode.keyboard_end;

        
        GamePadIconStrings["<Keyboard>/1"] = GamePadIconCode.keyboard_1;
        GamePadIconStrings["<Keyboard>/2"] = GamePadIconCode.keyboard_2;
        GamePadIconStrings["<Keyboard>/3"] = GamePadIconCode.keyboard_3;
        GamePadIconStrings["<Keyboard>/4"] = GamePadIconCode.keyboard_4;
        GamePadIconStrings["<Keyboard>/5"] = GamePadIconCode.keyboard_5;
        GamePadIconStrings["<Keyboard>/6"] = GamePadIconCode.keyboard_6;
        GamePadIconStrings["<Keyboard>/7"] = GamePadIconCode.keyboard_7;
        GamePadIconStrings["<Keyboard>/8"] = GamePadIconCode.keyboard_8;
        GamePadIconStrings["<Keyboard>/9"] = GamePadIconCode.keyboard_9;
        GamePadIconStrings["<Keyboard>/0"] = GamePadIconCode.keyboard_0;
        GamePadIconStrings["<Keyboard>/quote"] = GamePadIconCode.keyboard_apostrophe;
        GamePadIconStrings["<Keyboard>/backslash"] = GamePadIconCode.keyboard_backSlash;
        GamePadIconStrings["<Keyboard>/slash"] = GamePadIconCode.keyboard_forwardSlash;
        GamePadIconStrings["<Keyboard>/comma"] = GamePadIconCode.keyboard_comma;

        GamePadIconStrings["<Keyboard>/upArrow"] = GamePadIconCode.keyboard_up;
        GamePadIconStrings["<Keyboard>/downArrow"] = GamePadIconCode.keyboard_down;
        GamePadIconStrings["<Keyboard>/leftArrow"] = GamePadIconCode.keyboard_left;
        GamePadIconStrings["<Keyboard>/rightArrow"] = GamePadIconCode.keyboard_right;
        GamePadIconStrings["<Keyboard>/enter"] = GamePadIconCode.keyboard_enter;
        GamePadIconStrings["<Keyboard>/escape"] = GamePadIconCode.keyboard_esc;
        GamePadIconStrings["<Keyboard>/leftBracket"] = GamePadIconCode.keyboard_leftBracket;
        GamePadIconStrings["<Keyboard>/rightBracket"] = GamePadIconCode.keyboard_rightBracket;
        GamePadIconStrings["<Keyboard>/minus"] = GamePadIconCode.keyboard_minus;
        GamePadIconStrings["<Keyboard>/period"] = GamePadIconCode.keyboard_period;
        // The equals key and the numpad plus share one keyboard icon code and therefore one glyph.
        GamePadIconStrings["<Keyboard>/equals"] = GamePadIconCode.keyboard_plus;
        GamePadIconStrings["<Keyboard>/numpadPlus"] = GamePadIconCode.keyboard_plus;

        // The left mouse button is the only mouse path with an icon.
        GamePadIconStrings["<Mouse>/leftButton"] = GamePadIconCode.mouse_leftClick;

        //Assign the input icons


        var icons = Loader.Instance.LoadAllControllerIcons();

        // Index i of the loaded array becomes InputIcons value i, so the array must line up with
        // the enum order.
        for (int i = 0; i < icons.Length; i++)
        {
            ControllerIcons[(InputIcons)i] = icons[i];
        }

        // Keyboard and mouse codes carry only a PC entry, so with any other platform column
        // GetButtonIcon returns null for them.
        ControllerBtnNameMappings[GamePadIconCode.mouse_leftClick] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.mouse_leftClick][PlatformEnum.PC] = InputIcons.PC_leftClick;


        ControllerBtnNameMappings[GamePadIconCode.keyboard_a] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_a][PlatformEnum.PC] = InputIcons.PC_a;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_b] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_b][PlatformEnum.PC] = InputIcons.PC_b;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_c] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_c][PlatformEnum.PC] = InputIcons.PC_c;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_d] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_d][PlatformEnum.PC] = InputIcons.PC_d;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_e] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_e][PlatformEnum.PC] = InputIcons.PC_e;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f][PlatformEnum.PC] = InputIcons.PC_f;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_g] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_g][PlatformEnum.PC] = InputIcons.PC_g;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_h] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_h][PlatformEnum.PC] = InputIcons.PC_h;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_i] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_i][PlatformEnum.PC] = InputIcons.PC_i;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_j] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_j][PlatformEnum.PC] = InputIcons.PC_j;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_k] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_k][PlatformEnum.PC] = InputIcons.PC_k;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_l] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_l][PlatformEnum.PC] = InputIcons.PC_l;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_m] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_m][PlatformEnum.PC] = InputIcons.PC_m;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_n] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_n][PlatformEnum.PC] = InputIcons.PC_n;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_o] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_o][PlatformEnum.PC] = InputIcons.PC_o;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_p] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_p][PlatformEnum.PC] = InputIcons.PC_p;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_q] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_q][PlatformEnum.PC] = InputIcons.PC_q;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_r] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_r][PlatformEnum.PC] = InputIcons.PC_r;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_s] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_s][PlatformEnum.PC] = InputIcons.PC_s;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_t] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_t][PlatformEnum.PC] = InputIcons.PC_t;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_u] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_u][PlatformEnum.PC] = InputIcons.PC_u;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_v] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_v][PlatformEnum.PC] = InputIcons.PC_v;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_w] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_w][PlatformEnum.PC] = InputIcons.PC_w;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_x] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_x][PlatformEnum.PC] = InputIcons.PC_x;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_y] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_y][PlatformEnum.PC] = InputIcons.PC_y;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_z] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_z][PlatformEnum.PC] = InputIcons.PC_z;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_shift] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_shift][PlatformEnum.PC] = InputIcons.PC_shift;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_space] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_space][PlatformEnum.PC] = InputIcons.PC_space;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f1] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f1][PlatformEnum.PC] = InputIcons.PC_f1;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f2] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f2][PlatformEnum.PC] = InputIcons.PC_f2;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f3] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f3][PlatformEnum.PC] = InputIcons.PC_f3;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f4] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f4][PlatformEnum.PC] = InputIcons.PC_f4;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f5] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f5][PlatformEnum.PC] = InputIcons.PC_f5;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f6] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f6][PlatformEnum.PC] = InputIcons.PC_f6;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f7] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f7][PlatformEnum.PC] = InputIcons.PC_f7;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f8] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f8][PlatformEnum.PC] = InputIcons.PC_f8;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f9] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f9][PlatformEnum.PC] = InputIcons.PC_f9;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f10] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f10][PlatformEnum.PC] = InputIcons.PC_f10;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f11] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f11][PlatformEnum.PC] = InputIcons.PC_f11;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_f12] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_f12][PlatformEnum.PC] = InputIcons.PC_f12;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_tab] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_tab][PlatformEnum.PC] = InputIcons.PC_tab;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_cntrl] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_cntrl][PlatformEnum.PC] = InputIcons.PC_ctrl;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_caps] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_caps][PlatformEnum.PC] = InputIcons.PC_caps;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_backspace] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_backspace][PlatformEnum.PC] = InputIcons.PC_backspace;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_delete] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_delete][PlatformEnum.PC] = InputIcons.PC_delete;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_home] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_home][PlatformEnum.PC] = InputIcons.PC_home;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_pageUp] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_pageUp][PlatformEnum.PC] = InputIcons.PC_pageUp;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_pageDown] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_pageDown][PlatformEnum.PC] = InputIcons.PC_pageDown;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_insert] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_insert][PlatformEnum.PC] = InputIcons.PC_insert;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_end] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_end][PlatformEnum.PC] = InputIcons.PC_end;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_0] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_0][PlatformEnum.PC] = InputIcons.PC_0;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_1] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_1][PlatformEnum.PC] = InputIcons.PC_1;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_2] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_2][PlatformEnum.PC] = InputIcons.PC_2;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_3] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_3][PlatformEnum.PC] = InputIcons.PC_3;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_4] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_4][PlatformEnum.PC] = InputIcons.PC_4;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_5] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_5][PlatformEnum.PC] = InputIcons.PC_5;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_6] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_6][PlatformEnum.PC] = InputIcons.PC_6;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_7] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_7][PlatformEnum.PC] = InputIcons.PC_7;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_8] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_8][PlatformEnum.PC] = InputIcons.PC_8;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_9] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_9][PlatformEnum.PC] = InputIcons.PC_9;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_apostrophe] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_apostrophe][PlatformEnum.PC] = InputIcons.PC_apostrophe;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_backSlash] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_backSlash][PlatformEnum.PC] = InputIcons.PC_backSlash;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_forwardSlash] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_forwardSlash][PlatformEnum.PC] = InputIcons.PC_forwardSlash;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_comma] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_comma][PlatformEnum.PC] = InputIcons.PC_comma;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_up] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_up][PlatformEnum.PC] = InputIcons.PC_up;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_down] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_down][PlatformEnum.PC] = InputIcons.PC_down;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_left] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_left][PlatformEnum.PC] = InputIcons.PC_left;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_right] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_right][PlatformEnum.PC] = InputIcons.PC_right;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_enter] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_enter][PlatformEnum.PC] = InputIcons.PC_enter;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_esc] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_esc][PlatformEnum.PC] = InputIcons.PC_esc;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_leftBracket] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_leftBracket][PlatformEnum.PC] = InputIcons.PC_leftBracket;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_rightBracket] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_rightBracket][PlatformEnum.PC] = InputIcons.PC_rightBracket;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_minus] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_minus][PlatformEnum.PC] = InputIcons.PC_minus;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_period] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_period][PlatformEnum.PC] = InputIcons.PC_period;

        ControllerBtnNameMappings[GamePadIconCode.keyboard_plus] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.keyboard_plus][PlatformEnum.PC] = InputIcons.PC_plus;


        // Face buttons, shoulders, start and the d-pad directions also carry a PC glyph, so a
        // gamepad-only binding still shows a key or mouse icon in PC mode. For example,
        // buttonSouth shows the left-click glyph and dpadUp shows W.
        ControllerBtnNameMappings[GamePadIconCode.buttonSouth] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.buttonSouth][PlatformEnum.XBOX] = InputIcons.XboxOne_a;
        ControllerBtnNameMappings[GamePadIconCode.buttonSouth][PlatformEnum.PS4] = InputIcons.PS4_x;
        ControllerBtnNameMappings[GamePadIconCode.buttonSouth][PlatformEnum.SWITCH] = InputIcons.Switch_b;
        ControllerBtnNameMappings[GamePadIconCode.buttonSouth][PlatformEnum.PC] = InputIcons.PC_leftClick;

        ControllerBtnNameMappings[GamePadIconCode.buttonEast] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.buttonEast][PlatformEnum.XBOX] = InputIcons.XboxOne_b;
        ControllerBtnNameMappings[GamePadIconCode.buttonEast][PlatformEnum.PS4] = InputIcons.PS4_circle;
        ControllerBtnNameMappings[GamePadIconCode.buttonEast][PlatformEnum.SWITCH] = InputIcons.Switch_a;
        ControllerBtnNameMappings[GamePadIconCode.buttonEast][PlatformEnum.PC] = InputIcons.PC_esc;

        ControllerBtnNameMappings[GamePadIconCode.buttonWest] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.buttonWest][PlatformEnum.XBOX] = InputIcons.XboxOne_x;
        ControllerBtnNameMappings[GamePadIconCode.buttonWest][PlatformEnum.PS4] = InputIcons.PS4_square;
        ControllerBtnNameMappings[GamePadIconCode.buttonWest][PlatformEnum.SWITCH] = InputIcons.Switch_x;
        ControllerBtnNameMappings[GamePadIconCode.buttonWest][PlatformEnum.PC] = InputIcons.PC_rightClick;

        ControllerBtnNameMappings[GamePadIconCode.buttonNorth] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.buttonNorth][PlatformEnum.XBOX] = InputIcons.XboxOne_y;
        ControllerBtnNameMappings[GamePadIconCode.buttonNorth][PlatformEnum.PS4] = InputIcons.PS4_triangle;
        ControllerBtnNameMappings[GamePadIconCode.buttonNorth][PlatformEnum.SWITCH] = InputIcons.Switch_y;
        ControllerBtnNameMappings[GamePadIconCode.buttonNorth][PlatformEnum.PC] = InputIcons.PC_c;

        ControllerBtnNameMappings[GamePadIconCode.leftShoulder] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.leftShoulder][PlatformEnum.XBOX] = InputIcons.XboxOne_lb;
        ControllerBtnNameMappings[GamePadIconCode.leftShoulder][PlatformEnum.PS4] = InputIcons.PS4_l1;
        ControllerBtnNameMappings[GamePadIconCode.leftShoulder][PlatformEnum.SWITCH] = InputIcons.Switch_l;
        ControllerBtnNameMappings[GamePadIconCode.leftShoulder][PlatformEnum.PC] = InputIcons.PC_q;

        ControllerBtnNameMappings[GamePadIconCode.rightShoulder] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.rightShoulder][PlatformEnum.XBOX] = InputIcons.XboxOne_rb;
        ControllerBtnNameMappings[GamePadIconCode.rightShoulder][PlatformEnum.PS4] = InputIcons.PS4_r1;
        ControllerBtnNameMappings[GamePadIconCode.rightShoulder][PlatformEnum.SWITCH] = InputIcons.Switch_r;
        ControllerBtnNameMappings[GamePadIconCode.rightShoulder][PlatformEnum.PC] = InputIcons.PC_e;

        // Select, the stick presses, the sticks and the triggers have no PC entry, so they show no
        // icon in PC mode.
        ControllerBtnNameMappings[GamePadIconCode.selectButton] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.selectButton][PlatformEnum.XBOX] = InputIcons.XboxOne_view;
        ControllerBtnNameMappings[GamePadIconCode.selectButton][PlatformEnum.PS4] = InputIcons.PS4_touchpad;
        ControllerBtnNameMappings[GamePadIconCode.selectButton][PlatformEnum.SWITCH] = InputIcons.Switch_minus;

        ControllerBtnNameMappings[GamePadIconCode.startButton] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.startButton][PlatformEnum.XBOX] = InputIcons.XboxOne_menu;
        ControllerBtnNameMappings[GamePadIconCode.startButton][PlatformEnum.PS4] = InputIcons.PS4_options;
        ControllerBtnNameMappings[GamePadIconCode.startButton][PlatformEnum.SWITCH] = InputIcons.Switch_plus;
        ControllerBtnNameMappings[GamePadIconCode.startButton][PlatformEnum.PC] = InputIcons.PC_e;

        ControllerBtnNameMappings[GamePadIconCode.leftStickPress] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.leftStickPress][PlatformEnum.XBOX] = InputIcons.XboxOne_lsClick;
        ControllerBtnNameMappings[GamePadIconCode.leftStickPress][PlatformEnum.PS4] = InputIcons.PS4_l3;
        ControllerBtnNameMappings[GamePadIconCode.leftStickPress][PlatformEnum.SWITCH] = InputIcons.Switch_lsClick;

        ControllerBtnNameMappings[GamePadIconCode.rightStickPress] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.rightStickPress][PlatformEnum.XBOX] = InputIcons.XboxOne_rsClick;
        ControllerBtnNameMappings[GamePadIconCode.rightStickPress][PlatformEnum.PS4] = InputIcons.PS4_r3;
        ControllerBtnNameMappings[GamePadIconCode.rightStickPress][PlatformEnum.SWITCH] = InputIcons.Switch_rsClick;

        ControllerBtnNameMappings[GamePadIconCode.leftStick] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.leftStick][PlatformEnum.XBOX] = InputIcons.XboxOne_ls;
        ControllerBtnNameMappings[GamePadIconCode.leftStick][PlatformEnum.PS4] = InputIcons.PS4_ls;
        ControllerBtnNameMappings[GamePadIconCode.leftStick][PlatformEnum.SWITCH] = InputIcons.Switch_ls;

        ControllerBtnNameMappings[GamePadIconCode.rightStick] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.rightStick][PlatformEnum.XBOX] = InputIcons.XboxOne_rs;
        ControllerBtnNameMappings[GamePadIconCode.rightStick][PlatformEnum.PS4] = InputIcons.PS4_rs;
        ControllerBtnNameMappings[GamePadIconCode.rightStick][PlatformEnum.SWITCH] = InputIcons.Switch_rs;

        ControllerBtnNameMappings[GamePadIconCode.dpadLeft] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.dpadLeft][PlatformEnum.XBOX] = InputIcons.XboxOne_dpadLeft;
        ControllerBtnNameMappings[GamePadIconCode.dpadLeft][PlatformEnum.PS4] = InputIcons.PS4_dpadLeft;
        ControllerBtnNameMappings[GamePadIconCode.dpadLeft][PlatformEnum.SWITCH] = InputIcons.Switch_left;
        ControllerBtnNameMappings[GamePadIconCode.dpadLeft][PlatformEnum.PC] = InputIcons.PC_a;

        ControllerBtnNameMappings[GamePadIconCode.dpadRight] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.dpadRight][PlatformEnum.XBOX] = InputIcons.XboxOne_dpadRight;
        ControllerBtnNameMappings[GamePadIconCode.dpadRight][PlatformEnum.PS4] = InputIcons.PS4_dpadRight;
        ControllerBtnNameMappings[GamePadIconCode.dpadRight][PlatformEnum.SWITCH] = InputIcons.Switch_right;
        ControllerBtnNameMappings[GamePadIconCode.dpadRight][PlatformEnum.PC] = InputIcons.PC_d;

        ControllerBtnNameMappings[GamePadIconCode.dpadUp] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.dpadUp][PlatformEnum.XBOX] = InputIcons.XboxOne_dpadUp;
        ControllerBtnNameMappings[GamePadIconCode.dpadUp][PlatformEnum.PS4] = InputIcons.PS4_dpadUp;
        ControllerBtnNameMappings[GamePadIconCode.dpadUp][PlatformEnum.SWITCH] = InputIcons.Switch_up;
        ControllerBtnNameMappings[GamePadIconCode.dpadUp][PlatformEnum.PC] = InputIcons.PC_w;

        ControllerBtnNameMappings[GamePadIconCode.dpadDown] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.dpadDown][PlatformEnum.XBOX] = InputIcons.XboxOne_dpadDown;
        ControllerBtnNameMappings[GamePadIconCode.dpadDown][PlatformEnum.PS4] = InputIcons.PS4_dpadDown;
        ControllerBtnNameMappings[GamePadIconCode.dpadDown][PlatformEnum.SWITCH] = InputIcons.Switch_down;
        ControllerBtnNameMappings[GamePadIconCode.dpadDown][PlatformEnum.PC] = InputIcons.PC_s;

        ControllerBtnNameMappings[GamePadIconCode.leftTrigger] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.leftTrigger][PlatformEnum.XBOX] = InputIcons.XboxOne_lt;
        ControllerBtnNameMappings[GamePadIconCode.leftTrigger][PlatformEnum.PS4] = InputIcons.PS4_l2;
        ControllerBtnNameMappings[GamePadIconCode.leftTrigger][PlatformEnum.SWITCH] = InputIcons.Switch_zl;

        ControllerBtnNameMappings[GamePadIconCode.rightTrigger] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[GamePadIconCode.rightTrigger][PlatformEnum.XBOX] = InputIcons.XboxOne_rt;
        ControllerBtnNameMappings[GamePadIconCode.rightTrigger][PlatformEnum.PS4] = InputIcons.PS4_r2;
        ControllerBtnNameMappings[GamePadIconCode.rightTrigger][PlatformEnum.SWITCH] = InputIcons.Switch_zr;

        // Sets the hand cursor, locates the controller cursor and enables its Image once the
        // tables are ready.
        SetReticleVisible(true, true);

        // Masks the whole action map that contains MoveCamera to the binding group of the Keyboard
        // control scheme. Bindings outside that group stop resolving for every action in that map.
        // First throws if the asset has no scheme named Keyboard.
        var mouseKeyboardBindingGroup = Inputs.MoveCamera.actionMap.controlSchemes.First(x => x.name == "Keyboard").bindingGroup;
        Inputs.MoveCamera.actionMap.bindingMask = InputBinding.MaskByGroup(mouseKeyboardBindingGroup);



        // Stored overrides are applied last; each action is looked up by its name across the
        // asset.
        foreach (var actionMap in InputActions.asset.actionMaps)
        {
            foreach (var action in actionMap.actions)
            {
                LoadBindingOverride(action.name);
            }
        }


    }

    /// <summary>
    /// The held flag follows the action's phase: set when the action starts and cleared when it is
    /// canceled.
    /// </summary>
    private void DetailsButton_started(InputAction.CallbackContext obj)
    {
        DetailsButtonHeld = true;
    }

    private void DetailsButton_canceled(InputAction.CallbackContext obj)
    {
        DetailsButtonHeld = false;
    }

    /// <summary>
    /// Cleared on cancel as well as at the end of each LateUpdate.
    /// </summary>
    private void MoveAlt_canceled(InputAction.CallbackContext obj)
    {
        MoveAltIsPressed = false;
    }

    private void MoveAlt_performed(InputAction.CallbackContext obj)
    {
        MoveAltIsPressed = true;
    }

    /// <summary>
    /// Acts only when leaving controller mode. It hides the virtual cursor and warps the system
    /// pointer to where the virtual mouse was, so the pointer does not jump. It then switches icons
    /// to PC and restores the hand cursor. It needs a VirtualMouseInput on the controller cursor.
    /// </summary>
    public void SwitchToMouseKb()
    {
        if(UsingController)
        {
            ControllerCursorGroup.alpha = 0;

            Mouse.current.WarpCursorPosition(ControllerCursor.GetComponent<VirtualMouseInput>().virtualMouse.position.ReadValue());
            UsingController = false;
            // Prompt icons look up the PC column from now on.
            PlatformIcons = PlatformEnum.PC;

            SetCursor(CursorType.HAND);
        }
    }

    /// <summary>
    /// Acts only when entering controller mode. It shows the virtual cursor, writes the current
    /// mouse position into the virtual mouse's device state so the cursor starts where the pointer
    /// was, and switches icons to the XBOX column. LateUpdate itself never calls this.
    /// </summary>
    public void SwitchToController()
    {
        if (!UsingController)
        {
            ControllerCursorGroup.alpha = 1;

            InputState.Change(ControllerCursor.GetComponent<VirtualMouseInput>().virtualMouse, Mouse.current.position.ReadValue());

            UsingController = true;
            PlatformIcons = PlatformEnum.XBOX;
        }
    }

    /// <summary>
    /// Resets to the hand cursor. In controller mode this only hides CurrentCursor.
    /// </summary>
    public void InitCursor()
    {
        SetCursor(CursorType.HAND);
    }

    /// <summary>
    /// Resolves an effective binding path to a sprite for the current platform column. It returns
    /// null for unknown paths and for codes with no glyph on that platform. Example in PC mode:
    /// &lt;Keyboard&gt;/w gives keyboard_w, then PC_w, then its sprite. Any code listed in
    /// GamePadIconStrings also needs a ControllerBtnNameMappings entry, because the first check
    /// indexes that table directly.
    /// </summary>
    public Sprite GetButtonIcon(string str)
    {
        if(GamePadIconStrings.TryGetValue(str, out GamePadIconCode icon) && ControllerBtnNameMappings[icon].ContainsKey(PlatformIcons))
        {
            // PC mode repeats the lookups with TryGetValue, so a glyph missing from
            // ControllerIcons gives null.
            if(PlatformIcons == PlatformEnum.PC)
            {
                //This is only done so we can use the english button icons on other platforms. Since the actual controller icons dont have actual english letters on them i had to make my own
                if (
                    GamePadIconStrings.TryGetValue(str, out GamePadIconCode newicon) &&
                    ControllerBtnNameMappings.TryGetValue(newicon, out var data) &&
                    data.TryGetValue(PlatformIcons, out InputIcons icon2) &&
                    ControllerIcons.TryGetValue(icon2, out var iconVal)
                    )
                {
                    return iconVal;
                }
                return null;
            }
            else
            {
                // The console columns index each table directly, so the sprite for the chosen
                // InputIcons value must have been loaded.
                return ControllerIcons[ControllerBtnNameMappings[GamePadIconStrings[str]][PlatformIcons]];
            }

        }

        return null;
    }

    /// <summary>
    /// Always hides CurrentCursor. Only in mouse-and-keyboard mode does it set the hardware cursor
    /// texture, with the hotspot at the texture's top-left. A CursorType without a case keeps the
    /// previous texture.
    /// </summary>
    public void SetCursor(CursorType cursor)
    {
        if (CurrentCursor != null)
            CurrentCursor.gameObject.SetActive(false);


        if (!UsingController)
        {
            switch (cursor)
            {
                case CursorType.HAND:
                    UnityEngine.Cursor.SetCursor(TextureCursorHand, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.MOVE:
                    UnityEngine.Cursor.SetCursor(TextureCursorMove, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.ATTACK:
                    UnityEngine.Cursor.SetCursor(TextureCursorAttack, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.BUY:
                    UnityEngine.Cursor.SetCursor(TextureCursorBuy, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.CAMERA:
                    UnityEngine.Cursor.SetCursor(TextureCursorCamera, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.PICKUP:
                    UnityEngine.Cursor.SetCursor(TextureCursorPickup, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.PICKUP_INVALID:
                    UnityEngine.Cursor.SetCursor(TextureCursorPickupInvalid, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.SELL:
                    UnityEngine.Cursor.SetCursor(TextureCursorSell, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.SWAP:
                    UnityEngine.Cursor.SetCursor(TextureCursorSwap, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.SWAP_INVALID:
                    UnityEngine.Cursor.SetCursor(TextureCursorSwapInvalid, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.USE_ITEM:
                    UnityEngine.Cursor.SetCursor(TextureCursorUseItem, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.DRAW_PATH:
                    UnityEngine.Cursor.SetCursor(TextureCursorDrawPath, Vector2.zero, CursorMode.Auto);
                    break;
            }
        }
    }

    /// <summary>
    /// Counts handlers from the last dispatch that claim solo focus, skipping destroyed ones.
    /// LateUpdate confines the cursor only when this count is zero.
    /// </summary>
    public int NumScreensWithFocus
    {
        get
        {
            var c = 0;
            foreach(var screen in ScreensWithFocus)
            {
                if (screen != null && screen.HasSoloFocus) c += 1;
            }
            return c;
        }
    }

    /// <summary>
    /// Rebuilds the bar from scratch by letting each handler from the last dispatch re-add its
    /// hints. It needs a HintBar, which LateUpdate checks before calling it.
    /// </summary>
    public void ForceUpdateHints()
    {
        HintBar.ClearHints();

        foreach (var screen in ScreensWithFocus)
            screen.UpdateHints();
    }

    /// <summary>
    /// Assumes a HintBar exists in the scene.
    /// </summary>
    public void ShowHintBar(bool visible)
    {
        HintBar.SetVisible(visible);
    }

    public void FixedUpdate()
    {

    }

    /// <summary>
    /// Runs the frame's dispatch after Update. It switches to mouse mode on mouse motion, then
    /// calls registered callbacks from the newest registration down until it leaves a solo-focus
    /// handler's block. It refreshes hints when the set of served handlers changes, clears
    /// per-frame state and updates cursor confinement.
    /// </summary>
    public void LateUpdate()
    {
        // While the feedback form or the console is open the method returns at once. Nothing is
        // dispatched, the used-action list and the MoveAlt flag are not cleared, and the cursor
        // lock stays as it was.
        if (global::EasyFeedback.FeedbackForm.IS_VISIBLE || ConsoleToggler.consoleEnabled)
            return;

        var use_mouse_and_keyboard = false;
        // Any mouse movement switches to mouse-and-keyboard; nothing in this method switches back
        // to controller.
        if (Mouse.current != null && Mouse.current.delta.ReadValue() != Vector2.zero)
            use_mouse_and_keyboard = true;

        if (use_mouse_and_keyboard)
        {
            SwitchToMouseKb();
        }

        // Drops destroyed handlers, which Unity's null comparison reports as null.
        ScreensWithFocus.RemoveWhere(d => d == null);

        // Iterates a copy, so callbacks may register or remove inputs without disturbing the loop.
        // Such changes take effect next frame.
        var allInputs = new List<TioInputRegister>(InputRegistry);

        HashSet<InputHandlerBase> screensWithInputThisFrame = new HashSet<InputHandlerBase>();
        if(!BlockInput)
        {

            InputHandlerBase visibleScreen = null;
            // Walks from the newest registration. The first handler with HasSoloFocus becomes the
            // visible screen, and the loop stops at the next entry that belongs to another
            // handler. Example with [A1, B1, B2, C1] and B solo: C1 runs, B2 marks B and runs, B1
            // runs, and A1 ends the loop, so A gets nothing. Entries newer than the solo screen
            // still run, and a solo screen's registrations must sit next to each other.
            for (int i = allInputs.Count - 1; i >= 0; --i)
            {
                if (allInputs[i].Obj == null)
                {
                    // Removes the entry from the live registry; the copy still holds it, but
                    // nothing more happens for it.
                    RemoveRegisteredInput(allInputs[i]);
                }
                else
                {
                    if (visibleScreen != null && allInputs[i].Obj != visibleScreen)
                        break;

                    if (visibleScreen == null && allInputs[i].Obj.HasSoloFocus)
                    {
                        visibleScreen = allInputs[i].Obj;
                    }

                    // Every handler visited counts as having focus for hint purposes, solo or not.
                    screensWithInputThisFrame.Add(allInputs[i].Obj);
                    // An action already consumed this frame is skipped here, whether a newer
                    // registration consumed it or a direct HandleInput call earlier in the frame
                    // did.
                    if (ActionsUsedThisFrame.Contains(allInputs[i].Action) == false)
                    {
                        // HandleInput is called with justThisFrame true and adds the action to the
                        // used list when it saw input. A callback returning false hands the action
                        // back. Example: two Confirm handlers and a press, the newer returns
                        // false, so the older also gets the press. With no press nothing is
                        // recorded, so every Confirm handler is called with false.
                        if (allInputs[i].Callback(allInputs[i].Action, HandleInput(allInputs[i].Action, true)) == false)
                        {
                            ActionsUsedThisFrame.Remove(allInputs[i].Action);
                        }
                    }
                }
            }
        }

        // Rebuilds hints only when the served set changed. When input is blocked the set is empty,
        // so a change clears the bar. With no HintBar the stored set is not updated.
        if(!ScreensWithFocus.SetEquals(screensWithInputThisFrame) && HintBar != null)
        {
            // The new set replaces the old one before the rebuild, so ForceUpdateHints asks
            // exactly the handlers served this frame.
            ScreensWithFocus = screensWithInputThisFrame;
            ForceUpdateHints();
        }


        //reset the actions used
        if (ActionsUsedThisFrame.Count > 0)
            ActionsUsedThisFrame = new List<string>();

        // Reset so the MoveAlt case of HandleInput only sees a press in the frame its performed
        // event fired.
        MoveAltIsPressed = false;
        // Confines the cursor only when all of these hold: the override is allowed, no solo-focus
        // handler was served, the game is not shutting down, the boot flow is not active, the
        // window-focus option is nonzero, and the game is fullscreen. Otherwise the cursor is
        // freed every frame.
        if(CursorLockAllowedOverride && NumScreensWithFocus == 0 && StateManager.Instance.CurrentGameState != GameState.ShuttingDown
            && GameSceneManager.Instance.CurrentWorldState != WorldState.BOOTFLOW //boot scene is weird and locks the mouse
            && GlobalPrefabs.Instance.SystemOptions.RequireWindowFocus != 0 && Screen.fullScreen)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }

    /// <summary>
    /// Same as the two-argument form with justThisFrame false, which only changes the MoveAlt case.
    /// </summary>
    public HandledInputObject HandleInput(string action)
    {
        return HandleInput(action,false);
    }

    /// <summary>
    /// Reads the named action and wraps its value: a bool trigger for buttons, a Vector2 for
    /// movement and the camera, a float for the wheel. When the value counts as input, the name
    /// goes into ActionsUsedThisFrame, which lets one press be consumed in LateUpdate. Names must
    /// match the case labels exactly. An unknown name returns an output with Obj unassigned and
    /// records nothing.
    /// </summary>
    public HandledInputObject HandleInput(string action, bool justThisFrame)
    {
        var output = new HandledInputObject();
        var inputted = false;

        // Returns an output with Obj unassigned and records nothing while the feedback form or the
        // console is open.
        if (global::EasyFeedback.FeedbackForm.IS_VISIBLE || ConsoleToggler.consoleEnabled)
            return output;

        switch (action)
        {
            case "Move":
                // Applies a per-axis dead zone of 0.2: (0.15, 0.6) becomes (0, 0.6), and (0.1,
                // -0.1) becomes zero, which does not count as input.
                var move = Inputs.Move.ReadValue<Vector2>();
                if (Mathf.Abs(move.x) < 0.2f)
                    move = new Vector2(0, move.y);
                if (Mathf.Abs(move.y) < 0.2f)
                    move = new Vector2(move.x, 0);
                output.Obj = move;
                if (output.AsVector2.magnitude != 0)
                {
                    inputted = true;
                }
                break;
            case "HotbarLeft":
                // Button cases report triggered, which is true only in the frame the action
                // performed. The value counts as input only when it is true.
                output.Obj = Inputs.HotbarLeft.triggered;
                inputted = output.AsBool;

                break;
            case "HotbarRight":
                output.Obj = Inputs.HotbarRight.triggered;
                inputted = output.AsBool;
                break;
            case "HotbarUp":
                output.Obj = Inputs.HotbarUp.triggered;
                inputted = output.AsBool;
                break;
            case "HotbarDown":
                output.Obj = Inputs.HotbarDown.triggered;          
                inputted = output.AsBool;
                break;
            case "Open Company Management":
                output.Obj = Inputs.OpenCompanyManagement.triggered;
                inputted = output.AsBool;
                break;
            case "NextGuildCategory":
                output.Obj = Inputs.NextGuildCategory.triggered;
                inputted = output.AsBool;
                break;
            case "PrevGuildCategory":
                output.Obj = Inputs.PrevGuildCategory.triggered;
                inputted = output.AsBool;
                break;
            case "SpeedUp":
                output.Obj = Inputs.SpeedUp.triggered;
                inputted = output.AsBool;
                break;
            case "Open Quest Journal":
                output.Obj = Inputs.OpenQuestJournal.triggered;
                inputted = output.AsBool;
                break;
            case "Show Map":
                output.Obj = Inputs.ShowMap.triggered;
                inputted = output.AsBool;
                break;
            case "ScrollWheel":
                // The wheel is reduced to its sign: a y of 120 gives 1, -120 gives -1, and 0 gives
                // 0.
                var wheel = Inputs.ScrollWheel.ReadValue<Vector2>().y;
                if (wheel > 0)
                {
                    output.Obj = 1f;
                }
                else if(wheel < 0)
                {
                    output.Obj = -1f;
                }
                else
                {
                    output.Obj = 0f;
                }
                // Always counts as input, so once read the wheel is marked used even when idle.
                inputted = true;
                break;
            case "OpenCodex":
                output.Obj = Inputs.OpenCodex.triggered;
                inputted = output.AsBool;
                break;
            case "Confirm":
                output.Obj = Inputs.Confirm.triggered;

                if (!output.AsBool)
                    break;

                inputted = true;

                break;
            case "AltConfirm":
                output.Obj = Inputs.AltConfirm.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "StopSim":
                output.Obj = Inputs.StopSim.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Cancel":
                // Escape pressed this frame also cancels, whatever the Cancel action's bindings
                // are.
                output.Obj = Inputs.Cancel.triggered || Keyboard.current.escapeKey.wasPressedThisFrame;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Zoom":
                output.Obj = Inputs.Zoom.triggered;
                inputted = output.AsBool;
                break;
            case "MoveAlt":
                // With justThisFrame the value is only read in a frame where MoveAlt performed;
                // otherwise zero is returned. Without it the current value is returned. LateUpdate
                // always passes true, so registered MoveAlt handlers only see the value in
                // performed frames.
                if ((justThisFrame && MoveAltIsPressed) || !justThisFrame)
                {
                    output.Obj = Inputs.MoveAlt.ReadValue<Vector2>();
                    if (output.AsVector2.magnitude != 0)
                    {
                        inputted = true;
                    }
                }
                else
                {
                    output.Obj = Vector2.zero;
                }
                break;
            case "Move Camera":
                // Scaled by 350, so a full input of (1, 0) becomes (350, 0); any non-zero reading
                // counts as input.
                output.Obj = Inputs.MoveCamera.ReadValue<Vector2>() * 350f;
                if (output.AsVector2.magnitude != 0)
                {
                    inputted = true;
                }
                break;
            case "AugmentButton":
                output.Obj = Inputs.AugmentButton.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "BasicAttack":
                output.Obj = Inputs.BasicAttack.triggered;
                // The combat cases test triggered again instead of the stored value; both read the
                // same flag within the call.
                if (!Inputs.BasicAttack.triggered)
                    break;

                inputted = true;
                break;
            case "Ability 1":
                output.Obj = Inputs.Ability1.triggered;
                if (!Inputs.Ability1.triggered)
                    break;

                inputted = true;
                break;
            case "Ability 2":
                output.Obj = Inputs.Ability2.triggered;
                if (!Inputs.Ability2.triggered)
                    break;

                inputted = true;
                break;
            case "Ability 3":
                output.Obj = Inputs.Ability3.triggered;
                if (!Inputs.Ability3.triggered)
                    break;

                inputted = true;
                break;
            case "Ability 4":
                output.Obj = Inputs.Ability4.triggered;
                if (!Inputs.Ability4.triggered)
                    break;

                inputted = true;
                break;
            case "MoveAbility":
                output.Obj = Inputs.MoveAbility.triggered;
                if (!Inputs.MoveAbility.triggered)
                    break;

                inputted = true;
                break;
            case "UndoMovement":
                output.Obj = Inputs.UndoMovement.triggered;
                if (!Inputs.UndoMovement.triggered)
                    break;

                inputted = true;
                break;
            case "Open Item In Combat":
                output.Obj = Inputs.OpenItemInCombat.triggered;
                if (!Inputs.OpenItemInCombat.triggered)
                    break;

                inputted = true;
                break;
            case "Escape From Combat":
                output.Obj = Inputs.EscapeFromCombat.triggered;
                if (!Inputs.EscapeFromCombat.triggered)
                    break;

                inputted = true;
                break;
            case "Guard Ability":
                output.Obj = Inputs.GuardAbility.triggered;
                if (!Inputs.GuardAbility.triggered)
                    break;

                inputted = true;
                break;
            case "Wait":
                output.Obj = Inputs.Wait.triggered;
                if (!Inputs.Wait.triggered)
                    break;

                inputted = true;
                break;
            case "ShortCut_12":
                output.Obj = Inputs.Shortcut12.triggered;
                if (!Inputs.Shortcut12.triggered)
                    break;

                inputted = true;
                break;
            case "ShortCut_13":
                output.Obj = Inputs.Shortcut13.triggered;
                if (!Inputs.Shortcut13.triggered)
                    break;

                inputted = true;
                break;
            case "ShortCut_14":
                output.Obj = Inputs.Shortcut14.triggered;
                if (!Inputs.Shortcut14.triggered)
                    break;

                inputted = true;
                break;
            case "Customize":
                output.Obj = Inputs.Customize.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Sort":
                output.Obj = Inputs.Sort.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "ScoutDungeon":
                output.Obj = Inputs.ScoutDungeon.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "PrevTab":
                output.Obj = Inputs.PrevTab.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "NextTab":
                output.Obj = Inputs.NextTab.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "NextCharacter":
                output.Obj = Inputs.NextCharacter.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "PrevCharacter":
                output.Obj = Inputs.PrevCharacter.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Repair Item":
                output.Obj = Inputs.RepairItem.triggered;

                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Repair With Coin":
                output.Obj = Inputs.RepairWithCoin.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Open Inventory":
                output.Obj = Inputs.OpenInventory.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Begin Camping":
                output.Obj = Inputs.BeginCamping.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "ToggleBorders":
                output.Obj = Inputs.ToggleBorders.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Draw Movement Path":
                output.Obj = Inputs.DrawMovementPath.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "OpenMenu":
                output.Obj = Inputs.OpenMenu.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Option1":
                output.Obj = Inputs.Option1.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Option2":
                output.Obj = Inputs.Option2.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Option3":
                output.Obj = Inputs.Option3.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Option4":
                output.Obj = Inputs.Option4.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Option5":
                output.Obj = Inputs.Option5.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Confirm Action":
                output.Obj = Inputs.ConfirmAction.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Details Button":
                output.Obj = Inputs.DetailsButton.triggered;
                if (!output.AsBool)
                    break;

                inputted = true;
                break;
            case "Show Legend":
                output.Obj = Inputs.ShowLegend.triggered;

                if (output.AsBool)
                    inputted = true;

                break;

        }

        // Each name is recorded once per frame; LateUpdate clears the list afterwards.
        if (inputted && ActionsUsedThisFrame.Contains(action) == false)
        {
            ActionsUsedThisFrame.Add(action);
        }
        return output;
    }
}
