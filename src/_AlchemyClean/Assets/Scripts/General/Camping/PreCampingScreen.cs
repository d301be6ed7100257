/*
 * Shows the prompt before camping. It fills the localized texts, binds the Cancel input, and shows
 * the remaining camps and the spot's security points, with a tooltip on how risk is computed from
 * adjacent tiles. Confirm fades out with ReadyToShowCamping as its callback, which starts the rest
 * through RestingManager and destroys this prompt; Cancel only destroys it. With no camps left,
 * the confirm button's parent is hidden.
 */
using I2.Loc;
using TIO;
using TMPro;
using UnityEngine;

public class PreCampingScreen : InputHandlerBase
{
    [SerializeField]
    private TextMeshProUGUI ConfirmText, CancelText, Header, Description;
    [SerializeField]
    private TextWithTooltip RemainingCamps;
    [SerializeField]
    private TioScrollRect ItemsScrollRect;

    public override void OnEnable()
    {
        base.OnEnable();

        Header.SetText(ScriptLocalization.tio_PreCampHeader);
        Description.SetText(ScriptLocalization.tio_PreCampDescription);
        ConfirmText.SetText(ScriptLocalization.tio_Confirm);
        CancelText.SetText(ScriptLocalization.tio_Cancel);

        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));

        var tooltip = "风险按以下方式计算：\n" +
            "+20% 对于未访问或未搜索过的相邻区块\n" +
            "+10% 对于其他相邻区块";

        var remainingCamps = PartyManager.Instance.GetNumTimesWeCanCamp();
        RestingManager.Instance.GetCampingLocationSpotSecurity(out var securityPoints);
        RemainingCamps.SetText(LocalizationManager.GetTranslation("tio_RemainingCamps", remainingCamps.ToString(), securityPoints.ToString()), tooltip);
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.CONSIDER_CAMPING, PartyManager.Instance.GetCurrentAliveParty()[0]);
        DynamicDialogueManager.Instance.PlayDialogue();

        if (remainingCamps == 0)
        {
            ConfirmText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Consumes only a pressed Cancel, returning true for it and false for a release or any other
    /// action.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        var known = false;
        if (!known && action == "Cancel")
        {
            if (inputValue.AsBool)
            {
                OnCancel();
                known = true;
            }
        }
        return known;
    }

    protected override void OnDisable()
    {

        CameraAnimManager.Instance.Effects.UnDoBlur();
        base.OnDisable();
    }
    public void OnConfirm()
    {
        Loader.Instance.FadeOut(ReadyToShowCamping);
    }

    void ReadyToShowCamping()
    {
        // The rest starts before OnCancel is reused to destroy the prompt.
        RestingManager.Instance.StartRest();
        OnCancel();
    }

    public void OnCancel()
    {
        Destroy(this.gameObject);
    }
}
