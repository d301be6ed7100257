/*
 * Asks the player to confirm travel to a map destination. SetTravelDestination stores the node and
 * adds Confirm, then "Show City Info" only for a CityStageObject, then Cancel. Each exit clears
 * the children of the TempTravelPathVisual object and destroys the popup. Only Confirm hands the
 * node to RealmSimManager.TravelToDestination.
 */
using UnityEngine;
using UnityEngine.InputSystem;
public class TravelConfirmPop : GenPop
{
    WorldMap mMap;

    [SerializeField]
    GameObject ButtonPrefab;

    public TravelDestinationObj DestinationNode { get; set; }
    public override void OnEnable()
    {
       
        ListOffset = 10;
        DoBlurring = false;

        AllowEscapeToCancel = true;

        base.OnEnable();
        
        mMap = WorldInfo.Instance.WorldMap;


        //Dynamic Dialogue
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.CONFIRM_TRAVEL_OVERWORLD, GuildManager.Instance.GetRandomPerson(true));
        // The confirm-travel dialogue is triggered with a random guild person and then played as
        // the popup opens.
        DynamicDialogueManager.Instance.PlayDialogue();
    }


    private void OnCityInfo()
    {
        //option to view city details

        GameObject TheWorldMapCanvas = GameObject.FindGameObjectWithTag("WorldMapCanvas");

        if(TheWorldMapCanvas != null)
        {
            // The cast is reached only through the button that SetTravelDestination adds for city
            // nodes. false is passed along with the city's UniqueId.
            TheWorldMapCanvas.GetComponent<WorldMapCanvasUi>().ShowTownHubScreenUi(((DestinationNode  as CityStageObject).UniqueId),false);
        }

        DestroyTempObjected();

        Destroy(gameObject);
    }

    public void SetTravelDestination(string text, TravelDestinationObj destinationNode)
    {
        DestinationNode = destinationNode;

        SetText(I2.Loc.ScriptLocalization.tio_ConfirmTravel, text);
        AddButton(I2.Loc.ScriptLocalization.tio_Confirm, OnTravelConfirmPress);

        if (DestinationNode is CityStageObject)
        {
            AddButton("Show City Info", OnCityInfo);
        }

            AddButton(I2.Loc.ScriptLocalization.tio_Cancel, OnCancelPressed);
    }

    /// <summary>
    /// Every child of the temporary path visual is destroyed, but the tagged parent object stays.
    /// </summary>
    private void DestroyTempObjected()
    {
        GameObject tempPathVisuals = GameObject.FindGameObjectWithTag("TempTravelPathVisual");

        if (tempPathVisuals != null)
        {
            foreach (Transform child in tempPathVisuals.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public override bool HandleInput(string action, HandledInputObject inputValue)
    {
        // Enter confirms travel before any action is examined, whatever action triggered this
        // call.
        if (Keyboard.current.enterKey.wasPressedThisFrame)
        {
            OnTravelConfirmPress();
            return true;
        }

        if (action == "Cancel" && inputValue.AsBool)
        {
            // OnEnable sets AllowEscapeToCancel to true, so a pressed Cancel closes the popup even
            // without a cancel button.
            if (CancelButton != null || AllowEscapeToCancel)
            {
                OnCancelPressed();
                return true;
            }
        }

        return base.HandleInput(action, inputValue);
    }

    public void OnCancelPressed()
    {
        DestroyTempObjected();

        Destroy(gameObject);
    }

    public void OnTravelConfirmPress()
    {
        DestroyTempObjected();

        RealmSimManager.Instance.TravelToDestination(DestinationNode);
        Destroy(gameObject);
    }
}
