/*
 * Shows a paged tutorial popup whose pages and headers come from '|'-separated strings, with a
 * picture or the RawImage for each page; Confirm, Cancel or CloseTutorial closes it.
 * CreateTutorialTooltip runs DisplayTutorial on SystemsManager, which waits for any open popup
 * and, in dungeon combat, for an ally turn or deployment, then spawns the prefab under a new UI
 * blocker and calls SetTutorial. While enabled, the popup holds the game in ScriptedEvent, blocks
 * the end of combat rounds in dungeons and sets the static IsShown that makes later requests wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using TMPro;

public class TutorialTooltip : InputHandlerBase {

	//Core Ui
	private RectTransform RT;

	public TextMeshProUGUI mText;
	public TextMeshProUGUI mHeader;

	/// <summary>
	/// Token from AddEndOfRoundBlock, kept so OnDisable can remove the same block.
	/// </summary>
	private ShortGuid CombatBlocker = ShortGuid.Empty;

	[SerializeField] private CanvasGroup CanvasGroup;
	[SerializeField] private RectTransform ContentRect;
	private DynamicDialogueObjectPrepared DialogueObject;

	private GameState PrevGameState;

	[SerializeField] private RectTransform TutorialImageContainer;
	[SerializeField] private GameObject[] TutorialMove;
	[SerializeField] private GameObject[] TutorialAbilities;
	[SerializeField] private GameObject[] TutorialLevelUp;
	[SerializeField] private GameObject[] TutorialLineOfSight;
	[SerializeField] private GameObject[] TutorialAwareness;
	[SerializeField] private GameObject[] TutorialAoO;
	[SerializeField] private GameObject[] TutorialBasicAttacks;
	[SerializeField] private GameObject[] TutorialAllyKnockedOut;
	[SerializeField] private GameObject[] TutorialCamping;
	[SerializeField] private GameObject[] TutorialCampingPt2;
	[SerializeField] private GameObject[] TutorialHazards;
	[SerializeField] private GameObject[] TutorialDeployment;
	[SerializeField] private GameObject[] TutorialCombatOver;
	[SerializeField] private GameObject[] TutorialEnemyPassives;
	[SerializeField] private GameObject[] TutorialFlanking;
	[SerializeField] private GameObject[] TutorialLowHealth;
	[SerializeField] private GameObject[] TutorialInjuries;
	[SerializeField] private GameObject[] TutorialEndTurn;
	[SerializeField] private GameObject[] TutorialoverworldNavigation;
	[SerializeField] private GameObject[] TutorialScout;
	[SerializeField] private GameObject[] TutorialTimeModifiers;
	[SerializeField] private GameObject[] TutorialUsingProvisions;
	[SerializeField] private GameObject[] TutorialContracts;


	/// <summary>
	/// Pictures for the current tutorial, chosen in _init. The list stays empty when no name
	/// matches, which hides the image area.
	/// </summary>
	private List<GameObject> TutorialImagesBeingUsed = new List<GameObject>();

	/// <summary>
	/// One entry per page, filled by SetTutorial splitting on '|'. HeaderText is indexed by the
	/// same page number.
	/// </summary>
	List<string> TutorialText = new List<string>();
	List<string> HeaderText = new List<string>();

	[SerializeField] private RectTransform NavNotchContainer;
	[SerializeField] private RectTransform PrevButton;
	[SerializeField] private RectTransform NextButton;
	[SerializeField] private RectTransform CloseButton;
	[SerializeField] private UnityEngine.UI.RawImage VideoImage;
	
	/// <summary>
	/// Static, so it is shared by every instance. DisplayTutorial waits while it is true, OnEnable
	/// and DisplayTutorial set it, and OnDisable clears it.
	/// </summary>
	public static bool IsShown = false;
	private int CurrentIndex = 0;

	public void Awake()
	{
		RT = GetComponent<RectTransform>();
	}


	public override void OnEnable()
	{
		Debug.Log("TutorialToolTip OnEnable");
		base.OnEnable();
		// The state from before the popup is saved so OnDisable can put it back.
		PrevGameState = StateManager.Instance.CurrentGameState;
		StateManager.Instance.ChangeGameState(GameState.ScriptedEvent);

		Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));

		// The end of the combat round is held back only in a dungeon.
		if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
		{
			CombatBlocker = CombatEngineTIO.Instance.AddEndOfRoundBlock("tutorial pop");
		}
		// Kept transparent until delayedSetup has sized the panel.
		CanvasGroup.alpha = 0;
		EventManager.Instance.TriggerMakePrimaryPopupFocus(this);

		IsShown = true;
	}

	/// <summary>
	/// Confirm and Cancel both close the popup when the input reads as pressed, and only then does
	/// this return true.
	/// </summary>
	private bool HandleInput(string action, HandledInputObject inputValue)
	{
		switch (action)
		{
			case "Cancel":
				if (inputValue.AsBool)
				{
					CloseTutorial();
					return true;
				}
				break;
			case "Confirm":
				if (inputValue.AsBool)
				{
					CloseTutorial();
					return true;
				}
				break;
		}
		return false;
	}

	protected override void OnDisable()
	{
		// The saved state comes back only if nothing else has moved the game out of ScriptedEvent
		// in the meantime.
		if (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent) {
			StateManager.Instance.ChangeGameState(PrevGameState);
		}

		if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
		{
			CombatEngineTIO.Instance.RemoveEndOfRoundBlock(CombatBlocker);
		}
		IsShown = false;
		EventManager.Instance.TriggerClosePrimaryPopup(this);
		base.OnDisable();
	}

	public void OnNext()
    {
		// Clamped to the page range: with 3 pages, Next on page 2 stays at 2, and Prev on page 0
		// stays at 0.
		CurrentIndex = Mathf.Min(TutorialText.Count - 1, Mathf.Max(0, CurrentIndex + 1));
		UpdateCurrentImage(CurrentIndex);
    }

	public void OnPrev()
    {
		CurrentIndex = Mathf.Min(TutorialText.Count - 1, Mathf.Max(0, CurrentIndex - 1));
		UpdateCurrentImage(CurrentIndex);
    }

	public void SetTutorial(string text, string header, DynamicDialogueObjectPrepared obj, string specialId = "")
    {
		// Split always yields at least one entry, so there is always at least one page; an empty
		// text gives a single empty page.
		TutorialText = new List<string>(text.Split('|'));
		HeaderText = new List<string>(header.Split('|'));

		DialogueObject = obj;
		// Starts on the longest page so the first layout measures the biggest text. For
		// "ab|abcd|abc" the lengths 2, 4 and 3 give index 1, and a tie keeps the earlier page.
		int max = 0;
		int maxIndex = 0;
		for (int i = 0; i < TutorialText.Count; i++)
        {
			if (TutorialText[i].Length > max)
            {
				max = TutorialText[i].Length;
				maxIndex = i;
            }
        }

		CurrentIndex = maxIndex;
		UpdateText();

		// _init runs after this layout pass and resets to the first page.
		StartCoroutine(_init(specialId));
    }

	IEnumerator _init(string specialId)
    {
		// Waits two frames so the longest-page layout and the first pass of delayedSetup finish
		// before page 0 is shown.
		yield return null;
		yield return null;


		CurrentIndex = 0;

		// Hides every picture in the container before the chosen set is shown.
		foreach (Transform child in TutorialImageContainer.transform)
		{
			child.gameObject.SetActive(false);
		}

		// The image set is picked by the dialogue object's UniqueName; a name that matches none
		// leaves the list empty.
		if (DialogueObject != null)
		{
			if (DialogueObject.UniqueName == "TutorialMove")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialMove);
			}
			else if (DialogueObject.UniqueName == "TutorialAbilities")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialAbilities);
			}
			else if (DialogueObject.UniqueName == "TutorialLevelUp")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialLevelUp);
			}
			else if (DialogueObject.UniqueName == "TutorialLineOfSight")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialLineOfSight);
			}
			else if (DialogueObject.UniqueName == "TutorialAwareness")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialAwareness);
			}
			else if (DialogueObject.UniqueName == "TutorialAoO")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialAoO);
			}
			else if (DialogueObject.UniqueName == "TutorialBasicAttack")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialBasicAttacks);
			}
			else if (DialogueObject.UniqueName == "TutorialAllyKnockedOut")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialAllyKnockedOut);
			}
			else if (DialogueObject.UniqueName == "TutorialCamping")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialCamping);
			}
			else if (DialogueObject.UniqueName == "TutorialCampingPt2")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialCampingPt2);
			}
			else if (DialogueObject.UniqueName == "TutorialHazards")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialHazards);
			}
			else if (DialogueObject.UniqueName == "TutorialDeploymentPhase")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialDeployment);
			}
			else if (DialogueObject.UniqueName == "CombatOverTutorial")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialCombatOver);
			}
			else if (DialogueObject.UniqueName == "TutorialEnemyPassives")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialEnemyPassives);
			}
			else if (DialogueObject.UniqueName == "TutorialFlanking")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialFlanking);
			}
			else if (DialogueObject.UniqueName == "TutorialAllyLowHealth")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialLowHealth);
			}
			else if (DialogueObject.UniqueName == "TutorialMinorInjury")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialInjuries);
			}
			else if (DialogueObject.UniqueName == "TutorialEndTurn")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialEndTurn);
			}
			else if (DialogueObject.UniqueName == "TutorialOverworldNavigation")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialoverworldNavigation);
			}
			else if (DialogueObject.UniqueName == "TutorialScout")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialScout);
			}
			else if (DialogueObject.UniqueName == "TutorialTimeModifiers")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialTimeModifiers);
			}
			else if (DialogueObject.UniqueName == "TutorialUsingProvisions")
			{
				TutorialImagesBeingUsed = new List<GameObject>(TutorialUsingProvisions);
			}
		} else
        {
			// Without a dialogue object, only the specialId "ContractTutorial" selects images.
			if(specialId != "" && specialId == "ContractTutorial")
            {
				TutorialImagesBeingUsed = new List<GameObject>(TutorialContracts);
			}
		}

		if (TutorialImagesBeingUsed.Count == 0)
		{
			TutorialImageContainer.gameObject.SetActive(false);
		}

		// A single page needs no navigation, and UpdateText shows Close because page 0 is also the
		// last page.
		if (TutorialText.Count == 1)
		{
			PrevButton.gameObject.SetActive(false);
			NextButton.gameObject.SetActive(false);
			NavNotchContainer.gameObject.SetActive(false);
		} else
        {
			// Hides the notches beyond the page count, so 3 pages with 5 notches hide notches 3
			// and 4.
			for (int i = TutorialText.Count; i < NavNotchContainer.childCount; i++)
			{
				NavNotchContainer.GetChild(i).gameObject.SetActive(false);
			}
			// Close starts hidden, and UpdateText shows it once the last page is reached.
			CloseButton.gameObject.SetActive(false);
		}



		UpdateCurrentImage(CurrentIndex);
	}

	/// <summary>
	/// Renders the current page. The body goes through two tag-parsing helpers, the header is set
	/// as it is, the current notch gets a different color from the rest, and Next or Close is shown
	/// depending on whether pages remain.
	/// </summary>
	private void UpdateText()
    {
		string text = TutorialText[CurrentIndex];
		text = ScriptedSceneUiPanel.ParseText(text);
		text = Utility.ReplaceTagsInStringForDialogue(text);
		mHeader.SetText(HeaderText[CurrentIndex]);

		for(int i = 0; i < TutorialText.Count; i++){
			if(i == CurrentIndex){
				NavNotchContainer.GetChild(i).GetComponent<UnityEngine.UI.Image>().color = global::Utility.HexToColor(0xe0dbca);
			} else{
				NavNotchContainer.GetChild(i).GetComponent<UnityEngine.UI.Image>().color = global::Utility.HexToColor(0x4c3939);
			}
		}

		if(CurrentIndex < TutorialText.Count - 1)
        {
			NextButton.gameObject.SetActive(true);
			CloseButton.gameObject.SetActive(false);
        } else
        {
			NextButton.gameObject.SetActive(false);
			CloseButton.gameObject.SetActive(true);
		}
		mText.SetText(text);
		// Forces the text mesh and the layout to update now, so ContentRect has its new height
		// when delayedSetup reads it on the next frame.
		mText.ForceMeshUpdate();
		LayoutRebuilder.ForceRebuildLayoutImmediate(ContentRect);
		StartCoroutine(delayedSetup());
	}

	/// <summary>
	/// Shows the page's text, then the picture whose index matches the page, clamped to the list:
	/// with 4 pages and 2 pictures, pages 1 to 3 all show picture 1.
	/// </summary>
	private void UpdateCurrentImage(int index)
    {
		UpdateText();
		foreach (GameObject obj in TutorialImagesBeingUsed)
		{
			obj.gameObject.SetActive(false);
		}

		if (TutorialImagesBeingUsed != null && TutorialImagesBeingUsed.Count > 0)
		{
			index = Mathf.Min(TutorialImagesBeingUsed.Count - 1, Mathf.Max(0, index));

			TutorialImagesBeingUsed[index].SetActive(true);
			TutorialImagesBeingUsed[index].transform.parent.gameObject.SetActive(true);

			// A picture with an Image component keeps its own size; when it is the only picture,
			// its parent and the RawImage take that size too. The RawImage stays off.
			if (TutorialImagesBeingUsed[index].TryGetComponent(out Image img))
			{
				if (TutorialImagesBeingUsed.Count == 1)
				{

					TutorialImagesBeingUsed[index].GetComponent<RectTransform>().sizeDelta = img.rectTransform.sizeDelta;
					TutorialImagesBeingUsed[index].transform.parent.GetComponent<RectTransform>().sizeDelta = img.rectTransform.sizeDelta;
					VideoImage.GetComponent<RectTransform>().sizeDelta = img.rectTransform.sizeDelta;
				}
				VideoImage.enabled = false;
			}
			else
			{
				// Anything without an Image is shown through the enabled RawImage, and it, its
				// parent and the RawImage are all set to 560 by 315.
				VideoImage.enabled = true;
				TutorialImagesBeingUsed[index].GetComponent<RectTransform>().sizeDelta = new Vector2(560, 315);
				TutorialImagesBeingUsed[index].transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(560, 315);
				VideoImage.GetComponent<RectTransform>().sizeDelta = new Vector2(560, 315);
			}
		}
	}

	/// <summary>
	/// Runs one frame after layout and sets the panel height to the content height plus 140. The
	/// first pass turns off the text's ContentSizeFitter and leaves the panel transparent, freezing
	/// the text size at that of the longest page; later passes make the panel visible.
	/// </summary>
	IEnumerator delayedSetup()
	{
		yield return null;

        RT.anchoredPosition = Vector2.zero;
		RT.sizeDelta = new Vector2(RT.sizeDelta.x, ContentRect.sizeDelta.y + 140);
		if (mText.GetComponent<ContentSizeFitter>().enabled)
		{
			mText.GetComponent<ContentSizeFitter>().enabled = false;

		}
        else
		{
			CanvasGroup.alpha = 1;
		}

	}

	/// <summary>
	/// Sends the adviser-close event, plays a click and destroys the parent. The parent is the UI
	/// blocker that DisplayTutorial created, so the popup goes with it and OnDisable undoes its
	/// state.
	/// </summary>
	public void CloseTutorial()
	{
		EventManager.Instance.TriggerAdviserPopClose(DialogueObject);
		FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);
		Destroy(transform.parent.gameObject);
	}

	public static void CreateTutorialTooltip(string txt, string header, DynamicDialogueObjectPrepared obj = null, bool overrideIsTutorial = false, string specialId = "")
	{
		SystemsManager.Instance.StartCoroutine(DisplayTutorial(txt, header, obj, overrideIsTutorial, specialId));
	}
	/// <summary>
	/// The steps must stay in this order: wait for any open tutorial, wait out enemy turns in
	/// dungeon combat except during deployment, then build the popup.
	/// </summary>
	public static IEnumerator DisplayTutorial(string txt, string header, DynamicDialogueObjectPrepared obj, bool overrideIsTutorial = false, string specialId = "")
	{
		Debug.Log("Waiting to show a tutorial with text = " + txt);
		while (TutorialTooltip.IsShown)
		{
			yield return null;
		}

		Debug.Log("Waiting to show a tutorial while its the enemies turn with text = " + txt);

		while (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive && (!CombatEngineTIO.Instance.IsCurrentTurnAlly && CombatEngineTIO.Instance.CellGrid.CellGridState is not CellGridStateDeploymentPhase))
		{
			yield return null;
		}

		Debug.Log("tutorials showing now");

		bool needToClose = false;
		// With tutorial messages off, a popup whose object name contains "tutorial" in any letter
		// case, or one flagged by overrideIsTutorial, is still built and then closed at once, so
		// its open and close side effects still run.
		if ((!GlobalPrefabs.Instance.SystemOptions.TutorialMessages) && (obj != null && obj.UniqueName.ToLowerInvariant().Contains("tutorial")) || ((!GlobalPrefabs.Instance.SystemOptions.TutorialMessages) && overrideIsTutorial))
		{
			needToClose = true;
        }

		// Stops the world simulation before the popup appears.
		WorldInfo.Instance.StopSim();
		EventManager.Instance.TriggerOnTutorialTooltipShown();
		GameObject currentTooltip = null;
		// Destroys the last TutorialTooltip found under the UiTooltip-tagged object.
		foreach (Transform child in GameObject.FindGameObjectWithTag("UiTooltip").transform)
		{
			if (child.GetComponent<TutorialTooltip>() != null)
			{
				currentTooltip = child.gameObject;
			}
		}

		if (currentTooltip != null)
		{
			GameObject.Destroy(currentTooltip);
		}
		// Set before spawning so that other DisplayTutorial calls waiting on it keep waiting.
		TutorialTooltip.IsShown = true;

		var tut = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/TutorialTooltip.prefab")).GetComponent<TutorialTooltip>();
		tut.SetTutorial(txt, header, obj, specialId);
		// The blocker becomes the parent that CloseTutorial destroys.
		tut.transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(false), false);
		if (tut.transform.parent.TryGetComponent(out ForceToLastSiblingIndex index))
		{
			index.PushToLastIndex = true;
		}

		var offset = 0f;

		tut.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, offset);

		if (needToClose)
		{
			tut.CloseTutorial();
		}
	}
}
