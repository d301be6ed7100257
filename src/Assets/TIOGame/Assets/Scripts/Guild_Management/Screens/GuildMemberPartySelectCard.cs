/*
 * A grid card for one character in party selection. It shows the portrait and class icon, and
 * reveals a details button while highlighted. Selection is forwarded to the owning screen given in
 * SetCharacter, but only while that screen is active. The details button opens a separate
 * roster-details screen on the main canvas. Hover events that come from the details button itself
 * are kept from the card's own hover logic.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro; 

public class GuildMemberPartySelectCard : GridListItem
{
    public BaseClass Character { get; private set; }

    [SerializeField] private GameObject FrameHighlight;

    [SerializeField] TextMeshProUGUI Name;
    [SerializeField] TextMeshProUGUI ClassName;
    [SerializeField] TioPortraits Portrait;

    [SerializeField] public GameObject RemoveButton;

    [SerializeField] public GameObject DetailsButton;

    public GameObject RosterDetailsScreenPrefab;
    /// <summary>
    /// The screen passed to SetCharacter. OnSelect reports this card to it.
    /// </summary>
    private InputHandlerBase BaseScreen;
    
    [SerializeField] private UiElementWithTooltip Details;

    /// <summary>
    /// FrameHighlight is optional and null-checked, while DetailsButton must be assigned because it
    /// is toggled on every highlight change.
    /// </summary>
    public override void SetHighlight(bool visible, bool updateFocusPos)
    {
        base.SetHighlight(visible, updateFocusPos);

        if (FrameHighlight != null)
        {
            FrameHighlight.SetActive(visible);
        }
        DetailsButton.SetActive(visible);
    }
    public void ShowCharacterDetailsInfoButton()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        // The details screen is parented to the object tagged "Canvas" and centred by zeroing its
        // anchored position. It receives the full current roster along with this card's character.
        GuildManagementRosterDetails roster = Instantiate(RosterDetailsScreenPrefab, GameObject.FindGameObjectWithTag("Canvas").transform).GetComponent<GuildManagementRosterDetails>();
        roster.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        roster.SetRestrictiveMode(false);
        roster.SetCharacter(GuildManager.Instance.GetRoster(), Character);
        DetailsButton.SetActive(false);
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Pointer events whose entered object is named "RosterDetailsButton" skip the base hover
        // handling, so moving onto the details button does not change the card's hover state.
        if (eventData.pointerEnter.name != "RosterDetailsButton")
        {
            base.OnPointerEnter(eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.pointerEnter.name != "RosterDetailsButton")
        {
            base.OnPointerExit(eventData);
        }

    }

    /// <summary>
    /// The details button starts hidden and appears only through SetHighlight.
    /// </summary>
    public  void SetCharacter(BaseClass character, InputHandlerBase screen)
    {
        BaseScreen = screen; 
        Character = character;
        Portrait.SetCharacter(character);
        ClassName.SetText(character.ClassIcon);
       
        DetailsButton.SetActive(false);

        Details.SetTooltip("View stats and abilities");
    }

    public override void OnSelect()
    {
        // Selection is ignored while the owning screen is inactive in the hierarchy.
        if (BaseScreen.gameObject.activeInHierarchy)
        {
            base.OnSelect();
            BaseScreen.SelectItem(this);
        }

    }

}
