/*
 * Runs the scrolling dialogue window for scripted events: each line of text or each choice becomes
 * a list item stacked downward in a scrolling content area, and the content height is tweened to
 * fit. SetText carries a raw line through tag parsing (quest tags, generic tags, scripted-event
 * tags, then colour markup) and into AddNewListItem, which strips speaker blocks and positions the
 * item. SetChoices adds numbered choice items that arrow keys, Option1 to Option5 or clicks can
 * select, and OnOptionSelected locks them. Input, hints and fading depend on no registered popup
 * holding focus, tracked in PopupsTakingFocusFromThis, and CanProceed and DisplayChunksAtATime are
 * the shared flags for stepping through lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Globals;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Yarn;

public class ScriptedSceneUiPanel : InputHandlerBase
{
	[SerializeField]
	private GameObject DivPrefab;

	[SerializeField]
	private GameObject TextListPrefab;

	[SerializeField]
	private Transform ListContentTransform;

	[SerializeField]
	public TioScrollRect List;

	[SerializeField]
	private TextMeshProUGUI DebugText;

	[SerializeField]
	private GameObject FancyBorders;

	/// <summary>
	/// Speaker of the current line; nothing in this class reads or writes it.
	/// </summary>
	protected BaseClass mCharacterTalking;

	/// <summary>
	/// Choice items on screen in display order, so a choice's list index is the zero-based option
	/// number used by HandleInput, SelectOption and SetObjectIndex.
	/// </summary>
	protected List<ScriptedEventTextChoice> mChoices = new List<ScriptedEventTextChoice>();

	public bool UnBlurOnExit = true;

	protected bool mAdvanceAutomatically = true;

	protected float mAutoAdvanceTime = 3f;

	public bool ShowReactions = true;

	/// <summary>
	/// Index into mChoices of the highlighted choice; -1 means none, and SetObjectIndex puts it
	/// back to -1 whenever there are no choices.
	/// </summary>
	public int CurIndex = -1;

	/// <summary>
	/// Every text line and choice in the order it was added; the last entry is the anchor that
	/// SetItemPosition and SetText place the next item and divider beneath.
	/// </summary>
	private List<ScriptedEventTextBase> TextItems = new List<ScriptedEventTextBase>();

	/// <summary>
	/// Recomputed at the end of every Update as "no popup holds focus", so input handlers see the
	/// value from the previous frame.
	/// </summary>
	private bool mHasFullFocusAndShown;

	/// <summary>
	/// Popups that announced primary focus and have not closed yet; while any remain, the fade-in
	/// waits and the space/click/speed-up handling is ignored.
	/// </summary>
	private List<InputHandlerBase> PopupsTakingFocusFromThis = new List<InputHandlerBase>();

	public CachedQuest mAssociatedQuest;

	public ScriptedEventObject ScriptedEventObject;

	/// <summary>
	/// Set false whenever a new line is shown and true when the player asks to advance or picks an
	/// option.
	/// </summary>
	public bool CanProceed = true;

	protected bool mShowingPortrait;

	protected float mTimeCounter;

	protected bool mDoneTypingOutText;

	protected RectTransform mPanelRect;

	private string BodyText;

	public TextMeshProUGUI HeaderText;

	public RectTransform ChoicesPanel;

	public CanvasGroup canvasGroup;

	public RectTransform DivBottom;

	/// <summary>
	/// One tween shared by every _animateWindowSize run; each new item restarts it, so a resize
	/// coroutine still running from an earlier item simply follows the newest target.
	/// </summary>
	private TinyTween.Vector2Tween WindowSizeTween = new TinyTween.Vector2Tween();

	/// <summary>
	/// Time.time when space started being held, or -1 while space is up.
	/// </summary>
	private float SkipTextHoldTimer = -1f;

	public Image Portrait;

	public Image BackgroundImage;

	private float mTextChoiceHeight;

	/// <summary>
	/// Height of the last guild-council details block, measured in the Show*Details methods.
	/// </summary>
	private float mMiscSizeHeight;

	private HintObject NextLineHint;

	private HintObject NextLineHint2;

	private HintObject SelectOptionHint;

	private HintObject AutoTextHint;

	/// <summary>
	/// Stops the next DoZoomOut from zooming the world-map camera out; DoZoomOut clears it after
	/// one use.
	/// </summary>
	public static bool DontZoomOutHack;

	/// <summary>
	/// True in step-through mode, where lines wait for the player; false in auto-advance mode.
	/// </summary>
	public bool DisplayChunksAtATime;

	private bool NextTextAddDiv;

	/// <summary>
	/// True while _ShowPanel is running, so closing a popup does not start a second fade-in.
	/// </summary>
	private bool FadingIn;

	private EventSystem eventSystem;

	private GraphicRaycaster graphicsRaycaster;

	/// <summary>
	/// Set by SkipAnimations so IsAnimating ignores an off-bottom scrollbar until the next resize
	/// coroutine finishes.
	/// </summary>
	private bool skippingAnim;

	/// <summary>
	/// True between adding the first choice and OnOptionSelected; while set, the speed-up action
	/// only skips animations.
	/// </summary>
	private bool MakingChoice;

	private RectTransform ExtraDetailsTransform;

	/// <summary>
	/// Mirror of mHasFullFocusAndShown, kept current by Update.
	/// </summary>
	public bool HasFullFocusAndShown => mHasFullFocusAndShown;

	public CachedQuest AssociatedQuest
	{
		get
		{
			return mAssociatedQuest;
		}
		// Besides storing the quest, publishes its enemy category group as a dialogue variable so
		// scripts can branch on it; a null quest leaves the variable untouched.
		set
		{
			mAssociatedQuest = value;
			if (mAssociatedQuest != null)
			{
				QuestAndDialogueLoader.Instance.SetVariable("$EnemyCategoryGroup", new Value(mAssociatedQuest.EnemyCategoryGroup));
			}
		}
	}

	protected virtual float SizeOffsetOfChoices => 110f;

	protected virtual float ChoiceWidth => 910f;

	/// <summary>
	/// True as soon as the fade-in starts, because any alpha above zero counts.
	/// </summary>
	public bool IsVisible => canvasGroup.alpha > 0f;

	/// <summary>
	/// Starts fully transparent with content 450 units tall, portrait and background hidden;
	/// SetText and ShowPanel later fade it in. Outside the world map it also flags the dungeon as
	/// ready to transition in.
	/// </summary>
	protected virtual void Awake()
	{
		EventManager.Instance.TriggerScriptedSceneUiPanelOpen();
		mPanelRect = base.transform.Find("Content").GetComponent<RectTransform>();
		canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0f;
		mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, 450f);
		if (Portrait != null)
		{
			Portrait.enabled = false;
		}
		if (BackgroundImage != null)
		{
			BackgroundImage.enabled = false;
		}
		DivBottom.gameObject.SetActive(value: false);
		FModSounds.Instance.PlayOneShot(FModEvents.ShowScriptedEvent);
		if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
		{
			TioDungeons.Instance.READY_TO_TRANSITION_IN = true;
		}
	}

	/// <summary>
	/// Sends every registered action to HandleInput, hooks the hint-bar mouse events and
	/// popup-focus events, and builds the hint bar; OnDisable unhooks the same events. Hints are
	/// added as "Move: Select", then the click hint, then the speed-up hint, and OnDisplayAsChunks
	/// and SetText keep the click hint just before the speed-up hint.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		TioInputManager.Instance.SetReticleVisible(false);
		Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Move", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("SpeedUp", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm Action", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option1", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option2", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option3", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option4", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option5", (TioInputManager.InputHandler)HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", (TioInputManager.InputHandler)HandleInput, this));
		EventManager.Instance.OnHintObjectInteractionClick += Instance_OnHintObjectInteractionClick;
		EventManager.Instance.OnHintObjectInteractionHoverOver += Instance_OnHintObjectInteractionHoverOver;
		EventManager.Instance.OnHintObjectInteractionHoverExit += Instance_OnHintObjectInteractionHoverExit;
		AutoTextHint = new HintObject("Confirm Action", "Resume Auto Scroll");
		SelectOptionHint = new HintObject("Click", "Select");
		EventManager.Instance.OnMakePrimaryPopupFocus += Instance_OnMakePrimaryPopupFocus;
		EventManager.Instance.OnClosePrimaryPopup += Instance_OnClosePrimaryPopup;
		HasSoloFocus = true;
		Hints.Add(new HintObject("Move", "Select"));
		NextLineHint = new HintObject("SpeedUp", "Next Line (Hold to Skip)");
		NextLineHint2 = new HintObject("Click", " /");
		Hints.Add(NextLineHint2);
		Hints.Add(NextLineHint);
	}

	/// <summary>
	/// Puts the label colour back when the pointer leaves either of the two clickable hints
	/// (speed-up or resume-auto); other hints are ignored.
	/// </summary>
	private void Instance_OnHintObjectInteractionHoverExit(UiHintObject hint)
	{
		if (hint.Input == "SpeedUp" || hint.Input == "Confirm Action")
		{
			((Graphic)hint.GetComponentInChildren<TextMeshProUGUI>()).color = Utility.HexToColor(0x9F9583);
		}
	}

	/// <summary>
	/// Lightens the label of the speed-up or resume-auto hint while the pointer is over it.
	/// </summary>
	private void Instance_OnHintObjectInteractionHoverOver(UiHintObject hint)
	{
		if (hint.Input == "SpeedUp" || hint.Input == "Confirm Action")
		{
			((Graphic)hint.GetComponentInChildren<TextMeshProUGUI>()).color = new Color(0.7f, 0.7f, 0.7f);
		}
	}

	/// <summary>
	/// Clicking a hint does the same as its key: speed-up enters or steps through chunk mode, and
	/// confirm resumes auto-advance.
	/// </summary>
	private void Instance_OnHintObjectInteractionClick(UiHintObject hint)
	{
		if (hint.Input == "SpeedUp")
		{
			OnDisplayAsChunks();
		}
		else if (hint.Input == "Confirm Action")
		{
			OnResumeAuto();
		}
	}

	/// <summary>
	/// Once the last focus-taking popup closes, the panel is faded back in unless a fade-in is
	/// already in progress.
	/// </summary>
	private void Instance_OnClosePrimaryPopup(InputHandlerBase go)
	{
		PopupsTakingFocusFromThis.Remove(go);
		if (PopupsTakingFocusFromThis.Count == 0 && !FadingIn)
		{
			ShowPanel();
		}
	}

	private void Instance_OnMakePrimaryPopupFocus(InputHandlerBase go)
	{
		PopupsTakingFocusFromThis.Add(go);
	}

	/// <summary>
	/// During shutdown every step except base.OnDisable is skipped, including the event
	/// unsubscription, so singleton managers are not touched. Otherwise it plays the close sound,
	/// unblocks input, restores the reticle, autosaves after events fired by loading the world map,
	/// and resets the camera through DoZoomOut.
	/// </summary>
	protected override void OnDisable()
	{
		if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.CloseScriptedEvent);
			TioInputManager.BlockInput = false;
			TioInputManager.Instance.SetReticleVisible(true);
			EventManager.Instance.TriggerScriptedSceneUiPanelClose();
			EventManager.Instance.OnMakePrimaryPopupFocus -= Instance_OnMakePrimaryPopupFocus;
			EventManager.Instance.OnClosePrimaryPopup -= Instance_OnClosePrimaryPopup;
			EventManager.Instance.OnHintObjectInteractionClick -= Instance_OnHintObjectInteractionClick;
			EventManager.Instance.OnHintObjectInteractionHoverOver -= Instance_OnHintObjectInteractionHoverOver;
			EventManager.Instance.OnHintObjectInteractionHoverExit -= Instance_OnHintObjectInteractionHoverExit;
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP && ScriptedEventObject.ScriptedTrigger == ScriptedEventTriggers.ON_WORLD_MAP_LOAD)
			{
				SaveLoadManager.Instance.DoAutoSave();
			}
			DoZoomOut();
		}
		base.OnDisable();
	}

	/// <summary>
	/// Removes the blur when UnBlurOnExit is set, and on the world map turns off tilt-shift and
	/// zooms out over 0.4 unless DontZoomOutHack was set for this one call.
	/// </summary>
	public void DoZoomOut()
	{
		if (UnBlurOnExit)
		{
			CameraAnimManager.Instance.Effects.UnDoBlur();
		}
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP && !DontZoomOutHack)
		{
			CameraAnimManager.Instance.Effects.TiltShiftOff();
			CameraAnimManager.Instance.Effects.ZoomOut(0.4f);
		}
		DontZoomOutHack = false;
	}

	/// <summary>
	/// Leaves step-through mode and removes the resume-auto hint; ignored while hidden or while a
	/// popup holds focus.
	/// </summary>
	private void OnResumeAuto()
	{
		if (IsVisible && HasFullFocusAndShown)
		{
			DisplayChunksAtATime = false;
			CanProceed = false;
			RemoveHint(AutoTextHint.Input);
			UpdateHints();
		}
	}

	/// <summary>
	/// On the first press this enters step-through mode and makes sure the resume-auto, click and
	/// speed-up hints are shown (click before speed-up); each later press sets CanProceed to
	/// advance one line. Any running text or scroll animation is finished first, and while choices
	/// are waiting only that skip happens.
	/// </summary>
	public void OnDisplayAsChunks()
	{
		if (IsVisible && HasFullFocusAndShown)
		{
			if (IsAnimating())
			{
				SkipAnimations();
			}
			if (!MakingChoice)
			{
				if (DisplayChunksAtATime)
				{
					CanProceed = true;
					return;
				}
				CanProceed = false;
				DisplayChunksAtATime = true;
				// Records whether any hint was added so the hint bar is rebuilt only when it
				// changed.
				bool flag = false;
				if (!Hints.Contains(AutoTextHint))
				{
					Hints.Insert(0, AutoTextHint);
					flag = true;
				}
				if (!Hints.Contains(NextLineHint2))
				{
					int num = Hints.IndexOf(NextLineHint);
					if (num != -1)
					{
						Hints.Insert(num, NextLineHint2);
					}
					else
					{
						Hints.Add(NextLineHint2);
					}
					flag = true;
				}
				if (!Hints.Contains(NextLineHint))
				{
					Hints.Add(NextLineHint);
					flag = true;
				}
				if (flag)
				{
					UpdateHints();
				}
			}
		}
	}

	/// <summary>
	/// Returns true only when the input was used for navigation, speed-up or choosing an option;
	/// Cancel and Confirm act but still return false. num holds the zero-based option chosen by
	/// Option1 to Option5, or -1 for none.
	/// </summary>
	public bool HandleInput(string action, HandledInputObject inputValue)
	{
		int num = -1;
		switch (action)
		{
		case "Cancel":
			if (inputValue.AsBool)
			{
				SystemsManager.Instance.ShowEscapeOptions();
			}
			break;
		case "MoveAlt":
		case "Move":
			// Down moves the highlight to the next choice and up to the previous one; from -1, up
			// goes to 0. SetObjectIndex clamps the result to the valid choices.
			if (inputValue.AsVector2.y < 0f)
			{
				SetObjectIndex(CurIndex + 1);
				return true;
			}
			if (inputValue.AsVector2.y > 0f)
			{
				SetObjectIndex((CurIndex == -1) ? 0 : (CurIndex - 1));
				return true;
			}
			break;
		case "Confirm Action":
			if (inputValue.AsBool)
			{
				OnResumeAuto();
			}
			break;
		case "SpeedUp":
			if (inputValue.AsBool)
			{
				OnDisplayAsChunks();
				return true;
			}
			break;
		case "Option1":
			if (inputValue.AsBool)
			{
				num = 0;
			}
			break;
		case "Option2":
			if (inputValue.AsBool)
			{
				num = 1;
			}
			break;
		case "Option3":
			if (inputValue.AsBool)
			{
				num = 2;
			}
			break;
		case "Option4":
			if (inputValue.AsBool)
			{
				num = 3;
			}
			break;
		case "Option5":
			if (inputValue.AsBool)
			{
				num = 4;
			}
			break;
		}
		// An option key beyond the number of shown choices is ignored, e.g. Option4 with three
		// choices gives num 3, which fails num < 3.
		if (num != -1 && num < mChoices.Count)
		{
			mChoices[num].SelectOption();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Dialogue command handler: only OpenTownHubLocation is acted on, opening the tavern, bounty
	/// board or merchant screen chosen by case-insensitive metadata; unknown commands and other
	/// metadata are only logged.
	/// </summary>
	public void RunCommand(string command, string metadata)
	{
		Debug.Log((object)("RunCommand - " + command + " | Sent To ScriptedSceneUiPanel"));
		if (DialogueEventMessages.Instance.EventNames.ContainsKey(command))
		{
			switch (DialogueEventMessages.Instance.EventNames[command])
			{
			case DialogueEventEnum.OpenTownHubLocation:
				if (metadata.ToLowerInvariant() == "tavern")
				{
					CityViewerController.Instance.InsideTownHubScreen.OnTavernButtonClicked();
				}
				else if (metadata.ToLowerInvariant() == "bountyboard")
				{
					CityViewerController.Instance.InsideTownHubScreen.OnBountyButtonClicked();
				}
				else if (metadata.ToLowerInvariant() == "merchant")
				{
					CityViewerController.Instance.InsideTownHubScreen.OnMerchantButtonClicked();
				}
				break;
			}
		}
	}

	public void SetHeader(string text)
	{
		if (HeaderText != null)
		{
			HeaderText.SetText(text);
		}
	}

	/// <summary>
	/// Converts authoring markup to TextMeshPro colour tags after wrapping the whole text in the
	/// default light colour. "**" markers alternate open and close, so "a **b** c" becomes "a
	/// &lt;color=#…&gt;b&lt;/color&gt; c" with the light blue colour in hex. A 14-character
	/// "*color:RRGGBB*" opener becomes "&lt;color=#RRGGBB&gt;" and "*color*" becomes
	/// "&lt;/color&gt;".
	/// </summary>
	public static string UpdateTextColors(string text)
	{
		int num = GlobalStyles.LightBlueColor;
		text = GlobalStyles.ColoredTextWithTags(text, GlobalStyles.LightColor);
		bool flag = true;
		while (true)
		{
			int num2 = text.IndexOf("**");
			if (num2 == -1)
			{
				break;
			}
			text = text.Remove(num2, 2);
			// Odd-numbered "**" open a colour and even-numbered ones close it; a lone final "**"
			// leaves an unclosed tag.
			if (flag)
			{
				text = text.Insert(num2, "<color=#" + num.ToString("X") + ">");
			}
			else
			{
				text = text.Insert(num2, "</color>");
			}
			flag = !flag;
		}
		int num4 = 0;
		while (true)
		{
			int num3 = text.IndexOf("*color:", num4);
			if (num3 == -1)
			{
				break;
			}
			// Needs all 14 characters of the opener present and six valid hex digits; otherwise
			// the marker stays as written and the search resumes one character later so it is not
			// found again.
			if (num3 + 14 <= text.Length && ColorUtility.TryParseHtmlString("#" + text.Substring(num3 + 7, 6), out var color))
			{
				text = text.Remove(num3, 14);
				text = text.Insert(num3, "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">");
			}
			num4 = num3 + 1;
			text = text.Replace("*color*", "</color>");
		}
		return text;
	}

	public void SetText(string text)
	{
		SetText(text, showPanel: true, animateText: true);
	}

	/// <summary>
	/// Appends one line: sets the debug id label, makes sure the hints for stepping are shown, adds
	/// a divider when one was requested, parses the text and adds it as a list item, then
	/// optionally fades the panel in and scrolls to the bottom. If AddNewListItem refuses the line,
	/// the new item is destroyed and nothing else changes.
	/// </summary>
	public void SetText(string text, bool showPanel, bool animateText)
	{
		// A new line always waits for the player or auto-advance before the dialogue can go on.
		CanProceed = false;
		if (GlobalPrefabs.Instance.SystemOptions.DEBUG_ShowEventId && ScriptedEventObject != null)
		{
			DebugText.SetText(ScriptedEventObject.EventNameId);
		}
		else
		{
			DebugText.SetText("");
		}
		bool flag = false;
		if (DisplayChunksAtATime && !Hints.Contains(AutoTextHint))
		{
			Hints.Insert(0, AutoTextHint);
			flag = true;
		}
		// Keeps the click hint immediately before the speed-up hint so the two read as one prompt.
		if (!Hints.Contains(NextLineHint2))
		{
			int num = Hints.IndexOf(NextLineHint);
			if (num != -1)
			{
				Hints.Insert(num, NextLineHint2);
			}
			else
			{
				Hints.Add(NextLineHint2);
			}
			flag = true;
		}
		if (!Hints.Contains(NextLineHint))
		{
			Hints.Add(NextLineHint);
			flag = true;
		}
		if (flag)
		{
			UpdateHints();
		}
		bool flag2 = false;
		// The divider goes 30 units below the last item (or at the top of an empty list), and the
		// line then gets 30 extra units of gap via wasDivAdded so it sits clear of the divider.
		if (NextTextAddDiv)
		{
			UnityEngine.Object.Instantiate(DivPrefab, ListContentTransform).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, (TextItems.Count == 0) ? 0f : (TextItems[TextItems.Count - 1].RT.anchoredPosition.y - TextItems[TextItems.Count - 1].GetHeight() - 30f));
			NextTextAddDiv = false;
			flag2 = true;
		}
		EventTextListItem component = UnityEngine.Object.Instantiate(TextListPrefab, ListContentTransform).GetComponent<EventTextListItem>();
		Debug.Log((object)("Setting event Text = " + text));
		mTimeCounter = 0f;
		// Order matters: quest and generic tags are replaced first, then scripted-event tags, and
		// colour markup is converted last so that text inserted by the earlier steps is coloured
		// too.
		string text2 = ParseText(text, AssociatedQuest);
		text2 = Utility.ReplaceTagsInStringForScriptedEvents(text2, ScriptedEventObject);
		text2 = UpdateTextColors(text2);
		if (!AddNewListItem(text2, component, animateText, flag2))
		{
			UnityEngine.Object.Destroy(component.gameObject);
			return;
		}
		BodyText = text;
		// An empty line hides the bottom divider.
		if (text == "")
		{
			DivBottom.gameObject.SetActive(value: false);
		}
		if (showPanel)
		{
			ShowPanel();
		}
		// Forces layout so that the new item has its size before the scroll view is moved to the
		// bottom (normalized 0).
		Canvas.ForceUpdateCanvases();
		List.verticalNormalizedPosition = 0f;
		// In a dungeon with the map showing, the camera zooms and tilt-shifts toward the current
		// view for the event.
		if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP && TioDungeons.Instance.MapManager.ShowingMap)
		{
			CameraAnimManager.Instance.Effects.TiltShiftOn(CameraEffects.TiltShiftType.ScriptedEvent);
			CameraAnimManager.Instance.Effects.ZoomIn(0.75f, TinyTween.ScaleFuncs.Linear, Camera.main.transform.position, false);
		}
	}

	/// <summary>
	/// Starts the fade-in coroutine; _ShowPanel itself waits for dungeon-time animation and for
	/// focus-taking popups.
	/// </summary>
	public void ShowPanel()
	{
		if (base.gameObject != null)
		{
			StartCoroutine(_ShowPanel());
		}
		else
		{
			Debug.LogError((object)"Scripted event panel seems to be null but we're trying to show an event with it");
		}
	}

	/// <summary>
	/// Destroys every tracked item and then every remaining child of the content, including
	/// dividers and details blocks, and resets both lists. Unity defers Object.Destroy to the end
	/// of the frame, so the children still exist until then.
	/// </summary>
	public void ClearTextElements()
	{
		for (int i = 0; i < TextItems.Count; i++)
		{
			if (TextItems[i] != null)
			{
				UnityEngine.Object.Destroy(TextItems[i].gameObject);
			}
		}
		mChoices = new List<ScriptedEventTextChoice>();
		TextItems = new List<ScriptedEventTextBase>();
		foreach (Transform item in ListContentTransform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// Strips each "{…}" speaker block from the text and fills the list item with the speaker it
	/// names: a character, a name and portrait, or nothing. Entries inside a block are comma
	/// separated "key:value" pairs, e.g. "{npc:Guard}Halt!" looks up the global NPC "Guard", takes
	/// its name and portrait, and leaves "Halt!". Returns false only when a player index points
	/// past the party; the caller then discards the item.
	/// </summary>
	protected bool AddNewListItem(string text, EventTextListItem listItem, bool animate, bool wasDivAdded)
	{
		BaseClass baseClass = null;
		string name = "";
		string imgFrom = "";
		while (true)
		{
			int num = text.IndexOf('{');
			if (num == -1)
			{
				break;
			}
			int num2 = text.IndexOf('}');
			if (num2 == -1)
			{
				break;
			}
			// The block text is taken between the first '{' and the first '}', and the whole block
			// including braces is removed before its entries are read.
			string text2 = text.Substring(num + 1, num2 - num - 1);
			text = text.Remove(num, num2 - num + 1);
			string[] array = text2.Split(',');
			for (int i = 0; i < array.Length; i++)
			{
				// Any entry containing "npc" takes its key from after the colon; an unknown NPC
				// skips to the next entry. "npcName:X" inserts the NPC's name into the text where
				// the block was, and any other npc entry makes the NPC the speaker. A linked
				// character overrides the name and portrait in the final SetData choice.
				if (array[i].Contains("npc"))
				{
					string key = array[i].Split(':')[1];
					EventNpcData globalNpc = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(key);
					if (globalNpc == null)
					{
						continue;
					}
					if (array[i].Contains("npcName"))
					{
						text = text.Insert(num, globalNpc.Name);
					}
					else
					{
						name = globalNpc.Name;
						imgFrom = globalNpc.PortraitImage;
					}
					if (globalNpc.Character != null)
					{
						baseClass = globalNpc.Character;
					}
					break;
				}
				// "player:N" picks the Nth character involved in the event, or the Nth alive party
				// member when the event lists none; N may be a "$" dialogue variable. A value that
				// does not parse as an integer is ignored, and because this branch heads the
				// else-if chain such entries never reach the name or img checks.
				if (array[i].Contains("player"))
				{
					string text3 = array[i].Split(':')[1];
					int result = 0;
					if (text3.StartsWith("$"))
					{
						text3 = QuestAndDialogueLoader.Instance.GetVariable(text3);
					}
					if (int.TryParse(text3, out result))
					{
						IList<BaseClass> list = ((this.ScriptedEventObject.CharactersInvolved.Count == 0) ? PartyManager.Instance.GetCurrentAliveParty(false, true) : this.ScriptedEventObject.CharactersInvolved);
						if (result >= list.Count)
						{
							return false;
						}
						baseClass = list[result];
						break;
					}
				}
				else if (array[i].Contains("mainChar0"))
				{
					// Here and for "mainChar1" the whole entry string is used as the lookup key,
					// unlike the other cases, which use fixed keys.
					baseClass = GuildManager.Instance.GetSpecialCharacter(array[i]);
				}
				else if (array[i].Contains("mainChar1"))
				{
					EventNpcData globalNpc2 = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(array[i]);
					name = globalNpc2.Name;
					imgFrom = globalNpc2.PortraitImage;
				}
				else if (array[i].Contains("advisor"))
				{
					EventNpcData globalNpc3 = ScriptedDialogueSceneManager.Instance.GetGlobalNpc("CompanyAdvisor");
					name = globalNpc3.Name;
					imgFrom = globalNpc3.PortraitImage;
				}
				else if (array[i].Contains("companyMerchant"))
				{
					EventNpcData globalNpc4 = ScriptedDialogueSceneManager.Instance.GetGlobalNpc("CompanyMerchant");
					name = globalNpc4.Name;
					imgFrom = globalNpc4.PortraitImage;
				}
				else if (array[i].Contains("mainAnt"))
				{
					if (array[i].Contains("mainAnt0"))
					{
						EventNpcData globalNpc5 = ScriptedDialogueSceneManager.Instance.GetGlobalNpc("mainAnt0");
						name = globalNpc5.Name;
						imgFrom = globalNpc5.PortraitImage;
					}
					else if (array[i].Contains("mainAnt1"))
					{
						EventNpcData globalNpc6 = ScriptedDialogueSceneManager.Instance.GetGlobalNpc("mainAnt1");
						name = globalNpc6.Name;
						imgFrom = globalNpc6.PortraitImage;
					}
					else if (array[i].Contains("mainAnt2"))
					{
						EventNpcData globalNpc7 = ScriptedDialogueSceneManager.Instance.GetGlobalNpc("mainAnt2");
						name = globalNpc7.Name;
						imgFrom = globalNpc7.PortraitImage;
					}
					else if (array[i].Contains("mainAnt3"))
					{
						EventNpcData globalNpc8 = ScriptedDialogueSceneManager.Instance.GetGlobalNpc("mainAnt3");
						name = globalNpc8.Name;
						imgFrom = globalNpc8.PortraitImage;
					}
				}
				else if (array[i].Contains("name"))
				{
					name = array[i].Split(':')[1];
				}
				else if (array[i].Contains("img"))
				{
					imgFrom = array[i].Split(':')[1];
				}
			}
		}
		// Priority: a game character first, then a named speaker with portrait, otherwise plain
		// narration.
		if (baseClass != null)
		{
			listItem.SetData(baseClass, text, animate);
		}
		else if (name != "")
		{
			listItem.SetData(imgFrom, name, text, animate);
		}
		else
		{
			listItem.SetData(text, animate);
		}
		float num3 = (wasDivAdded ? 30 : 0);
		SetItemPosition(listItem, num3);
		TextItems.Add(listItem);
		return true;
	}

	/// <summary>
	/// Places an item below the last tracked one with a 20-unit gap less extraYPos, then grows the
	/// content to fit it. Example: last item at y -100 and height 50 with extraYPos 30 gives y
	/// -200, and the content target is 200 plus the new height plus 5. Choices pass 10 for the
	/// first (gap 30) and -10 for later ones (gap 10).
	/// </summary>
	private void SetItemPosition(ScriptedEventTextBase listItem, float extraYPos)
	{
		float num = ((TextItems.Count == 0) ? 0f : (TextItems[TextItems.Count - 1].RT.anchoredPosition.y - TextItems[TextItems.Count - 1].GetHeight() - 20f - extraYPos));
		listItem.RT.anchoredPosition = new Vector2(0f, Mathf.Round(num));
		StartCoroutine(_animateWindowSize(Mathf.Round((0f - num) + listItem.GetHeight() + 5f)));
	}

	/// <summary>
	/// Tweens the content height to finalSize and keeps the scrollbar pinned to the bottom each
	/// frame. The nominal duration is 0.02 seconds per unit of growth, but time is fed in five
	/// times faster, so growing by 100 units takes 2 seconds of tween time and 0.4 seconds of real
	/// time; shrinking or no change uses 0.01.
	/// </summary>
	private IEnumerator _animateWindowSize(float finalSize)
	{
		RectTransform contentRect = ListContentTransform.GetComponent<RectTransform>();
		float duration = (finalSize - contentRect.sizeDelta.y) * 0.02f;
		if (duration <= 0f)
		{
			duration = 0.01f;
		}
		WindowSizeTween.Start(contentRect.sizeDelta, new Vector2(contentRect.sizeDelta.x, finalSize), duration, TinyTween.ScaleFuncs.SineEaseInOut);
		// When dialogue is being force-skipped the animation loop is bypassed and the end size is
		// applied at once.
		if (!MainMenu.FORCE_SKIP_DIALOGUE)
		{
			while (WindowSizeTween.State == TinyTween.TweenState.Running)
			{
				float deltaTime = Time.deltaTime * 5f;
				WindowSizeTween.Update(deltaTime);
				contentRect.sizeDelta = WindowSizeTween.CurrentValue;
				List.verticalScrollbar.value = 0f;
				yield return null;
			}
		}
		contentRect.sizeDelta = WindowSizeTween.EndValue;
		List.verticalScrollbar.value = 0f;
		// Finishing a resize ends the skip state set by SkipAnimations, so IsAnimating watches the
		// scrollbar again.
		skippingAnim = false;
	}

	/// <summary>
	/// Waits one frame, then (outside the world map) until dungeon time stops animating and until
	/// no popup holds focus, before fading alpha from its current value to 1 over 0.5 seconds.
	/// </summary>
	private IEnumerator _ShowPanel()
	{
		FadingIn = true;
		yield return null;
		if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
		{
			while (TioDungeons.Instance.MapManager.DungeonTime.IsAnimating)
			{
				yield return null;
			}
		}
		while (PopupsTakingFocusFromThis.Count > 0)
		{
			yield return null;
		}
		TinyTween.FloatTween tween = new TinyTween.FloatTween();
		tween.Start(canvasGroup.alpha, 1f, 0.5f, TinyTween.ScaleFuncs.Linear);
		while (tween.State == TinyTween.TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			canvasGroup.alpha = tween.CurrentValue;
			yield return null;
		}
		canvasGroup.alpha = 1f;
		FadingIn = false;
	}

	/// <summary>
	/// Clears FadingIn first so that a popup closing during or after the fade-out can start a
	/// fade-in again.
	/// </summary>
	public void HidePanel()
	{
		FadingIn = false;
		StartCoroutine(FadeOut());
	}

	private IEnumerator FadeOut()
	{
		TinyTween.FloatTween tween = new TinyTween.FloatTween();
		tween.Start(canvasGroup.alpha, 0f, 0.5f, TinyTween.ScaleFuncs.Linear);
		while (tween.State == TinyTween.TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			canvasGroup.alpha = tween.CurrentValue;
			yield return null;
		}
		canvasGroup.alpha = 0f;
	}

	/// <summary>
	/// Loads the background from the data folder's UI/EventImages path with a .png extension; the
	/// image is enabled immediately and switched off again only if starting the load throws.
	/// </summary>
	public virtual void SetImage(string image)
	{
		BackgroundImage.enabled = true;
		try
		{
			Loader.Instance.LoadDynamicImage(GlobalPrefabs.Instance.DATA_FOLDER + "UI/EventImages/" + image + ".png", _doneLoadingBgImage);
		}
		catch (Exception)
		{
			BackgroundImage.enabled = false;
		}
	}

	/// <summary>
	/// The load callback can arrive after the panel is destroyed, hence the null check before the
	/// sprite is set and its parent shown.
	/// </summary>
	private void _doneLoadingBgImage(Sprite sprite, string[] meta, GameObject[] objects)
	{
		if (BackgroundImage != null)
		{
			BackgroundImage.overrideSprite = sprite;
			BackgroundImage.transform.parent.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Replaces the line-stepping hints with the select hint and adds one numbered choice per
	/// option after parsing its tags; options with no entries get a single "Continue" without
	/// reactions. Texts containing "[Disarm:" get " Disarm trap." appended. The first choice is
	/// highlighted at the end, which keyboard and controller navigation rely on.
	/// </summary>
	public virtual void SetChoices(Yarn.Options optionsCollection)
	{
		mChoices.Clear();
		mChoices = new List<ScriptedEventTextChoice>();
		RemoveHint(NextLineHint2.Input);
		RemoveHint(NextLineHint.Input);
		RemoveHint(AutoTextHint.Input);
		RemoveHint(SelectOptionHint.Input);
		Hints.Add(SelectOptionHint);
		UpdateHints();
		if (optionsCollection.options != null && optionsCollection.options.Count > 0)
		{
			int num = 0;
			for (int i = 0; i < optionsCollection.options.Count; i++)
			{
				string text = ParseText(optionsCollection.options[i], AssociatedQuest);
				if (text.Contains("[Disarm:"))
				{
					text += " Disarm trap.";
				}
				AddDialogueChoice("TextChoice" + i, text, num, ShowReactions);
				num++;
			}
		}
		else
		{
			AddDialogueChoice("ContinueText", "Continue", 0, showReactions: false);
		}
		mTextChoiceHeight = 0f;
		SetObjectIndex(0);
	}

	/// <summary>
	/// Per frame: gives controllers a highlighted choice, handles space held for 0.7 seconds as
	/// repeated speed-up (selecting the choice when only one is shown), and treats a left click on
	/// an object named "advance_usedIncode" as an advance. Focus is recomputed last, so these
	/// checks use the previous frame's focus state.
	/// </summary>
	public void Update()
	{
		if (TioInputManager.UsingController && CurIndex == -1)
		{
			SetObjectIndex(0);
		}
		if (IsVisible && HasFullFocusAndShown)
		{
			if (Keyboard.current.spaceKey.isPressed)
			{
				if (SkipTextHoldTimer == -1f)
				{
					SkipTextHoldTimer = Time.time;
				}
				else if (Time.time >= SkipTextHoldTimer + 0.7f)
				{
					OnDisplayAsChunks();
					if (mChoices != null && mChoices.Count == 1)
					{
						SelectOption(0);
					}
				}
			}
			else
			{
				SkipTextHoldTimer = -1f;
			}
			if (Mouse.current.leftButton.wasPressedThisFrame)
			{
				// The EventSystem and raycaster are looked up lazily and cached; when either is
				// missing the click is ignored.
				if (eventSystem == null)
				{
					eventSystem = GameObject.FindGameObjectWithTag("EventSystem").GetComponent<EventSystem>();
				}
				if (eventSystem != null)
				{
					PointerEventData pointerEventData = new PointerEventData(eventSystem);
					pointerEventData.position = Mouse.current.position.ReadValue();
					List<RaycastResult> list = new List<RaycastResult>();
					if (graphicsRaycaster == null)
					{
						graphicsRaycaster = GetComponentInParent<GraphicRaycaster>();
					}
					if (graphicsRaycaster != null)
					{
						graphicsRaycaster.Raycast(pointerEventData, list);
					}
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].gameObject.name == "advance_usedIncode")
						{
							OnDisplayAsChunks();
							CanProceed = true;
						}
					}
				}
			}
		}
		mHasFullFocusAndShown = PopupsTakingFocusFromThis.Count == 0;
		// The decorative borders are shown only on screens wider than 1500 pixels.
		FancyBorders.SetActive(Screen.width > 1500);
	}

	/// <summary>
	/// Completes the typing animation on every text line that is still animating and sets
	/// skippingAnim so IsAnimating stops treating a scroll in progress as animation.
	/// </summary>
	private void SkipAnimations()
	{
		foreach (ScriptedEventTextBase textItem in TextItems)
		{
			if (textItem.IsAnimating && textItem is EventTextListItem)
			{
				(textItem as EventTextListItem).SkipAnimatingText();
			}
		}
		skippingAnim = true;
	}

	/// <summary>
	/// Highlights the choice matching the given object by reference; a choice not in the list
	/// changes nothing.
	/// </summary>
	public void SetHighlightedObject(ScriptedEventTextChoice textObject)
	{
		for (int i = 0; i < mChoices.Count; i++)
		{
			if (mChoices[i] == textObject)
			{
				SetObjectIndex(i);
				break;
			}
		}
	}

	/// <summary>
	/// Clamps the index to the choices and highlights exactly that one, clearing every other. With
	/// no choices a non-negative index becomes -1, so CurIndex returns to -1.
	/// </summary>
	private void SetObjectIndex(int index)
	{
		if (index < 0)
		{
			index = 0;
		}
		else if (index >= mChoices.Count)
		{
			index = mChoices.Count - 1;
		}
		CurIndex = index;
		for (int i = 0; i < mChoices.Count; i++)
		{
			if (i == index)
			{
				mChoices[i].SetHighlighted(isHighlighted: true);
			}
			else
			{
				mChoices[i].SetHighlighted(isHighlighted: false);
			}
		}
	}

	/// <summary>
	/// Called once a choice is taken: marks every text line in the content as old, disables all
	/// choices, scrolls to the bottom, lets the dialogue proceed and removes the select hint.
	/// </summary>
	public void OnOptionSelected(int index)
	{
		EventTextListItem[] componentsInChildren = ListContentTransform.GetComponentsInChildren<EventTextListItem>();
		foreach (EventTextListItem obj in componentsInChildren)
		{
			obj.MarkAsOld();
		}
		DisableChoices();
		List.verticalScrollbar.value = 0f;
		CanProceed = true;
		MakingChoice = false;
		RemoveHint(SelectOptionHint.Input);
		UpdateHints();
	}

	/// <summary>
	/// Selects the choice at index; only an empty list is checked, so callers must pass an index
	/// within the shown choices.
	/// </summary>
	public void SelectOption(int index)
	{
		if (mChoices.Count > 0)
		{
			mChoices[index].SelectOption();
			List.verticalScrollbar.value = 0f;
		}
	}

	/// <summary>
	/// Builds one choice from the prefab, numbered choiceIndex + 1 for display, places it below the
	/// last item and adds it to both mChoices and TextItems so layout and selection stay in step.
	/// Setting MakingChoice here makes the speed-up action only skip animations until
	/// OnOptionSelected.
	/// </summary>
	protected void AddDialogueChoice(string gameObjectName, string text, int choiceIndex, bool showReactions)
	{
		MakingChoice = true;
		GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventTextChoice.prefab"), ListContentTransform);
		gameObject.name = gameObjectName;
		gameObject.GetComponent<ScriptedEventTextChoice>().ShowReactions = showReactions;
		gameObject.GetComponent<ScriptedEventTextChoice>().SetText(text, choiceIndex + 1);
		ScriptedEventTextChoice component = gameObject.GetComponent<ScriptedEventTextChoice>();
		SetItemPosition(component, (choiceIndex == 0) ? 10 : (-10));
		mChoices.Add(component);
		TextItems.Add(component);
	}

	/// <summary>
	/// Adds a council details block under the content: Name, Description and Skills are stacked 10
	/// units apart using each text's preferred height, mMiscSizeHeight records the block height
	/// plus 20, and the block sits 60 units right and 15 below the bottom divider. The emissary and
	/// spymaster versions below follow the same layout.
	/// </summary>
	public void ShowBattlemasterDetails(GuildCouncilBattlemaster maa)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/GuildCouncilDetails.prefab"), Vector3.zero, Quaternion.identity);
		gameObject.transform.SetParent(base.transform.Find("Content"), worldPositionStays: false);
		TextMeshProUGUI component = gameObject.transform.Find("Name").GetComponent<TextMeshProUGUI>();
		component.SetText(maa.FirstLastName);
		TextMeshProUGUI component2 = gameObject.transform.Find("Description").GetComponent<TextMeshProUGUI>();
		component2.SetText(maa.Description);
		TextMeshProUGUI component3 = gameObject.transform.Find("Skills").GetComponent<TextMeshProUGUI>();
		// Rates are fractions, e.g. an XpRate of 0.15 shows as "+15Xp Rate".
		string text = "+" + maa.XpRate * 100f + "Xp Rate";
		text = text + "\n" + maa.ExtraTraitsToRevealFromRecruits + " traits revealed from new recruits";
		component3.SetText(text);
		component2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, Mathf.Round(component.GetComponent<RectTransform>().anchoredPosition.y - component.preferredHeight - 10f));
		component3.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, Mathf.Round(component2.GetComponent<RectTransform>().anchoredPosition.y - component2.preferredHeight - 10f));
		mMiscSizeHeight = Mathf.Round(0f - component3.GetComponent<RectTransform>().anchoredPosition.y + component3.preferredHeight + 20f);
		RectTransform component4 = gameObject.GetComponent<RectTransform>();
		component4.anchoredPosition = new Vector2(60f, DivBottom.anchoredPosition.y - 15f);
		ExtraDetailsTransform = component4;
	}

	public void ShowEmissaryDetails(GuildCouncilEmissary emissary)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/GuildCouncilDetails.prefab"), Vector3.zero, Quaternion.identity);
		gameObject.transform.SetParent(base.transform.Find("Content"), worldPositionStays: false);
		TextMeshProUGUI component = gameObject.transform.Find("Name").GetComponent<TextMeshProUGUI>();
		component.SetText(emissary.FirstLastName);
		TextMeshProUGUI component2 = gameObject.transform.Find("Description").GetComponent<TextMeshProUGUI>();
		component2.SetText(emissary.Description);
		TextMeshProUGUI component3 = gameObject.transform.Find("Skills").GetComponent<TextMeshProUGUI>();
		// Cost uses the game's coin abbreviation; the bonus fractions are shown as percentages,
		// e.g. 0.1 shows as "+10% …".
		string text = "Cost Per Month : " + emissary.CostPerMonth + Utility.CoinAbbrev;
		text = text + "\n+" + emissary.FactionRepGainBonus * 100f + "% Faction Rep Gain Bonus";
		text = text + "\n+" + emissary.GoldQuestBonusRate * 100f + "% Quest Gold Bonus";
		component3.SetText(text);
		component2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, Mathf.Round(component.GetComponent<RectTransform>().anchoredPosition.y - component.preferredHeight - 10f));
		component3.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, Mathf.Round(component2.GetComponent<RectTransform>().anchoredPosition.y - component2.preferredHeight - 10f));
		mMiscSizeHeight = Mathf.Round(0f - component3.GetComponent<RectTransform>().anchoredPosition.y + component3.preferredHeight + 20f);
		RectTransform component4 = gameObject.GetComponent<RectTransform>();
		component4.anchoredPosition = new Vector2(60f, DivBottom.anchoredPosition.y - 15f);
		ExtraDetailsTransform = component4;
	}

	public void ShowSpymasterDetails(GuildCouncilSpymaster moi)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/GuildCouncilDetails.prefab"), Vector3.zero, Quaternion.identity);
		gameObject.transform.SetParent(base.transform.Find("Content"), worldPositionStays: false);
		TextMeshProUGUI component = gameObject.transform.Find("Name").GetComponent<TextMeshProUGUI>();
		component.SetText(moi.FirstLastName);
		TextMeshProUGUI component2 = gameObject.transform.Find("Description").GetComponent<TextMeshProUGUI>();
		component2.SetText(moi.Description);
		TextMeshProUGUI component3 = gameObject.transform.Find("Skills").GetComponent<TextMeshProUGUI>();
		// Only the monthly cost is listed for this role.
		string text = "Cost Per Month : " + moi.CostPerMonth + Utility.CoinAbbrev;
		component3.SetText(text);
		component2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, Mathf.Round(component.GetComponent<RectTransform>().anchoredPosition.y - component.preferredHeight - 10f));
		component3.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, Mathf.Round(component2.GetComponent<RectTransform>().anchoredPosition.y - component2.preferredHeight - 10f));
		mMiscSizeHeight = Mathf.Round(0f - component3.GetComponent<RectTransform>().anchoredPosition.y + component3.preferredHeight + 20f);
		RectTransform component4 = gameObject.GetComponent<RectTransform>();
		component4.anchoredPosition = new Vector2(60f, DivBottom.anchoredPosition.y - 15f);
		ExtraDetailsTransform = component4;
	}

	/// <summary>
	/// True while any line is still typing, or while the visible scrollbar is away from the bottom
	/// (0) and no skip is in progress. A value outside 0 to 1 is reset to the bottom and counts as
	/// not animating.
	/// </summary>
	public bool IsAnimating()
	{
		foreach (ScriptedEventTextBase textItem in TextItems)
		{
			if (textItem.IsAnimating)
			{
				return true;
			}
		}
		if (List.verticalScrollbar.gameObject.activeInHierarchy && List.verticalScrollbar.value != 0f && !skippingAnim)
		{
			if (List.verticalScrollbar.value < 0f || List.verticalScrollbar.value > 1f)
			{
				Debug.LogWarning((object)"Scrollbar was a weird number");
				List.verticalScrollbar.value = 0f;
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Replaces quest-specific tags with details of the given quest. Town and city fall back to
	/// "origin" and the tileset name to "location" when the quest has no associated city; house and
	/// kingdom tags stay in the text when the quest lacks them.
	/// </summary>
	private static string _questRelatedParsedText(string text, CachedQuest quest)
	{
		if (quest == null)
		{
			Debug.LogError((object)"tried to parse some text about a quest but quest was null");
			return text;
		}
		if (text.Contains("[questTown]"))
		{
			text = text.Replace("[questTown]", (quest.CityAssociatedWithQuest != null) ? quest.CityAssociatedWithQuest.CityNameDisplay : "origin");
		}
		if (text.Contains("[questCity]"))
		{
			text = text.Replace("[questCity]", (quest.CityAssociatedWithQuest != null) ? quest.CityAssociatedWithQuest.CityNameDisplay : "origin");
		}
		if (text.Contains("[tilesetName]"))
		{
			text = text.Replace("[tilesetName]", (quest.CityAssociatedWithQuest != null) ? TileEngineHelper.Instance.GetTilesetDetails(quest.TileSet).Name : "location");
		}
		if (text.Contains("[DungeonLocationName]"))
		{
			text = text.Replace("[DungeonLocationName]", quest.DungeonLocationName);
		}
		if (text.Contains("[otherHouse]") && quest.HouseNegativelyAssociatedWithQuest != null)
		{
			text = text.Replace("[otherHouse]", quest.HouseNegativelyAssociatedWithQuest.HouseNameDisplay);
		}
		if (text.Contains("[questHouse]") && quest.HouseAssociatedWithQuest != null)
		{
			text = text.Replace("[questHouse]", quest.HouseAssociatedWithQuest.HouseNameDisplay);
		}
		if (text.Contains("[questKingdom]") && quest.KingdomAssociatedWithQuest != null)
		{
			text = text.Replace("[questKingdom]", quest.KingdomAssociatedWithQuest.Name);
		}
		if (text.Contains("[destinationCity]"))
		{
			text = text.Replace("[destinationCity]", RealmSimManager.Instance.GetCityDetails(quest.TurnInLocation).CityNameDisplay);
		}
		if (text.Contains("[localDiety]"))
		{
			text = text.Replace("[localDiety]", ReligionDataManager.Instance.ReligionsDictionary[RealmSimManager.Instance.GetCityDetails(quest.TurnInLocation).MajorReligion.UniqueId].DietyName);
		}
		if (text.Contains("[goldReward]"))
		{
			text = text.Replace("[goldReward]", quest.Rewards.goldReward + Utility.CoinAbbrev);
		}
		if (text.Contains("[creature]"))
		{
			text = text.Replace("[creature]", CombatEncounterManager.Instance.GetCombatGroupnameDescriptor(quest.EnemyCategoryGroup));
		}
		// Only the first "[questRewardMult:x]" is handled: the tag is removed, and if x parses as
		// a float the rounded gold reward times x is inserted, e.g. 1.5 with a 200 gold reward
		// gives "300". An unparsable x leaves nothing in its place.
		if (text.Contains("[questRewardMult:"))
		{
			int num = text.IndexOf("[questRewardMult:");
			int num2 = text.IndexOf("]", num);
			string text2 = text.Substring(num, num2 - num).Split(':')[1];
			text = text.Remove(num, num2 - num + 1);
			if (float.TryParse(text2, out var result))
			{
				text = text.Insert(num, Utility.RoundToInt((float)quest.Rewards.goldReward * result).ToString());
			}
		}
		return text;
	}

	/// <summary>
	/// Replaces tags that depend on game state rather than a quest, then expands random picks,
	/// variables and item tags, adds codex links and applies a fixed set of grammar repairs.
	/// Several tags read singletons directly, so they need the matching state (current city,
	/// injured character, current trap target) to exist.
	/// </summary>
	private static string _parseGenericTags(string text)
	{
		if (text.Contains("[currentKingdom]"))
		{
			text = text.Replace("[currentKingdom]", GuildManager.Instance.GetCurrentKingdom().Name);
		}
		if (text.Contains("[InjuredCharacterName]"))
		{
			text = text.Replace("[InjuredCharacterName]", QuestAndDialogueLoader.Instance.CachedInjuredCharacter.CharacterInfo.FirstLastName);
		}
		if (text.Contains("[TrapTarget]"))
		{
			text = text.Replace("[TrapTarget]", QuestAndDialogueLoader.Instance.TrapManager.TargetOfCurrentTrap[0].CharacterInfo.FirstName);
		}
		if (text.Contains("[currentCity]"))
		{
			text = text.Replace("[currentCity]", GuildManager.Instance.GetCurrentCity().CityNameDisplay);
		}
		if (text.Contains("[CompanyName]"))
		{
			text = text.Replace("[CompanyName]", GuildManager.Instance.GuildName);
		}
		if (text.Contains("[myTitle]"))
		{
			text = text.Replace("[myTitle]", GuildManager.Instance.YourTitle);
		}
		if (text.Contains("[antCompany]"))
		{
			text = text.Replace("[antCompany]", "Black Skull");
		}
		if (text.Contains("[currentHouse]"))
		{
			text = text.Replace("[currentHouse]", GuildManager.Instance.GetCurrentCity().Ruler.HouseNameDisplay);
		}
		// Uses the local ruler's war opponent, or the house with the lowest reputation when there
		// is no war.
		if (text.Contains("[atWarWithLocalHouse]"))
		{
			SimFaction simFaction = RealmSimManager.Instance.GetWarOpponent(GuildManager.Instance.GetCurrentCity().Ruler);
			if (simFaction == null)
			{
				simFaction = GuildManager.Instance.GetCurrentCity().Ruler.GetHouseWithLowestRep(true).Faction;
			}
			text = text.Replace("[atWarWithLocalHouse]", simFaction.Liege.HouseNameDisplay);
		}
		if (text.Contains("[rulerTitle]"))
		{
			text = text.Replace("[rulerTitle]", "King");
		}
		if (text.Contains("[rulerLName]"))
		{
			text = text.Replace("[rulerLName]", GuildManager.Instance.GetCurrentCity().RulerLastName);
		}
		if (text.Contains("[factionRulerTitle]"))
		{
			text = text.Replace("[factionRulerTitle]", "King");
		}
		if (text.Contains("[factionRulerLName]"))
		{
			text = text.Replace("[factionRulerLName]", GuildManager.Instance.GetCurrentCity().Ruler.Faction.Liege.PersonInCharge.LastName);
		}
		if (text.Contains("[bribeAmount]"))
		{
			BountyTile bountyEvent = TioDungeons.Instance.MapManager.BountyEvent;
			if (bountyEvent != null)
			{
				text = text.Replace("[bribeAmount]", bountyEvent.Event.Bounty.GetBribeAmount() + Utility.CoinAbbrev);
			}
		}
		// "((a/b/c))" is replaced by one of its slash-separated options chosen at random
		// (Random.Range with an int maximum excludes it). For "x((a/b))", num is 1 and num2 is 7,
		// so "a/b" is read and the whole 7-character group is replaced.
		while (text.Contains("(("))
		{
			int num = text.IndexOf("((");
			int num2 = text.IndexOf("))") + 1;
			string[] array = text.Substring(num + 2, num2 - num - 3).Split('/');
			text = text.Remove(num, num2 - num + 1);
			text = text.Insert(num, array[UnityEngine.Random.Range(0, array.Length)]);
		}
		// Square-bracket colour tags become TextMeshPro angle-bracket tags.
		text = text.Replace("[color=#", "<color=#");
		text = text.Replace("[/color]", "</color>");
		// "[$name]" becomes the value of dialogue variable "$name"; the dollar sign is kept in the
		// lookup name, and the scan stops at the first ']' or the end of the text.
		while (text.Contains("[$"))
		{
			int num3 = text.IndexOf("[$");
			int num4 = num3 + 1;
			while (num4 < text.Length && text[num4] != ']')
			{
				num4++;
			}
			string variable = text.Substring(num3 + 1, num4 - num3 - 1);
			text = text.Remove(num3, num4 - num3 + 1);
			text = text.Insert(num3, QuestAndDialogueLoader.Instance.GetVariable(variable));
		}
		// The tag prefix is 10 characters, so "[itemName:uid]" reads "uid"; that item's display
		// name replaces the tag.
		while (text.Contains("[itemName:"))
		{
			int num5 = text.IndexOf("[itemName:");
			int num6 = num5 + 1;
			while (num6 < text.Length && text[num6] != ']')
			{
				num6++;
			}
			string itemUID = text.Substring(num5 + 10, num6 - num5 - 10);
			text = text.Remove(num5, num6 - num5 + 1);
			text = text.Insert(num5, DynamicDataManager.Instance.LootManager.GetCopyOfItem(itemUID).DisplayName);
		}
		// Same as above with a 15-character prefix and a lower-case name; if no item is found the
		// tag is removed with nothing inserted.
		while (text.Contains("[itemNameLower:"))
		{
			int num7 = text.IndexOf("[itemNameLower:");
			int num8 = num7 + 1;
			while (num8 < text.Length && text[num8] != ']')
			{
				num8++;
			}
			string itemUID2 = text.Substring(num7 + 15, num8 - num7 - 15);
			text = text.Remove(num7, num8 - num7 + 1);
			Item copyOfItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem(itemUID2);
			if (copyOfItem != null)
			{
				text = text.Insert(num7, copyOfItem.DisplayName.ToLowerInvariant());
			}
		}
		// Inserts the item's cost; if no item is found the tag is simply removed.
		while (text.Contains("[itemCost:"))
		{
			int num9 = text.IndexOf("[itemCost:");
			int num10 = num9 + 1;
			while (num10 < text.Length && text[num10] != ']')
			{
				num10++;
			}
			string itemUID3 = text.Substring(num9 + 10, num10 - num9 - 10);
			text = text.Remove(num9, num10 - num9 + 1);
			Item copyOfItem2 = DynamicDataManager.Instance.LootManager.GetCopyOfItem(itemUID3);
			if (copyOfItem2 != null)
			{
				text = text.Insert(num9, copyOfItem2.GetCost(true, true).ToString());
			}
		}
		text = CodexDatabase.Instance.AddLinkTagsToText(text);
		// Fixes texts built from inserted names, e.g. "Jones's" becomes "Jones'" and a doubled
		// "the The" collapses; the escaped "\n" typed in data becomes a real line break.
		text = text.Replace("s's", "s'");
		text = text.Replace("they is", "they are");
		text = text.Replace("They is", "They are");
		text = text.Replace("they was", "they were");
		text = text.Replace("They was", "They were");
		text = text.Replace("the The", "the");
		text = text.Replace("The The", "The");
		text = text.Replace("the the", "the");
		text = text.Replace("\\n", "\n");
		return text;
	}

	public static string ParseText(string text)
	{
		text = _parseGenericTags(text);
		return text;
	}

	/// <summary>
	/// Quest tags are replaced before the generic pass, and only when a quest is given; generic
	/// tags are always replaced.
	/// </summary>
	public static string ParseText(string text, CachedQuest quest)
	{
		if (quest != null)
		{
			text = _questRelatedParsedText(text, quest);
		}
		text = _parseGenericTags(text);
		return text;
	}

	/// <summary>
	/// Bounty version of the quest tags; only the town tag has a fallback ("somewhere"), the others
	/// read the bounty's house, city and kingdom directly.
	/// </summary>
	private static string _bountyRelatedParsedText(string text, CachedBounty quest)
	{
		if (text.Contains("[questTown]"))
		{
			text = text.Replace("[questTown]", (quest.CityAssociatedWithQuest != null) ? quest.CityAssociatedWithQuest.CityNameDisplay : "somewhere");
		}
		if (text.Contains("[questHouse]"))
		{
			text = text.Replace("[questHouse]", quest.HouseAssociatedWithQuest.HouseNameDisplay);
		}
		if (text.Contains("[questKingdom]"))
		{
			text = text.Replace("[questKingdom]", quest.CityAssociatedWithQuest.kingdom.Name);
		}
		if (text.Contains("[destinationCity]"))
		{
			text = text.Replace("[destinationCity]", RealmSimManager.Instance.GetCityDetails(quest.TurnInLocation).CityNameDisplay);
		}
		if (text.Contains("[localDiety]"))
		{
			text = text.Replace("[localDiety]", ReligionDataManager.Instance.ReligionsDictionary[RealmSimManager.Instance.GetCityDetails(quest.TurnInLocation).MajorReligion.UniqueId].DietyName);
		}
		return text;
	}

	/// <summary>
	/// Bounty tags are replaced first, and only when a bounty is given, before the generic pass.
	/// </summary>
	public static string ParseText(string text, CachedBounty quest)
	{
		if (quest != null)
		{
			text = _bountyRelatedParsedText(text, quest);
		}
		text = _parseGenericTags(text);
		return text;
	}

	/// <summary>
	/// Puts every shown choice in its disabled state.
	/// </summary>
	public void DisableChoices()
	{
		foreach (ScriptedEventTextChoice mChoice in mChoices)
		{
			mChoice.SetAsDisabled();
		}
	}
}
