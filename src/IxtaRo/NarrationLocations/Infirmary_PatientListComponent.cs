/*
 * A row in the infirmary patient list. SetCharacter stores the character and the owning screen,
 * then fills in the name and portrait. Hovering asks that screen, as an InfirmaryScreen, to
 * highlight the patient, and selecting hands the row to the screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InfirmaryPatientListItem : GridListItem
{
    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TioPortraits Portrait;
    private InputHandlerBase BaseScreen;

    public BaseClass Character { get; private set; }
    public void SetCharacter(BaseClass character, InputHandlerBase screen)
    {
        BaseScreen = screen;
        Character = character;
        if (character.HasInjuryThatRequiresTreatment())
        {
            Name.SetText($"<color=red>{I2.Loc.LocalizationManager.GetTranslation("tio_Critical")} </color> {character.CharacterInfo.FirstName}");
        }
        else
        {
            Name.SetText($"{character.CharacterInfo.FirstName}");
        }
        Portrait.SetCharacter(character);
    }

    /// <summary>
    /// SetCharacter must have run first, because this uses the screen and character it stored.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        (BaseScreen as InfirmaryScreen).HighlightPatient(Character);
    }

    public override void OnSelect()
    {
        base.OnSelect();

        BaseScreen.SelectItem(this);
    }
}
