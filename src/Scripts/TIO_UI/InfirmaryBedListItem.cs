/*
 * A list row for an infirmary bed. It shows either an empty-bed prompt or a patient's name,
 * portrait, remaining recovery days, injuries and treating city. SetCharacter switches it from the
 * empty state set in Awake to the patient view, and selecting the row reports it to the owning
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InfirmaryBedListitem : GridListItem
{
    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI Cost;
    [SerializeField]
    private TextMeshProUGUI TimeRemaining;
    [SerializeField]
    private TextMeshProUGUI Injuries;
    [SerializeField]
    private LinkText InjuriesLinkText;
    [SerializeField]
    private TextMeshProUGUI Location;
    [SerializeField]
    private TextMeshProUGUI EmptyBedText;
    [SerializeField]
    private TioPortraits Portrait;
    [SerializeField]
    private GameObject PatientGameObject;
    [SerializeField]
    private GameObject EmptyBedGameObject;
    /// <summary>
    /// Screen told about selection; SetCharacter assigns it, so OnSelect needs it set first, either
    /// there or from outside.
    /// </summary>
    public InputHandlerBase BaseScreen;

    public BaseClass Character { get; private set; }

    public override void Awake()
    {
        base.Awake();
        EmptyBedText.SetText(I2.Loc.ScriptLocalization.tio_AdmitPatient);
        PatientGameObject.SetActive(false);
        EmptyBedGameObject.SetActive(true);
    }

    public void SetCharacter(BaseClass character, InputHandlerBase screen)
    {
        this.BaseScreen = screen;
        Character = character;
        Name.SetText(character.CharacterInfo.FirstLastName);
        Portrait.SetCharacter(character);
        // Days remaining are the total recovery time of the injuries currently being treated.
        this.TimeRemaining.SetText(Utility.CalendarIcon + I2.Loc.LocalizationManager.GetTranslation("tio_DaysRemainingX", character.GetTotalInjuryRecoveryTime(InjuryStatus.IS_BEING_TREATED).ToString(), true));
        string ailmentString = Utility.AilmentIcon;
        ailmentString += Character.GetInjuryIconString(this.InjuriesLinkText);

        this.Injuries.SetText(ailmentString);
        // Without infirmary details the city name is empty, so the label ends with "Being treated
        // in ".
        string cityName = character.RestingAtInfirmaryDetails == null ? "" : RealmSimManager.Instance.GetCityDetails(character.RestingAtInfirmaryDetails.CityId).CityNameDisplay;
        this.Location.SetText(Utility.LocationIcon+" Being treated in "+cityName);
        this.Cost.SetText("");

        PatientGameObject.SetActive(true);
        EmptyBedGameObject.SetActive(false);
    }

    /// <summary>
    /// Forwards the selection to BaseScreen after the base handling.
    /// </summary>
    public override void OnSelect()
    {
        base.OnSelect();
        BaseScreen.SelectItem(this);
    }


}
