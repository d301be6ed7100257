/*
 * Bounty board popup: lists a city's bounty notices in a scroll rect and shows the details of
 * whichever notice is hovered. While enabled it takes sole input focus, blurs the camera, shows
 * accept and close hints and triggers board dialogue; disabling plays the close sound and removes
 * the blur. SetCity must be called to fill the list, and each BountyNotice calls back into
 * SetCurrentBounty on hover, exit and accept. Cancel input that the scroll rect does not use
 * destroys the whole popup.
 */
using DarkTonic.MasterAudio;
using Globals;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BountyView : InputHandlerBase
{
    [SerializeField] private TextMeshProUGUI Difficulty;
    [SerializeField] private TextMeshProUGUI Details;
    [SerializeField] private TextMeshProUGUI Description;
    [SerializeField] private TextMeshProUGUI Objectives;
    [SerializeField] private TextMeshProUGUI ObjectivesLabel;
    [SerializeField] private TextMeshProUGUI Rewards;
    public GameObject BountyNoticePrefab;

    public CityDetails City;

    /// <summary>
    /// Tracks every notice row created by SetCity.
    /// </summary>
    private List<GameObject> BountyObjects = new List<GameObject>();
    [SerializeField] private TioScrollRect Tsr;


    public override void OnEnable()
    {
        base.OnEnable();
        // Starts with an empty details panel until a notice is hovered.
        SetCurrentBounty(null);
        HasSoloFocus = true;

        TioInputManager.Instance.SetReticleVisible(true);
        // All three actions go to the same HandleInput, which passes them to the scroll rect
        // first.
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));

        CameraAnimManager.Instance.Effects.DoBlur();

        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Confirm", ScriptLocalization.tio_Accept));
        Hints.Add(new HintObject("Cancel", ScriptLocalization.tio_Close));
        UpdateHints();

        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.BOUNTY_BOARD, GuildManager.Instance.GetRandomPerson(true));
        DynamicDialogueManager.Instance.PlayDialogue();

    }

    protected override void OnDisable()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ClosePopup);
        CameraAnimManager.Instance.Effects.UnDoBlur();
        base.OnDisable();
    }

    public void SetCity(CityDetails city)
    {
        City = city;

        foreach (var bounty in City.BountyBoardNotices)
        {
            // A fresh cached bounty is built for each board entry, and the notice keeps the
            // original entry so it can later remove it from the board.
            var b = Instantiate(BountyNoticePrefab, Vector3.zero, Quaternion.identity);
            var notice = b.GetComponent<BountyNotice>();
            notice.SetBounty(bounty.CreateCachedBounty(city), this);
            // worldPositionStays false keeps the prefab's local layout under the scroll content
            // instead of its world position at the origin.
            b.transform.SetParent(Tsr.content, false);
            BountyObjects.Add(b);
        }
    }

    public void SetCurrentBounty(CachedBounty bounty)
    {
        // Null clears every field, including the "Objective" label, so no stale bounty remains
        // visible.
        if (bounty == null)
        {
            Difficulty.SetText("");
            Details.SetText("");
            Description.SetText("");
            Objectives.SetText("");
            Rewards.SetText("");
            ObjectivesLabel.SetText("");
        }
        else
        {
            ObjectivesLabel.SetText("Objective");
            Difficulty.SetText(Utility.GetDifficultySkulls(bounty.Difficulty, true));
            string title = "";

            // A city association takes precedence, and the house is shown only when there is no
            // city.
            if (bounty.CityAssociatedWithQuest != null)
                title += $"{Utility.ReputationIcon} {bounty.CityAssociatedWithQuest.CityNameDisplay}";
            else if (bounty.HouseAssociatedWithQuest != null)
                title += $"{Utility.ReputationIcon} {bounty.HouseAssociatedWithQuest.HouseNameDisplay}";

            title += $"  {Utility.TimeCostIcon} {bounty.Bounty.DaysBeforeExpiring}";
            Details.SetText(ScriptedSceneUiPanel.ParseText(title, bounty));
            Description.SetText(ScriptedSceneUiPanel.ParseText(bounty.Description, bounty) + "\n");
            // The "[goal]" token becomes the goal count, so "Slay [goal] wolves" with GoalAmount 5
            // reads "Slay 5 wolves".
            Objectives.SetText(bounty.Bounty.ShortDescription.Replace("[goal]", bounty.Bounty.GoalAmount.ToString()));
            Rewards.SetText(Utility.CoinAbbrev + bounty.Rewards.goldReward + "  " + Utility.RenownIcon + bounty.Rewards.xpReward);
        }

        // Rebuilds the layout at once so the panel resizes to the new text in this frame instead
        // of a later one.
        LayoutRebuilder.ForceRebuildLayoutImmediate(Description.transform.parent.GetComponent<RectTransform>());
    }

    public void CloseButtonX()
    {
        Destroy(gameObject);
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        // The scroll rect gets first claim on every action; only unused input falls through.
        bool handled = Tsr.HandleInput(action, inputValue);
        if (!handled)
        {
            // Only the press of Cancel closes the view, and destroying the object runs OnDisable,
            // which removes the blur.
            if (action == "Cancel" && inputValue.AsBool)
            {
                CloseButtonX();
            }
        }
        // Reports only whether the scroll rect used the input, so a Cancel that closed the popup
        // still returns false.
        return handled;
    }
}
