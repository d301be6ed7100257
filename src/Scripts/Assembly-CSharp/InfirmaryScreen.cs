/*
 * Runs the city infirmary screen: it lists injured guild members, lets the player pay to admit
 * them into free beds, and shows a details popup for a patient. BuildLists is the central step: it
 * clears both scroll lists and refills them from the current city's infirmary and the guild
 * roster. Every admission, popup close and patient selection calls it again. Selecting a patient
 * row goes through a gold check and a confirm popup, while selecting an empty bed opens the
 * patient popup on the first listed patient. The screen fades in on enable, and on close it fades
 * out and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InfirmaryScreen : InputHandlerBase {

	[SerializeField]
	private GameObject ListItemPrefab;
	[SerializeField]
	private InfirmaryPatientListItem PatientListItem;
	[SerializeField]
	private SimpleListItem AilmentListItemPrefab;
	[SerializeField]
	private TioScrollRect PlayerList;
	[SerializeField]
	private TioScrollRect TreatmentList;
	[SerializeField]
	private TextMeshProUGUI Header;
	[SerializeField]
	private TextMeshProUGUI DiscountText;
	[SerializeField]
	private TextMeshProUGUI DialogueText;
	[SerializeField]
	private GameObject UiBlocker;
	[SerializeField]
	private GameObject PatientPopup;
	[SerializeField]
	private TextMeshProUGUI PatientPopHeader;
	[SerializeField]
	private TextMeshProUGUI PatientPopName;
	[SerializeField]
	private TextMeshProUGUI PatientPopInjuryTime;
	[SerializeField]
	private TextMeshProUGUI PatientPopInjuries;
	[SerializeField]
	private LinkText InjuriesLinkText;
	[SerializeField]
	private TextMeshProUGUI PatientPopAilmentsHeader;
	[SerializeField]
	private TioScrollRect PatientPopAilmentList;
	[SerializeField]
	private TioPortraits PatientPopThumbnail;
	[SerializeField]
	private TextMeshProUGUI PatientPopTreatmentText;
	[SerializeField]
	private CanvasGroup CanvasGroup;

	/// <summary>
	/// Set on each BuildLists from the current city. CityDiscount feeds every cost that is shown or
	/// charged, and NumPatients counts the rows in PlayerList so that a click on an empty bed can
	/// tell whether anyone needs admitting.
	/// </summary>
	private CityInfirmaryDetails InfirmaryDetails;
	private float CityDiscount;
	private int NumPatients;


	public void Awake() {
		GuildManager.Instance.GetRoster();
		Header.SetText(ScriptLocalization.tio_InfirmaryHeader);
		BuildLists();
		
		Hints = new List<HintObject>();
		Hints.Add(new HintObject("Move", "Navigate"));
		Hints.Add(new HintObject("Confirm", "Select"));
		Hints.Add(new HintObject("Cancel", "Close"));
		PatientPopup.SetActive(false);
		// so you can see the world info UI
		WorldMapCanvasUi c;
		if (GameObject.FindGameObjectWithTag("WorldMapCanvas").TryGetComponent(out c)) {
			c.ForceWorldInfoUiToLastSiblingIndex();
		}
		
	}
	public void OnClose() {
		StartCoroutine(_hide());
	}
	
	public override void OnEnable() {
		base.OnEnable();
		// All four actions go to HandleInput; solo focus is taken before the fade-in starts.
		Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", HandleInput, this));
		
		HasSoloFocus = true;
		UpdateHints();
		TioInputManager.Instance.SetReticleVisible(false);
		
		EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENTER_INFIRMARY, GuildManager.Instance.GetRandomPerson(true));
		DynamicDialogueManager.Instance.PlayDialogue();
		
		StartCoroutine(_show());
	}

	private IEnumerator _show() {
		CanvasGroup.alpha = 0;
		CityViewerController.Instance.InsideTownHubScreen.CityAnimator.SetTrigger("Extra");
		FModSounds.Instance.PlayOneShot(FModEvents.EnterInn);

		// The panel stays invisible for 0.35 s after the city animation trigger and sound, then
		// fades from 0 to 1 over another 0.35 s.
		yield return new WaitForSeconds(.35f);
		FloatTween t = new FloatTween();
		t.Start(0, 1, .35f, ScaleFuncs.Linear);
		while (t.State == 0) {
			t.Update(Time.deltaTime);
			CanvasGroup.alpha = t.CurrentValue;
			yield return null;
		}
		// Setting EndValue after the loop makes the final alpha the tween's end value, whatever
		// the last frame produced.
		CanvasGroup.alpha = t.EndValue;
	}
	
	private IEnumerator _hide() {		
		CityViewerController.Instance.InsideTownHubScreen.CityAnimator.SetTrigger("Extra2");
		FModSounds.Instance.PlayOneShot(FModEvents.ExitInn);

		FloatTween t = new FloatTween();
		t.Start(1, 0, .3f, ScaleFuncs.Linear);
		while (t.State == 0) {
			t.Update(Time.deltaTime);
			CanvasGroup.alpha = t.CurrentValue;
			yield return null;
		}
		CanvasGroup.alpha = t.EndValue;
		// Destroying the screen disables it first, so OnDisable clears both lists.
		Destroy(gameObject);
	}
	
	private void SetDialogue(string text) {
		StartCoroutine (_setDialogue (text));
	}

	private IEnumerator _setDialogue(string text) {
		// The bubble is hidden at once, and an empty string leaves it hidden, which is how
		// BuildLists clears it. Otherwise the quoted text appears after 2 s and hides again 8 s
		// later. Each call runs its own coroutine.
		DialogueText.transform.parent.gameObject.SetActive(false);
		if (text != "") {
			yield return new WaitForSeconds (2f);
			DialogueText.transform.parent.gameObject.SetActive (true);
			DialogueText.SetText("\"" + text + "\"");
			Canvas.ForceUpdateCanvases();
			yield return new WaitForSeconds (8f);
			DialogueText.transform.parent.gameObject.SetActive (false);
		}
	}

	private void SelectCharacterForTreatment(BaseClass character) {
		// Cost uses the current city discount, and gold equal to the cost is enough: 120 gold
		// against a cost of 120 opens the confirm popup.
		var cost = character.CostToTreatInjuries(CityDiscount);
		if(GuildManager.Instance.Gold >= cost) {
			var pop = PopupManager.Instance.SpawnSimpleGenPop("Infirmary", "It will cost " + cost + Utility.CoinAbbrev + " and take " + character.GetTotalInjuryRecoveryTime(InjuryStatus.ACTIVE) + " days to fully heal in the infirmary. Send " + character.CharacterInfo.FirstLastName + " to the infirmary?");
			pop.AddButton("Confirm", delegate() {
				// On confirm, the patient is recorded, gold is charged under the infirmary origin,
				// treatment starts, and the lists are rebuilt.
				InfirmaryDetails.AddPatient(character);
				GuildManager.Instance.ModifyGold(-cost, GuildManager.GoldOriginType.InfirmaryCosts);
				character.BeginInjuryTreatment();
				BuildLists();
				pop.Shutdown();
			});
			pop.AddCancelButton();
			pop.Show();
		} else {
			var pop = PopupManager.Instance.SpawnSimpleGenPop("Infirmary", "You need at least " + cost + Utility.CoinAbbrev + " to send " + character.CharacterInfo.FirstLastName + " to the infirmary.");
			pop.AddOkButton();
			pop.Show();
		}
	}

	private void AddCharacterToTreatmentList(BaseClass character) {
		var listItem = Instantiate(ListItemPrefab, TreatmentList.content).GetComponent<InfirmaryBedListitem>();
		// Moved to the top so that occupied beds appear above the empty beds, which BuildLists
		// creates first.
		listItem.transform.SetAsFirstSibling();
		listItem.SetCharacter(character, this);
	}

	private void DestroyLists() {
		foreach (Transform child in PlayerList.content.transform) {
			Destroy(child.gameObject);
		}
		foreach (Transform child in TreatmentList.content.transform) {
			Destroy(child.gameObject);
		}
	}

	private void BuildLists() {
		DestroyLists();
		if (TioInputManager.UsingController) {
			PlayerList.SetCurSelection();
		}
		var city = GuildManager.Instance.GetCurrentCity();
		InfirmaryDetails = city.Infirmary;
		CityDiscount = city.GetReputationDiscount();
		// The discount is treated as a fraction, so 0.15 shows as 15%.
		DiscountText.SetText(Utility.ReputationIcon + "Reputation Discount: " + CityDiscount * 100 + "%");
		SetDialogue("");
		// One empty bed item per free slot: MaxPatients 4 with 1 patient gives 3. These bed items
		// only get BaseScreen set and carry no character.
		var freeBeds = city.Infirmary.MaxPatients - city.Infirmary.Patients.Count;
		for (int i = 0; i < freeBeds; i++) {
			Instantiate(ListItemPrefab, TreatmentList.content).GetComponent<InfirmaryBedListitem>().BaseScreen = this;
		}
		var roster = GuildManager.Instance.GetRoster();
		NumPatients = 0;
		// Roster members with no injuries are skipped. Those with at least one ACTIVE injury
		// become patient rows, and the rest are added to the treatment list as beds.
		for (int i = 0; i < roster.Count; i++) {
			var character = roster[i];
			var injuries = new List<BodyPartInjuryTier>(character.GetInjuries());
			if (injuries.Count > 0) {
				if (injuries.Find(j => j.Status == InjuryStatus.ACTIVE) != null) {
					var h = Instantiate(PatientListItem, PlayerList.content);
					// Post-increment gives rows 0, 2, 4 and so on a visible BG, striping the list,
					// and leaves NumPatients equal to the row count.
					h.transform.Find("BG").gameObject.SetActive(NumPatients++%2 == 0);
					h.SetCharacter(roster[i], this);
				} else {
					AddCharacterToTreatmentList(roster[i]);
				}
			}
		}
		
		PlayerList.FocusBasedOnPosition(Vector2.zero);
	}

	protected override void OnDisable() {
		DestroyLists();
		base.OnDisable();
	}

	/// <summary>
	/// A patient row starts the admission flow. Any other item is treated as a bed, and only a bed
	/// with no character reacts: with NumPatients at 0 an info popup appears, otherwise the patient
	/// popup opens on the first patient row.
	/// </summary>
	public override void SelectItem(GridListItem item) {
		base.SelectItem(item);
		if (item is InfirmaryPatientListItem) {
			PatientPopup.SetActive(false);
			SelectCharacterForTreatment((item as InfirmaryPatientListItem).Character);
			BuildLists();
		} else {
			var listItem = item as InfirmaryBedListitem;
			if(listItem.Character == null) {
				if (NumPatients == 0) {
					var pop = PopupManager.Instance.SpawnSimpleGenPop("Info", "There are currently no soldiers in need of healing.");
					pop.AddOkButton();
					pop.Show();
				} else {
					PatientPopup.SetActive(true);
					HighlightPatient(PlayerList.content.GetChild(0).GetComponent<InfirmaryPatientListItem>().Character);
				}
			}
		}
	}

	/// <summary>
	/// Clears the ailment list and refills the popup. A critical injury replaces the day count, and
	/// cost and time use the same discount and ACTIVE recovery time as the admission prompt.
	/// </summary>
	public void HighlightPatient(BaseClass character) {
		foreach (Transform child in PatientPopAilmentList.content.transform) {
			Destroy(child.gameObject);
		}
		
		PatientPopHeader.SetText("Admit Patient");
		PatientPopName.SetText(character.CharacterInfo.FirstLastName);
		if (character.HasInjuryThatRequiresTreatment()) {
			PatientPopInjuryTime.SetText("<color=red>Critical Injury!</color>");
		} else {
			PatientPopInjuryTime.SetText("Injured For " + character.GetTotalInjuryRecoveryTime(InjuryStatus.ACTIVE) + " Days");
		}

		PatientPopInjuries.SetText(character.GetInjuryIconString(InjuriesLinkText, false));
		PatientPopAilmentsHeader.SetText(ScriptLocalization.tio_Ailments + Utility.AilmentIcon);
		PatientPopThumbnail.SetCharacter(character);
		var time = character.GetTotalInjuryRecoveryTime(InjuryStatus.ACTIVE);
		var cost = "Treatment Cost : " + Utility.CoinAbbrev + character.CostToTreatInjuries(CityDiscount) + "\nTreatment Time : " + time + " Days";
		PatientPopTreatmentText.SetText(cost);

		foreach (BodyPartInjuryTier injury in character.GetInjuries()) {
			var listItem = Instantiate(AilmentListItemPrefab, PatientPopAilmentList.content).GetComponent<SimpleListItem>();
			var listItemTip = listItem.gameObject.AddComponent<UiElementWithTooltip>();
			var c1 = "";
			var c2 = "";
			// Red for tier 3 or higher, or for an injury with days left before it worsens. Yellow
			// for a tier above 1 but below 3 otherwise, and no colour for the rest. For example,
			// tier 1 with 3 days left is red, and tier 2 with 0 days is yellow.
			if (injury.InjuryTier >= 3 || injury.DaysUntilInjuryWorsens > 0) {
				c1 = "<color=red>";
				c2 = "</color>";
			} else {
				if (injury.InjuryTier > 1) {
					c1 = "<color=yellow>";
					c2 = "</color>";
				}
			}
			listItemTip.SetTooltip(injury.Description);

			listItem.SetText(c1 + injury.InjuryLabel + c2);
		}
	}

	public void ClosePatientPop() {
		PatientPopup.SetActive(false);
		// Also reached from Cancel in HandleInput while the popup is open.
		BuildLists();
	}

	/// <summary>
	/// The player list sees every action first, so MoveAlt and ScrollWheel are handled only there.
	/// Confirm and Cancel are handled here only on press and only when the list did not consume
	/// them; Cancel closes the popup if it is open, else the whole screen. Returns whether the
	/// input was consumed.
	/// </summary>
	private bool HandleInput(string action, HandledInputObject inputValue) {
		var result = PlayerList.HandleInput(action, inputValue);
		if(!result) {
			switch (action) {
			 case "Confirm":
			    if (inputValue.AsBool)
			    {
				    PlayerList.SelectItem();
				    result = true;
			    }
			    break;
				case "Cancel":
				  if (inputValue.AsBool) {
				    if(PatientPopup.gameObject.activeInHierarchy) {
				      ClosePatientPop();
				    } else {
				      OnClose();
				    }
				    result = true;
				  }
				  break;
	      default:
	        break;
			}
		}
		return result;
	}
}
