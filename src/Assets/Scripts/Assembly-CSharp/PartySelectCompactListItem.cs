/*
 * Shows one roster character as a compact selectable row: name, class and rank, XP toward the next
 * level, portrait and an availability line. SetCharacter fills the row and stores the owning
 * screen, so it must run before selection, which reports back through that screen's SelectItem.
 * Hover effects are skipped while the pointer is over the details button, and that button opens a
 * full roster details screen for the character.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class PartySelectCompactListItem : GridListItem
{
	[SerializeField]
	private TextMeshProUGUI Name;
	[SerializeField]
	private TextMeshProUGUI ExtraInfo;
	[SerializeField]
	private TextMeshProUGUI Availability;
	[SerializeField]
	private TextMeshProUGUI Social;
	[SerializeField]
	private TioMeter XpMeter;
	[SerializeField]
	private TioPortraits Portrait;
	[SerializeField]
	private GameObject DisabledState;
	[SerializeField]
	private UiElementWithTooltip DetailsButton;

	public GameObject RosterDetailsScreenPrefab;
	
	public BaseClass Character { get; private set; }
    private InputHandlerBase BaseScreen;
    
    public void SetCharacter(BaseClass character, InputHandlerBase screen)
	{
		this.BaseScreen = screen;
        this.Character = character;
		this.Name.SetText(character.CharacterInfo.FirstLastName);
		ExtraInfo.SetText(this.Character.ClassIcon + this.Character.RankLabel);
		ExtraInfo.GetComponent<UiElementWithTooltip>().SetTooltip(this.Character.ClassNameDisplay);
        DetailsButton.SetTooltip("Modify gear and abilities");
        this.XpMeter.SetFillPercent(this.Character.CurrentCharacterLevel.ToString(), this.Character.GetXpToLevelPercent());
		this.Portrait.SetCharacter(character);
		this.SetAvailabilityText();
        this.Social.SetText("");
	}

    /// <summary>
    /// A single status is chosen in priority order: benched, critical injury still to be treated,
    /// ready (rested or not), infirmary with days left, then fatigued. Injury icons are appended
    /// after any of them.
    /// </summary>
    private void SetAvailabilityText()
    {
        if (this.Availability != null)
        {
            string text = Utility.CalendarIcon;
            int totalInjuryRecoveryTime = Character.GetTotalInjuryRecoveryTime(InjuryStatus.IS_BEING_TREATED);
            if (GuildManager.Instance.TempBenchedCharacters.Contains(this.Character))
            {
                text += "<color=red>Unavailable</color> ";
            }
            else if (this.Character.HasInjuryThatRequiresTreatment() && totalInjuryRecoveryTime <= 0)
            {
                text += "<color=red>CRITICAL</color> ";
            }
            else if (totalInjuryRecoveryTime == 0 && Character.FatigueDays <= 0)
            {
                // Rested and merely available differ only in label and tooltip; the tooltip for
                // available shows the days until rested.
                if (Character.AreWeRested(false))
                {
                    text += LocalizationManager.GetTranslation("tio_RestedState");
                    Availability.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip("Ready for Duty. Well-Rested buff +25% XP and +5% Power");
                }
                else
                {
                    text += "Available ";
                    Availability.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip(LocalizationManager.GetTranslation("tio_DaysX", this.Character.DaysUntilRested.ToString()) + " until " + this.Character.CharacterInfo.pronounSingular + " is rested");
                }
            }
            else if (totalInjuryRecoveryTime > 0)
            {
                // Only the infirmary case greys the row out through DisabledState.
                DisabledState.SetActive(true);
                text += "Infirmary " + Globals.GlobalStyles.ColoredTextWithTags(totalInjuryRecoveryTime + " days", Color.red);
            }
            else if (Character.FatigueDays > 0)
            {
                text += "Fatigued " + Globals.GlobalStyles.ColoredTextWithTags(LocalizationManager.GetTranslation("tio_DaysX", this.Character.FatigueDays.ToString()), Color.yellow);
                Availability.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip(Character.GetFatiguedDebuffText());
            }

            if (this.Character.GetInjuryCategories().Count > 0)
            {
                text += Character.GetInjuryIconString(Availability.GetComponent<LinkText>(), true);
            }
            Availability.SetText(text);
        }
    }

	public override void OnPointerEnter(PointerEventData eventData)
	{
	    // Hovering the child named "RosterDetailsButton" skips the row's own hover and exit
	    // handling, so using the button leaves the row unchanged.
	    if (eventData.pointerEnter.name != "RosterDetailsButton")
	        base.OnPointerEnter(eventData);
	}
    public void ShowCharacterDetailsInfoButton()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        // The details screen opens centred under the "Canvas" object in non-restrictive mode,
        // given the whole roster and this character.
        GameObject obj = GameObject.Instantiate(RosterDetailsScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
        GuildManagementRosterDetails component = obj.GetComponent<GuildManagementRosterDetails>();
        component.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        component.SetRestrictiveMode(false);
        component.SetCharacter(GuildManager.Instance.GetRoster(false), Character);
    }

    public override void OnPointerExit(PointerEventData eventData)
	{
	    if (eventData.pointerEnter.name != "RosterDetailsButton")
	        base.OnPointerExit(eventData);
	}

	/// <summary>
	/// Runs the same selection as OnSelect but calls the screen's two-argument SelectItem with
	/// null.
	/// </summary>
	public void GetAdditionalInfo()
	{
        base.OnSelect();
        BaseScreen.SelectItem(this, null);
	}
	public override void OnSelect()
	{
		base.OnSelect();
		BaseScreen.SelectItem(this);
	}
}
