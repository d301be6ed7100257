/*
 * Shows a city's details panel on the world map. The panel lists name, kingdom, ruler, religion,
 * culture, exports, two reputation meters and active regional events, with buttons to enter the
 * city, open its port or close. Awake sets the fixed labels and finds the world map canvas by tag.
 * SetCityId (or SetFactionId) stores CityId and fills the values, and UpdateEventIcons, the enter
 * button and the port button read that CityId later, so a setter must run first. While enabled the
 * panel takes solo focus and listens for "Cancel", which destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using System.Collections.Generic;

public class TownHubScreen : InputHandlerBase
{

	public Image CityImage;
	public Image HouseFlag;
	public Image HouseFlagSmall;
	string CityId;

	public TextMeshProUGUI CityNameText, KingdomText,HistoryText,EventIcons;

    public GameObject HistoryContainer;

    [SerializeField]
    LinkText EventIconsLinkText;

	public LabelAndValueButton Status, RulingHouse, Ruler, Location, Religion, Culture, MainExport;

	[SerializeField]
	TioMeter HouseMeter, CitizenMeter;

	public Button EnterCityButton, CloseButton, PortButton;
	public Button DetailsButton;

	public PortView PortView;

    public WorldMapCanvasUi WorldMapReference;

    void Awake()
	{
		HistoryText.SetText("Some text detailing this history of this place (data needs to be filled out in json and dynamic data appended to the end of it)");
		Status.SetLabel(ScriptLocalization.tio_Status);
		RulingHouse.SetLabel(ScriptLocalization.tio_RulingHouse);
		Ruler.SetLabel(ScriptLocalization.tio_RulerPerson);
		Location.SetLabel(ScriptLocalization.tio_Location);
		Religion.SetLabel(ScriptLocalization.tio_Religion);
		Culture.SetLabel(ScriptLocalization.tio_Culture);
		MainExport.SetLabel(ScriptLocalization.tio_MainExport);
		DetailsButton.GetComponentInChildren<TextMeshProUGUI>().SetText("History");

        // The map canvas is found by tag once here, and OnEnterCityButtonClicked relies on it.
        WorldMapReference = GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>();
    }

    /// <summary>
    /// Each event that has an icon adds one "Event" link tag and, in the same order, its
    /// description to OverrideLinkedText, so the n-th link on screen pairs with the n-th
    /// description.
    /// </summary>
    public void UpdateEventIcons()
    {
        List<RegionalWorldEvent> events=new List<RegionalWorldEvent>();
        string iconString="";

        // A new list on each call keeps descriptions from an earlier city from lingering.
        EventIconsLinkText.OverrideLinkedText = new List<string>();

        if (WorldInfo.Instance.ActiveRegionalWorldEvents.TryGetValue(CityId,out events))
        {
            foreach(RegionalWorldEvent regionalEvent in events)
            {
                if (regionalEvent.EventData.EventIcon != "")
                {
                    // For an icon "storm" this appends <link="Event"><sprite name="storm"></link>
                    // and then a space.
                    iconString += "<link=\"Event\"><sprite name=\"" + regionalEvent.EventData.EventIcon + "\"></link>";

                    iconString += " ";

                    EventIconsLinkText.OverrideLinkedText.Add(regionalEvent.EventData.Description);
                }
            }
        }

        // When no event list was found for the city, the text and its size are left as they were.
        if (EventIcons != null && events != null)
        {
            // The text takes raycasts, so its links can be hovered, only when at least one event
            // exists.
            EventIcons.raycastTarget = events != null && events.Count > 0;
            // The width allows 55 units per event and counts every event in the list, including
            // those without an icon; 3 events give a width of 165 with the height unchanged.
            EventIcons.rectTransform.sizeDelta = new Vector2(55 * events.Count, EventIcons.rectTransform.sizeDelta.y);
            EventIcons.SetText(iconString);
        }

    }

	/// <summary>
	/// The button label names the view the next click will show, so it reads "Info" while the
	/// history is open.
	/// </summary>
	public void OnHistoryButton()
	{
        if (HistoryContainer.activeInHierarchy)
        {
            HistoryContainer.SetActive(false);
            DetailsButton.GetComponentInChildren<TextMeshProUGUI>().SetText("History");
        }
        else
        {
            HistoryContainer.SetActive(true);
            DetailsButton.GetComponentInChildren<TextMeshProUGUI>().SetText("Info");
        }
	}

  	/// <summary>
  	/// Destroying the object also disables it, so OnDisable plays the close sound.
  	/// </summary>
  	public void OnClosePressed()
    {
		Destroy(gameObject);
	}

	public void OnEnterCityButtonClicked()
    {
        WorldMapReference.EnterCity(CityId);
	}


	/// <summary>
	/// Fills the panel from a WorldFactions entry. Status is always peaceful, several fields show
	/// "-", and no flags, meters or events are set.
	/// </summary>
	public void SetFactionId(string faction) {

		CityId = faction;
		var worldFact = DynamicDataManager.Instance.WorldFactions[faction];
		CityNameText.SetText(worldFact.DisplayName);
		KingdomText.SetText(worldFact.Kingdom.Name);

		// The first entry of CityArtList is used whatever the city.
		CityImage.overrideSprite = DynamicDataManager.Instance.CityArtList[0].Art;
	
		Status.SetValue(ScriptLocalization.tio_StatusPeaceful);
		RulingHouse.SetValue("-");
		Ruler.SetValue("-");
		Location.SetValue(worldFact.Kingdom.Name);
		Religion.SetValue("-");
		Culture.SetValue("-");
		MainExport.SetValue("-");
		EnterCityButton.GetComponentInChildren<TextMeshProUGUI>().SetText("Enter");
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// The registration is kept in Inputs, which the base class owns.
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
		HasSoloFocus = true;
	}

	/// <summary>
	/// Returns true only for a pressed Cancel, after closing the screen. Any other action is
	/// reported as unhandled so other handlers can take it.
	/// </summary>
	public virtual bool HandleInput(string action, HandledInputObject inputValue)
	{
		if (action == "Cancel" && inputValue.AsBool)
		{
			OnClosePressed();
			return true;
		}

		return false;
	}

	protected override void OnDisable()
	{
		// While the game is shutting down, both the sound and base.OnDisable are skipped.
		if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.ClosePopup);
			base.OnDisable();
		}
	}



	/// <summary>
	/// This is the main fill path. When allowEntry is false, the enter, port and close buttons are
	/// hidden at the end, whatever the city's state.
	/// </summary>
	public void SetCityId(string city,bool allowEntry)
    {
		CityId = city;

		CityDetails cityDetails = RealmSimManager.Instance.GetCityDetails(city);

		GuildManager.Instance.ForceUpdateCurrentCity(cityDetails);
		HouseFlag.overrideSprite = cityDetails.GetHouseFlagImage();
		HouseFlagSmall.overrideSprite = cityDetails.GetHouseFlagImage();

		CityNameText.SetText(cityDetails.CityNameDisplayWithIcons);
        KingdomText.SetText(cityDetails.kingdom.Name);

		//CityArt
		CityImage.overrideSprite = DynamicDataManager.Instance.CityArtList[0].Art;

		//History
		HistoryText.SetText(cityDetails.CodexData);


        //Fill out the city details
        string statusString = "";

        // Any status other than the three listed leaves the status text empty.
        switch (cityDetails.Status)
        {
            case CityStatus.NORMAL:
                statusString = ScriptLocalization.tio_StatusPeaceful;
                break;
            case CityStatus.REVOLTING:
                statusString = ScriptLocalization.tio_StatusWarning;
                break;
            case CityStatus.DESTROYED:
                statusString = ScriptLocalization.tio_StatusDanger;
                break;

            default:
                break;
        }

        Status.SetValue(statusString);
		RulingHouse.SetValue(cityDetails.Ruler.HouseNameDisplay);
		// The first name comes from the ruling person and the last name from the city details.
		Ruler.SetValue(cityDetails.Ruler.PersonInCharge.FirstName + " " + cityDetails.RulerLastName);
		Location.SetValue(cityDetails.kingdom.Name);
		Religion.SetValue(cityDetails.MajorReligion.ReligionName);
		Culture.SetValue(cityDetails.CultureName);
		HouseMeter.SetFillPercent(cityDetails.Ruler.GuildReputation.GetStatusString(), cityDetails.Ruler.GuildReputation.ReputationPercent);
		CitizenMeter.SetFillPercent(
			cityDetails.CitizenReputationOfGuild.GetStatusString(),
			cityDetails.CitizenReputationOfGuild.ReputationPercent);

		//Export
		string ResourceName = "";

		// Builds a comma-separated list, so preferred resources named Wood and Iron give "Wood,
		// Iron". An empty list gives "".
		List<ResourceId> resources = cityDetails.CityResources.GetPreferredResources();

		for (int i = 0; i < resources.Count; i++)
		{
			ResourceName += cityDetails.CityResources.GetResource(resources[i]).ResourceName;

			if (i < resources.Count - 1) //skip comma on last resource for comma seperated
			{
				ResourceName += ", ";
			}
		}

		MainExport.SetValue(ResourceName);

        UpdateEventIcons();

        // The port button is hidden here, and nothing later in this method shows it again.
        PortButton.gameObject.SetActive(false);       

		// Hide entry if not peaceful
		if (cityDetails.Status != CityStatus.NORMAL
            ||GuildManager.Instance.GetHasEventEffect(WorldEventEffectsEnum.Unvisitable))
		{
			// Entry is hidden when the city is not NORMAL or the guild has the Unvisitable effect.
			// Only destroyed and revolting cities swap the icon name for a plain name with a
			// suffix.
			EnterCityButton.gameObject.SetActive(false);

            if (cityDetails.Status == CityStatus.DESTROYED)
            {
                CityNameText.SetText(cityDetails.CityNameDisplay + " (DESTROYED)");
            }
            else if (cityDetails.Status == CityStatus.REVOLTING)
            {
                CityNameText.SetText(cityDetails.CityNameDisplay + " (REVOLTING)");
            }

        }

        // This check runs last, so it overrides the visibility set above. With Close hidden, the
        // Cancel input remains a way to close.
        if (allowEntry == false)
        {
            EnterCityButton.gameObject.SetActive(false);
            PortButton.gameObject.SetActive(false);
            CloseButton.gameObject.SetActive(false);
        } 

    }

    public void OnPortButtonClicked()
    {
        PortView.ShowHide(true);
        // The port view is opened before it is filled with the city looked up by the stored
        // CityId.
        PortView.InitView(RealmSimManager.Instance.CitiesDictionary[CityId]);
    }
}
