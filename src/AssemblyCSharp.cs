/*
 * Provides the UI behaviour for a HUD of system buttons, hover popups, a contract negotiation
 * dialogue, and the difficulty settings stored in a save. SystemUi gathers its SystemHudButton
 * fields into an ordered list at Start, then fades out when combat starts and back in when it
 * ends. Each SystemHudButton sends a click to a SystemsManager screen chosen by its mId.
 * ContractNegotiationsScreen builds a list of ContractNegotiationDialogue offers for one character
 * and shows them as numbered choices; it settles the picked offer using its ChanceToAcceptOffer
 * and Desire. DifficultyOptions writes and reads its fields in one fixed sequence, so SaveData and
 * LoadData must stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// HUD strip of system buttons. Start decides which buttons exist in the current context and sets
/// their tooltips. Combat events drive a fade that also blocks input while the strip is hidden.
/// </summary>
public class SystemUi : InputHandlerBase {
	[SerializeField]
	SystemHudButton Inventory;

	[SerializeField]
	SystemHudButton CharacterSheet;

	[SerializeField]
	SystemHudButton Journal;

	[SerializeField]
	SystemHudButton OptionsMenu;

	[SerializeField]
	SystemHudButton ExitDungeon;

	/// <summary>
	/// When false, Start destroys this HUD whenever the city viewer reports being in a city. Set it
	/// true on the instance that must stay in town.
	/// </summary>
	public bool IsInTownVersion = false;
	/// <summary>
	/// Buttons in navigation order, filled in Start: character sheet, inventory, journal, exit when
	/// allowed, then options. Null fields are skipped, except OptionsMenu, which is added even if
	/// unassigned.
	/// </summary>
	private List<SystemHudButton> Buttons = new List<SystemHudButton>();

	/// <summary>
	/// Index into Buttons for the button that a Confirm press activates; -1 means none, and Confirm
	/// then does nothing.
	/// </summary>
	private int CurButton = -1;

	void Start() {
		NeedsHintBar = false;
		// Destroy is deferred to the end of the frame, so the tooltip setup further down still
		// runs on this object before it is removed.
		if (!IsInTownVersion && (CityViewerController.Instance.IsInCity)) {
			Destroy(gameObject);
		} else {
			if (CharacterSheet != null) {
				Buttons.Add(CharacterSheet);
			}
			if (Inventory != null) {
				Buttons.Add(Inventory);
			}
			if (Journal != null) {
				Buttons.Add(Journal);
			}
			if (ExitDungeon != null) {
				// Exit is offered only inside a dungeon, outside the city, with a cached quest
				// whose node name contains neither "prologue" nor "campaign" (the check ignores
				// case). In every other case the button is hidden and left out of Buttons.
				if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity) {
					if (PartyManager.Instance.CurrentCachedQuest != null && !PartyManager.Instance.CurrentCachedQuest.Quest.NodeName.ToLowerInvariant().Contains("prologue")) {
						if (PartyManager.Instance.CurrentCachedQuest != null && !PartyManager.Instance.CurrentCachedQuest.Quest.NodeName.ToLowerInvariant().Contains("campaign")) {
							Buttons.Add(ExitDungeon);
						} else {
							ExitDungeon.gameObject.SetActive(false);
						}
					} else {
						ExitDungeon.gameObject.SetActive(false);
					}
				} else {
					ExitDungeon.gameObject.SetActive(false);
				}
			}
			Buttons.Add(OptionsMenu);
		}
		// The inventory tooltip text differs between the dungeon and other world states. Every
		// configured button must carry a UiElementWithTooltip, or GetComponent returns null and
		// the call throws.
		if (Inventory != null) {
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON) {
				Inventory.GetComponent<UiElementWithTooltip>().SetTooltip("[I] 使用消耗品或治疗能力");
			} else {
				Inventory.GetComponent<UiElementWithTooltip>().SetTooltip("[G] 管理你的同伴");
			}
		}

		if (CharacterSheet != null) {
			CharacterSheet.GetComponent<UiElementWithTooltip>().SetTooltip("[G] 确认角色状态/装备/能力");
		}

		if (Journal != null) {
			Journal.GetComponent<UiElementWithTooltip>().SetTooltip("[J] 查看当前任务");
		}

		if (OptionsMenu != null) {
			OptionsMenu.GetComponent<UiElementWithTooltip>().SetTooltip("[ESC] 查看设置");
		}

		if (ExitDungeon != null) {
			ExitDungeon.GetComponent<UiElementWithTooltip>().SetTooltip("放弃当前任务");
		}
	}

	/// <summary>
	/// The handlers subscribed here are removed in OnDisable, so a disabled HUD does not react to
	/// combat events.
	/// </summary>
	public override void OnEnable() {
		base.OnEnable();

		EventManager.Instance.OnCombatStart += OnCombatStart;
		EventManager.Instance.OnCombatEnd += OnCombatEnd;
	}

	protected override void OnDisable() {
		EventManager.Instance.OnCombatStart -= OnCombatStart;
		EventManager.Instance.OnCombatEnd -= OnCombatEnd;

		base.OnDisable();
	}

	private void OnCombatStart() {
		StartCoroutine(Fader(false));
	}

	private void OnCombatEnd(EndOfCombatReason reason) {
		StartCoroutine(Fader(true));
	}

	/// <summary>
	/// Interaction is turned off first in both directions. Alpha moves by 3 per second, so a full
	/// fade takes about a third of a second; at 60 fps that is 0.05 per frame, or 20 frames. Only
	/// the fade-in restores interactable and blocksRaycasts, so from combat start until combat end
	/// the HUD cannot be clicked.
	/// </summary>
	private IEnumerator Fader(bool fadeIn) {
		CanvasGroup ourCanvas = GetComponent<CanvasGroup>();
		ourCanvas.interactable = false;
		ourCanvas.blocksRaycasts = false;

		if (fadeIn) {
			while (ourCanvas.alpha < 1.0f) {
				ourCanvas.alpha += 3f * Time.deltaTime;
				yield return null;
			}
			// The last step of the loop can overshoot past 1, so the value is clamped exactly
			// before input is re-enabled.
			ourCanvas.alpha = 1.0f;
			ourCanvas.interactable = true;
			ourCanvas.blocksRaycasts = true;

			yield break;
		}

		while (ourCanvas.alpha > 0.0f) {
			ourCanvas.alpha -= 3f * Time.deltaTime;
			yield return null;
		}
		// Clamped for the same reason: the final decrement can go below zero.
		ourCanvas.alpha = 0.0f;
	}

	/// <summary>
	/// On a pressed Confirm while the reticle is visible, this clicks Buttons[CurButton] with a
	/// null event; SystemHudButton.OnPointerClick never reads its argument. It returns false on
	/// every path.
	/// </summary>
	private bool HandleInput(string action, HandledInputObject inputValue) {
		switch (action) {
		case "Confirm":
			if (TioInputManager.Instance.ReticleVisible) {
				if (inputValue.AsBool) {
					if (CurButton != -1) {
						Buttons[CurButton].OnPointerClick(null);
					}
				}
			}
			break;
		}
		return false;
	}
}

/// <summary>
/// Steps the party's active character by direction and redraws the Inventory found on an ancestor.
/// Hovering scales the button to 110% and leaving restores it.
/// </summary>
public class ChangeCurrentPlayerBtn : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {
	public int direction = 0;
	public void OnPointerEnter(PointerEventData eventData) {
		GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1f);
	}

	public void OnPointerDown(PointerEventData eventData) {
	}

	public void OnPointerUp(PointerEventData eventData) {
	}

	public void OnPointerClick(PointerEventData eventData) {
		PartyManager.Instance.NextCurrentActiveCharacter( direction);
		// GetComponentInParent returns null when no ancestor has an Inventory, and this line then
		// throws.
		GetComponentInParent<Inventory>().ReloadInventoryScreen();
	}

	public void OnPointerExit(PointerEventData eventData) {
		GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
	}
}

/// <summary>
/// While the pointer is over this element, keeps one spawned copy of ObjectToShowHide under the
/// object tagged UiLayer. It destroys the copy on exit, on disable, or when the game state changes
/// to one not listed in AllowOnlyInState. An empty AllowOnlyInState allows every state.
/// </summary>
public class ShowHideOnMouseOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler {
	public GameObject ObjectToShowHide;
	public GameState[] AllowOnlyInState = new GameState[0];
	protected bool SetMouseOverObjectAsChild = true;

	/// <summary>
	/// The current popup. At most one exists per component, because each enter destroys the
	/// previous popup before spawning a new one.
	/// </summary>
	protected GameObject mLoadedObject;
	protected string UiLayer = "UiTop";

	/// <summary>
	/// Subscribes only when a state filter exists. OnDisable always unsubscribes; removing a
	/// handler that was never added leaves a C# event unchanged.
	/// </summary>
	private void OnEnable() {
		if (AllowOnlyInState.Length > 0) {
			EventManager.Instance.OnGameStateChanged += StateChanged;
		}
	}

	private void OnDisable() {
		if (mLoadedObject != null) {
			Destroy(mLoadedObject);
		}
		EventManager.Instance.OnGameStateChanged -= StateChanged;
	}

	/// <summary>
	/// Returns early as soon as newState matches an allowed entry. For example, with allowed states
	/// {A, B}, a change to B keeps the popup and a change to C destroys it.
	/// </summary>
	private void StateChanged(GameState oldState, GameState newState) {
		if (mLoadedObject != null && AllowOnlyInState.Length > 0) {
			// Is the new state of the game allowed to show the object?
			for (int i = 0; i < AllowOnlyInState.Length; ++i) {
				if (AllowOnlyInState[i] == newState)
					return;
			}

			// If not, then remove the mouse over object.
			Destroy(mLoadedObject);
		}
	}

	public virtual void OnPointerEnter(PointerEventData eventData) {
		DoPointerEnter();
	}

	/// <summary>
	/// doIt is true when there is no filter or when the current state appears in AllowOnlyInState.
	/// </summary>
	protected void DoPointerEnter() {
		bool doIt = false;
		if (AllowOnlyInState.Length > 0) {
			for (int i = 0; i < AllowOnlyInState.Length; ++i) {
				if (AllowOnlyInState[i] == StateManager.Instance.CurrentGameState) {
					doIt = true;
					break;
				}
			}
		} else {
			doIt = true;
		}

		// A new popup is spawned only when a prefab is assigned and the state is allowed.
		if (ObjectToShowHide != null & doIt) {
			if (mLoadedObject != null) {
				Destroy(mLoadedObject);
			}
			// Instantiate the game object.
			mLoadedObject = Instantiate(ObjectToShowHide, Vector3.zero, Quaternion.identity);
			// The prefab must carry ShowHideOnMouseOverObjBase, which receives the hovered element
			// as its MouseOverObject.
			mLoadedObject.GetComponent<ShowHideOnMouseOverObjBase>().MouseOverObject = gameObject;

			// With worldPositionStays set to false, the copy keeps its local layout under the UI
			// layer instead of staying at world origin. An object with the UiLayer tag must exist.
			mLoadedObject.transform.SetParent(GameObject.FindGameObjectWithTag(UiLayer).transform, false);
			mLoadedObject.SetActive(true);
		}
	}

	public virtual void OnPointerExit(PointerEventData eventData) {
		if (mLoadedObject != null) {
			Destroy(mLoadedObject);
		}
	}

	public virtual void OnPointerUp(PointerEventData eventData) {
	}
}

/// <summary>
/// Base component for popup prefabs. It holds the element that spawned the popup and is set right
/// after instantiation.
/// </summary>
public class ShowHideOnMouseOverObjBase : MonoBehaviour {
	public GameObject MouseOverObject;
}


/// <summary>
/// One HUD button. Hover shows the child named Selection as a highlight, and a click dispatches to
/// SystemsManager by mId and then clears the highlight.
/// </summary>
public class SystemHudButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {
	private GameObject mHighlight;
	public SystemHudItem mId;
	private void Start() {
		// Requires a direct child named Selection; otherwise transform.Find returns null and
		// .gameObject throws.
		mHighlight = transform.Find("Selection").gameObject;
	}

	public void OnPointerEnter(PointerEventData eventData) {
		mHighlight.SetActive(true);
	}

	public void OnPointerDown(PointerEventData eventData) {
	}

	public void OnPointerUp(PointerEventData eventData) {
	}

	public void OnPointerClick(PointerEventData eventData) {
		switch (mId) {
		case SystemHudItem.HUD_GUILD:
			SystemsManager.Instance.ShowHideGuildManagement();
			break;
		case SystemHudItem.HUD_INVENTORY:
			SystemsManager.Instance.ShowHideInventory();
			break;
		case SystemHudItem.HUD_SHEET:
			SystemsManager.Instance.ShowHideCharacterSystem();
			break;
		case SystemHudItem.HUD_JOURNAL:
			SystemsManager.Instance.ShowHideQuestJournal("");
			break;
		case SystemHudItem.HUD_OPTIONS:
			SystemsManager.Instance.ShowHideOptions();
			break;
		case SystemHudItem.HUD_EXIT_DUNGEON:
			SystemsManager.Instance.ExitCurrentDungeon();
			break;
		}

		// Clears the highlight after every click, including when mId matches no case.
		OnPointerExit(null);
	}

	public void OnPointerExit(PointerEventData eventData) {
		mHighlight.SetActive(false);
	}
}
/// <summary>
/// One offer row: the text shown, the contract it proposes, and two numbers read by
/// OnOptionsSelected. Setting ChanceToAcceptOffer also overwrites Desire, so any custom Desire must
/// be assigned afterwards.
/// </summary>
public class ContractNegotiationDialogue {
	public string Dialogue;
	public CharacterContract Contract;
	private float chanceAccept = 1f;
	public float ChanceToAcceptOffer {
		get { return chanceAccept; } 
		set { chanceAccept = value; Desire = value;}
	}

	public float Desire = 1f;
}
/// <summary>
/// Modal contract negotiation for one character. Call InitAsCantAfford before SetCharacter for the
/// unpaid-wages case. SetCharacter picks between the new-recruit and existing-member paths and
/// builds the first option list. Picking an option either ends with a closing message or rebuilds
/// the list with a counter-offer.
/// </summary>
public class ContractNegotiationsScreen : InputHandlerBase {
	[SerializeField]
	GameObject ListItemPrefab;

	[SerializeField]
	TextMeshProUGUI Header;

	[SerializeField]
	TextMeshProUGUI Dialogue;

	[SerializeField]
	TioScrollRect Tsr;

	[SerializeField]
	GuildMemberRosterCard RosterCard;

	[SerializeField]
	Button CloseButton;

	[SerializeField]
	GameObject RosterDetailsScreenPrefab;

	BaseClass Character;
	/// <summary>
	/// Set by InitAsCantAfford. BuildLists and OnOptionsSelected test it only after IsNewRecruit,
	/// so a new recruit never takes the unpaid-wages path.
	/// </summary>
	bool IsCannotAffordState;
	/// <summary>
	/// True when Character is missing from the guild roster at SetCharacter time; it selects the
	/// recruitment path throughout.
	/// </summary>
	bool IsNewRecruit;
	
	/// <summary>
	/// Parallel to mChoices: entry i holds the offer behind choice i, which is displayed as number
	/// i+1.
	/// </summary>
	List<ContractNegotiationDialogue> dialogueOptions = new List<ContractNegotiationDialogue>();
	
	private List<ScriptedEventTextChoice> mChoices = new List<ScriptedEventTextChoice>();

	/// <summary>
	/// The close button stays hidden until CanCloseScreen shows a final message.
	/// </summary>
	public void Awake() {
		Header.SetText("Contract Negotiation");
		RosterCard.SetEditButtonVisibility(false);
		Hints = new List<HintObject>();
		CloseButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Binds keys Option1 to Option5 to the first five choices, takes solo focus and hides the
	/// reticle. Cancel closes the screen through AddCloseOnCancel.
	/// </summary>
	public override void OnEnable() {
		base.OnEnable();
		AddCloseOnCancel();
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option1", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option2", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option3", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option4", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Option5", HandleInput, this));
		HasSoloFocus = true;
		TioInputManager.Instance.SetReticleVisible(false);
	}

	/// <summary>
	/// A press of OptionN selects choice N-1 if it exists and consumes the press even when it does
	/// not. Releases fall through and return false.
	/// </summary>
	private bool HandleInput(string action, HandledInputObject inputValue) {
		switch (action) {
		case "Option1":
			if (inputValue.AsBool) {   
				if (mChoices.Count > 0) {
					mChoices[0].SelectOption();
				}
				return true;
			}
			break;
		case "Option2":
			if (inputValue.AsBool) {   
				if (mChoices.Count > 1) {
					mChoices[1].SelectOption();
				}
				return true;
			}
			break;
		case "Option3":
			if (inputValue.AsBool) {   
				if (mChoices.Count > 2) {
					mChoices[2].SelectOption();
				}
				return true;
			}
			break;
		case "Option4":
			if (inputValue.AsBool) {   
				if (mChoices.Count > 3) {
					mChoices[3].SelectOption();
				}
				return true;
			}
			break;
		case "Option5":
			if (inputValue.AsBool) {   
				if (mChoices.Count > 4) {
					mChoices[4].SelectOption();
				}
				return true;
			}
			break;
		}
		return false;
	}

	public void InitAsCantAfford() {
		IsCannotAffordState = true;
	}
	
	public void SetCharacter(BaseClass bc) {
		Character = bc;
		IsNewRecruit = !GuildManager.Instance.GetRoster().Contains(Character);

		RosterCard.SetCharacter(bc, this);

		BuildLists(true);
	}

	/// <summary>
	/// Destroy is deferred, so old rows remain under content until the end of the frame, but
	/// mChoices is replaced at once.
	/// </summary>
	private void DestroyLists() {
		foreach (Transform t in Tsr.content.transform) {
			Destroy(t.gameObject);
		}
		mChoices = new List<ScriptedEventTextChoice>();
	}
	public void SetHighlightedObject(ScriptedEventTextChoice textObject) {
		for (int i = 0; i < mChoices.Count; ++i) {
			if (mChoices[i] == textObject) {
				SetObjectIndex(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Clamps the index into range. For example, 7 with three choices becomes 2. With no choices it
	/// becomes -1 and the loop does nothing.
	/// </summary>
	private void SetObjectIndex(int index) {
		if (index < 0) {
			index = 0;
		} else if (index >= mChoices.Count) {
			index = mChoices.Count - 1;
		}
		for (int i = 0; i < mChoices.Count; ++i) {
			if (i == index) {
				mChoices[i].SetHighlighted(true);
			} else {
				mChoices[i].SetHighlighted(false);
			}
		}
	}
	
	/// <summary>
	/// Branches are checked in this order: new recruit, cannot afford, first renewal,
	/// counter-offer. Every branch ends with a rejection whose ChanceToAcceptOffer is 0.
	/// </summary>
	private void BuildLists(bool isInitialNegotiation) {
		DestroyLists();

		var curContract = Character.Contract;
		dialogueOptions = new List<ContractNegotiationDialogue>();

		if (IsNewRecruit) {
			// Negotiations for recruitment

			Dialogue.SetText("You're looking for new recruits? I'm looking for some work. What do you think about these terms?");

			// Standard negotiation. Base cost with no weight, 1 year, easily accepted.
			int baseSalary = CharacterContract.CalculateBaseSalary(Character);
			// The sign-on bonus is 40% of the base salary, rounded to the nearest 10; for example,
			// a 40% value of 494 becomes 490.
			int baseSignOn = Utility.RoundToInt(baseSalary * 0.4f);
			baseSignOn = (int)Mathf.Round(baseSignOn / 10f) * 10; // Nicer display amounts
			int curDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			ContractNegotiationDialogue standardNegotiations = new ContractNegotiationDialogue();
			// The text pairs a length of 4 with "1 year", and the long offer divides
			// RemainingContractTime by 4 to show years.
			standardNegotiations.Contract = new CharacterContract(4, baseSalary, curDay, 0);
			standardNegotiations.Dialogue = standardNegotiations.Contract.YearlySalaryDisplay + " for 1 year.";
			standardNegotiations.ChanceToAcceptOffer = 1.0f;
			dialogueOptions.Add(standardNegotiations);

			// The longer offer appears only when guild gold covers the bonus; no gold is deducted
			// here.
			if (GuildManager.Instance.Gold >= baseSignOn) {
				// Some "Base" costs for longer competitive contracts, player can afford a premium price for recruitment
				int monthsToUse = 12;
				float multiply = 0.75f;
				// DayBorn modulo 3 fixes the long offer for each character: 0 gives 12 and 0.75, 1
				// gives 16 and 0.77, 2 gives 20 and 0.8. A negative DayBorn yields a negative
				// remainder and keeps the 12 and 0.75 defaults.
				switch (Character.CharacterInfo.DayBorn % 3) {
					case 0:
						monthsToUse = 12;
						multiply = 0.75f;
						break;
					case 1:
						monthsToUse = 16;
						multiply = 0.77f;
						break;
					case 2:
						monthsToUse = 20;
						multiply = 0.8f;
						break;
				}
				standardNegotiations = new ContractNegotiationDialogue();
				standardNegotiations.Contract = new CharacterContract(monthsToUse, Utility.RoundToInt(baseSalary * multiply), curDay, baseSignOn);
				standardNegotiations.Dialogue = standardNegotiations.Contract.YearlySalaryDisplay + " per year for " + Utility.RoundToInt(standardNegotiations.Contract.RemainingContractTime / 4) + " years with a " + baseSignOn + Utility.CoinAbbrev + " signing bonus.";
				standardNegotiations.ChanceToAcceptOffer = 1.0f;
				dialogueOptions.Add(standardNegotiations);
			}

			// Rejection
			standardNegotiations = new ContractNegotiationDialogue();
			standardNegotiations.Contract = new CharacterContract();
			standardNegotiations.Dialogue = "I'll have to think it over.";
			standardNegotiations.ChanceToAcceptOffer = 0f;
			dialogueOptions.Add(standardNegotiations);
		} else if (IsCannotAffordState) {
			// Inital negotiations have ended, this is a forced event because player is in debt and cannot pay for wages.
			Character.AdjustLoyalty(LoyaltyEvents.NotPayingEmployees, -40f);
			if (Character.Loyalty <= 0f) {
				Dialogue.SetText("What's going on with my money? You can't afford to even pay my wages anymore? If this is how you are going to treat me then I'm leaving.");
				// Rejection
				ContractNegotiationDialogue standardNegotiations = new ContractNegotiationDialogue();
				standardNegotiations.Contract = new CharacterContract();
				standardNegotiations.Dialogue = "I'm sorry to see you go";
				standardNegotiations.ChanceToAcceptOffer = 0f;
				dialogueOptions.Add(standardNegotiations);
			} else {
				// Loyalty above 50 gets the friendlier line; anything from just above 0 up to 50
				// gets the harsher one.
				if (Character.Loyalty > 50f) {
					Dialogue.SetText("Look, we've been on good terms but I cannot go without being paid. I trust you to pay me next time otherwise I might have to go elsewhere for work.");
				} else {
					Dialogue.SetText("Where's my money? I'm getting pretty sick of these working conditions. I might need to look for work elsewhere pretty soon. I'll stick around a little longer.");
				}
				// Accept if you pay income.
				ContractNegotiationDialogue standardNegotiations = new ContractNegotiationDialogue();
				standardNegotiations.Contract = new CharacterContract();
				standardNegotiations.Dialogue = "I'll do my best to pay you in a timely manner in the future.";
				standardNegotiations.ChanceToAcceptOffer = 1.0f;
				// Assigned after ChanceToAcceptOffer, because that setter resets Desire.
				standardNegotiations.Desire = 0.1f;
				dialogueOptions.Add(standardNegotiations);

				// Rejection
				standardNegotiations = new ContractNegotiationDialogue();
				standardNegotiations.Contract = new CharacterContract();
				standardNegotiations.Dialogue = "Maybe it's best if we part ways here actually.";
				standardNegotiations.ChanceToAcceptOffer = 0.0f;
				dialogueOptions.Add(standardNegotiations);
			}
		} else if (isInitialNegotiation) {
			// First negotiations with an existing member with end contract condition
			Dialogue.SetText("Here are my new contract terms I'd like you to look over.");

			// Only members in GetRoster(false) get the regional recruit-cost multiplier; everyone
			// else uses 1.
			float bandModifier = 1.0f;
			if (GuildManager.Instance.GetRoster(false).Contains(Character)) {
				 bandModifier = GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum.RecruitCostChange);
			}

			ContractNegotiationDialogue standardNegotiations = new ContractNegotiationDialogue();
			// Offers a 5% raise times the regional modifier, then passes the result through the
			// level-based minimum, keeping the original hire date. For example, base 1000 with
			// modifier 1 gives 1050 before that minimum.
			standardNegotiations.Contract = new CharacterContract(12, CharacterContract.GetMinSalarForCharacterBasedOnLevel(Character, Utility.RoundToInt(curContract.YearlySalaryBase * 1.05f * bandModifier)), Character.Contract.HireDate, 0);
			standardNegotiations.Dialogue = "Yearly rate at " + standardNegotiations.Contract.YearlySalaryDisplay + " for " + standardNegotiations.Contract.ContractMonthsRemainingDisplay + ".";
			standardNegotiations.ChanceToAcceptOffer = 1.0f;
			dialogueOptions.Add(standardNegotiations);
			int yearCost = standardNegotiations.Contract.YearlySalaryBase;
			
			standardNegotiations = new ContractNegotiationDialogue();
			standardNegotiations.Contract = new CharacterContract(4, CharacterContract.GetMinSalarForCharacterBasedOnLevel(Character, Utility.RoundToInt(curContract.YearlySalaryBase * 1.2f * bandModifier)), Character.Contract.HireDate, 0);
			// If the level minimum lifted both offers to the same salary, the shorter one would be
			// no dearer than the first offer, so it gets another 15%. For example, 1300 becomes
			// 1495.
			if (standardNegotiations.Contract.YearlySalaryBase <= yearCost) {
				// Correct it just in case it was rounded to less.
				standardNegotiations.Contract.SetSalary(Utility.RoundToInt(standardNegotiations.Contract.YearlySalaryBase * 1.15f));
			}	
			standardNegotiations.Dialogue = standardNegotiations.Contract.YearlySalaryDisplay + " for 1 year.";
			standardNegotiations.ChanceToAcceptOffer = 1.0f;
			dialogueOptions.Add(standardNegotiations);
			
			// Rejection
			standardNegotiations = new ContractNegotiationDialogue();
			standardNegotiations.Contract = new CharacterContract();
			standardNegotiations.Dialogue = "Sorry but I think we won't be renewing your contract at this time.";
			standardNegotiations.ChanceToAcceptOffer = 0f;
			dialogueOptions.Add(standardNegotiations);
		} else {
			// Negotiation attempt for existing, meaning they don't like the initial offer.
			Dialogue.SetText("Hmmm. I don't think I can agree to those terms. If you're short on funds how about we do a shorter term contract and we can discuss this again when you can compensate me a little closer to what I feel I'm worth. However, I won't stick around waiting for a better deal for too long.");
			
			ContractNegotiationDialogue standardNegotiations = new ContractNegotiationDialogue();
			// Same salary, 12 shorter than the current length. A current length of 12 or less
			// passes zero or a negative value. The Desire of 0.1 selects the reluctant acceptance
			// message.
			standardNegotiations.Contract = new CharacterContract(curContract.ContractLength - 12, Utility.RoundToInt(curContract.YearlySalaryBase * 1.0f), Character.Contract.HireDate, 0);
			standardNegotiations.Dialogue = "Same monthly salary at " + standardNegotiations.Contract.YearlySalaryDisplay + " for " + standardNegotiations.Contract.RemainingContractTime + " months. +20% Loyalty";
			standardNegotiations.ChanceToAcceptOffer = 1.0f;
			standardNegotiations.Desire = 0.1f;
			dialogueOptions.Add(standardNegotiations);

			// Rejection
			standardNegotiations = new ContractNegotiationDialogue();
			standardNegotiations.Contract = new CharacterContract();
			standardNegotiations.Dialogue = "Maybe it's time we part ways.";
			standardNegotiations.ChanceToAcceptOffer = 0f;
			dialogueOptions.Add(standardNegotiations);
		}


		// Row numbers start at 1 to match the index - 1 lookup in OnOptionsSelected, and each row
		// calls back to OnOptionsSelected.
		mChoices = new List<ScriptedEventTextChoice>();
		for (int i = 0; i < dialogueOptions.Count; ++i) {
			GameObject button = Instantiate(ListItemPrefab, Tsr.content);
			ScriptedEventTextChoice textChoice = button.GetComponent<ScriptedEventTextChoice>();
			textChoice.SetText(dialogueOptions[i].Dialogue, i + 1);
			textChoice.SelectOverideCallback = OnOptionsSelected;
			mChoices.Add(textChoice);
		}

		Hints = new List<HintObject>();
		SetObjectIndex(0);
	}

	public void OnCloseButtonPressed() {
		Destroy(gameObject);
	}
	
	/// <summary>
	/// index is 1-based. Desire chooses the reply text and ChanceToAcceptOffer chooses the outcome.
	/// At 0 or below the offer is rejected, and an existing member leaves on bad terms. At 1 or
	/// above it is accepted. Values in between are accepted when Loyalty is at least chance × 100;
	/// otherwise a counter-offer list is built. For example, chance 0.6 with Loyalty 55 gives 55 -
	/// 60 &lt; 0, so the counter-offer is built.
	/// </summary>
	public void OnOptionsSelected(int index) {
		ContractNegotiationDialogue dialogId = dialogueOptions[index - 1];

		string responseMessage = "";


		if (IsNewRecruit) {
			if (dialogId.Desire <= 0f) {
				responseMessage = "I'll be around for a few more days. Let me know if you change your mind.";
			} else {
				responseMessage = "That's great to hear! I'm looking forward to working with you.";
			}
		} else if (IsCannotAffordState) {
			if (dialogId.Desire <= 0f) {
				responseMessage = "See you around.";
			} else {
				responseMessage = "I hope you don't make this a habit of not paying.";
			}
		} else {
			if (dialogId.Desire <= 0f) {
				responseMessage = "I'm sorry we couldn't come to an agreement. Maybe we'll see each other around.";
			} else if (dialogId.Desire < 0.5f) {
				responseMessage = "I can agree to those terms for now. I hope next time you can be a little more generous with your offer.";
			} else {
				responseMessage = "Excellent! I'm looking forward to continuing to work with you.";
			}
		}

		// A rejected recruit is not removed from anything, so the offer can be made again later.
		if (dialogId.ChanceToAcceptOffer <= 0.0f) {
			if (!IsNewRecruit) {
				// No deal, character left.
				ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_LEAVE_BAD_TERMS);
				Character.LeaveGuild(RetiredState.LEFT_GUILD_BAD_TERMS);
			}
			CanCloseScreen(responseMessage);

		} else if (dialogId.ChanceToAcceptOffer >= 1.0f) {
			// Accepted
			if (IsNewRecruit) {
				// The recruit joins with the chosen contract and is dropped from the current
				// city's potential recruits, if there is a city. An open inn screen is rebuilt,
				// and the world info display is refreshed.
				GuildManager.Instance.AddNewRecruit(Character, dialogId.Contract);
				GuildManager.Instance.GetCurrentCity()?.PotentialRecruits.Remove(Character as PlayerBaseClass);
				TownInnScreen screen = FindObjectOfType<TownInnScreen>();
				if (screen != null) {
					screen.BuildLists();
				}

				WorldInfo.Instance.RefreshUiInfo();
			} else if (!IsCannotAffordState) {
				Character.AcceptNewContract(dialogId.Contract);
			}
			CanCloseScreen(responseMessage);
			
		} else if (Character.Loyalty - (dialogId.ChanceToAcceptOffer * 100f) >= 0f) {
			Character.AcceptNewContract(dialogId.Contract);
			CanCloseScreen(responseMessage);
		} else {
			// With IsNewRecruit and IsCannotAffordState both false, BuildLists(false) reaches the
			// counter-offer branch.
			BuildLists(false);
		}
	}

	/// <summary>
	/// Selecting the roster card opens a centred details view in restrictive mode under the object
	/// tagged Canvas. The base SelectItem runs for every item.
	/// </summary>
	public override void SelectItem(GridListItem item) {
		if (item is GuildMemberRosterCard) {
			FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
			GuildManagementRosterDetails details = Instantiate(RosterDetailsScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform).GetComponent<GuildManagementRosterDetails>();
			details.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			details.SetRestrictiveMode(true);
			details.SetCharacter(GuildManager.Instance.GetRoster(false), Character);
		}
		base.SelectItem(item);
	}

	/// <summary>
	/// With the rows removed, the Option keys find no choices and only the close button remains.
	/// </summary>
	private void CanCloseScreen(string finalMessage) {
		DestroyLists();
		Dialogue.SetText(finalMessage);
		CloseButton.gameObject.SetActive(true);
	}
}
/// <summary>
/// Class for GameOptions related to the difficulty of the current game.
/// </summary>
public class DifficultyOptions {
	public float ContractCostMultiplier = 1f;

	public bool AllowMultipleSaveFiles = true;

	public float XpMultiplier = 1f;
	public float InjuryRecoverySpeedMultiplier = 1f;
	public float ReputationMultiplier = 1f;
	public float StartingCoin = 500f;
	public float RenownGainRates = 1f;
	public float EnemyHealth = 1f;
	public float EnemyAttackPower = 1f;
	public EncounterDifficultyMode EncounterDifficulty;
	public int TimeModFrequency = 20;
	public string CompanyName = "Band Of The Hawk";
	public string MyTitle = "Sir";
	public string SigilId = "";
	public string FlagBGId = "";

	public bool SkipPrologue;
	public bool SkipTutorial = false;

	/// <summary>
	/// Name of a folder under StreamingAssets used as the working directory; LoadData falls back to
	/// "Data" when the folder is missing.
	/// </summary>
	public string DataFolder = "Data"; 

	public DifficultyPresetEnum DifficultyPreset = DifficultyPresetEnum.BattleHardened;

	public IronManMode IronManMode;

	/// <summary>
	/// The write order defines the save format. LoadData reads the same sequence, so adding,
	/// removing or reordering a field on one side needs the same change on the other, or saves are
	/// read out of step.
	/// </summary>
	public void SaveData(ES2Writer writer) {
		writer.Write(IronManMode);
		writer.Write(AllowMultipleSaveFiles);
		writer.Write(ContractCostMultiplier);
		writer.Write(XpMultiplier);
		writer.Write(InjuryRecoverySpeedMultiplier);
		writer.Write(ReputationMultiplier);
		writer.Write(StartingCoin);
		writer.Write(RenownGainRates);
		writer.Write(EnemyHealth);
		writer.Write(EnemyAttackPower);
		writer.Write(EncounterDifficulty);
		writer.Write(TimeModFrequency);
		writer.Write(CompanyName);
		writer.Write(MyTitle);
		writer.Write(SigilId);
		writer.Write(FlagBGId);
		writer.Write(SkipPrologue);
		writer.Write(DataFolder);
		writer.Write(DifficultyPreset);
	}

	public void LoadData(ES2Reader reader) {
		IronManMode = reader.Read<IronManMode>();
		AllowMultipleSaveFiles = reader.Read<bool>();
		ContractCostMultiplier = reader.Read<float>();
		XpMultiplier = reader.Read<float>();
		InjuryRecoverySpeedMultiplier = reader.Read<float>();
		ReputationMultiplier = reader.Read<float>();
		StartingCoin = reader.Read<float>();
		RenownGainRates = reader.Read<float>();
		EnemyHealth = reader.Read<float>();
		EnemyAttackPower = reader.Read<float>();
		EncounterDifficulty = reader.Read<EncounterDifficultyMode>();
		TimeModFrequency = reader.Read<int>();

		CompanyName = reader.Read<string>();
		MyTitle = reader.Read<string>();
		SigilId = reader.Read<string>();
		FlagBGId = reader.Read<string>();
		SkipPrologue = reader.Read<bool>();
		DataFolder = reader.Read<string>();
		DifficultyPreset = reader.Read<DifficultyPresetEnum>();
		
		// Warlord always loads with a contract cost multiplier of 1, whatever value was saved.
		if (DifficultyPreset == DifficultyPresetEnum.Warlord) {
			ContractCostMultiplier = 1.0f;
		}
		switch (DifficultyPreset) {
			case DifficultyPresetEnum.Adventurer:
				
				break;
			case DifficultyPresetEnum.Mercenary:
				 
				break;
			case DifficultyPresetEnum.BattleHardened:
				 
				break;
			case DifficultyPresetEnum.Warlord:
				 
				break;
		}

		// Checked on every load, before the folder name is handed to the prefab registry.
		if (!System.IO.Directory.Exists(Application.streamingAssetsPath + "/" + DataFolder)) {
			// Perhaps they logged in AFTER changed their MOD manager, but NOT reloaded the game. Need the custom files before its loaded.
			Debug.LogError("Unable to find working directory " + DataFolder  + ". Defaulting back to the default Data folder. Might lead to errors if save file has dependencies with files in missing directory!");
			DataFolder = "Data";
		}

		// Besides reading fields, loading also sets the global working directory and refreshes the
		// company flag.
		GlobalPrefabs.Instance.WorkingDirectory = DataFolder;
		GuildManager.Instance.UpdateCompanyFlag();
	}
}
