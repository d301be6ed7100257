/*
 * A shrine choice button: clicking removes the reaction objects, plays the click sound and hands
 * its option and ForceCloseOnPress flag to ShrineUi.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class ShrineTextChoice : ScriptedEventTextChoice, IPointerEnterHandler, IPointerExitHandler
{

    public ShrineDataObject.ShrineOption OptionData;
    public ShrineUi UiRef;
    public bool ForceCloseOnPress = false;
    
    public override void OnClicked(bool used)
    {
        this.DestroyReactionObjects();
        FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);

        this.UiRef.HandleOptionSelection(this.OptionData, this.ForceCloseOnPress);
    }
}
