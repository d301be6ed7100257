/*
 * Shows a popup for a newly applied dungeon time modifier, applies that modifier's immediate
 * effect to the party, then passes its icon to the dungeon time meter. SetTimeMod fills in the
 * text and icon and runs the effect. OnEnable blurs the camera, registers the Confirm input and
 * moves the popup under a new UI blocker; OnDisable reverses the blur and the reticle, clears the
 * meter's popup reference and plays the new-time-mod dialogue. The expand, confirm, send and exit
 * methods have no ordering of their own: they start tweens or move objects, and OnConfirmClick
 * fires the Animator's Exit trigger. Three coroutines tween MaskRect's width, MaskRect's height
 * and the popup's own vertical position.
 */
using System.Collections.Generic;
using System.Linq;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using ES2Types;

public class NewTimeModPop : InputHandlerBase
{
    [SerializeField]
    public TextMeshProUGUI NameText;
    [SerializeField]
    public TextMeshProUGUI DescriptionText;
    [SerializeField]
    public Button ConfirmButton;
    [SerializeField]
    public Image Icon;
    [SerializeField]
    public RectTransform MaskRect;
    [SerializeField]
    public RectTransform FrameRect;

    /// <summary>
    /// When true, OnEnable blurs the camera and OnDisable removes the blur, so the value must not
    /// change while the popup is open or the two calls stop pairing up.
    /// </summary>
    protected bool DoBlurring = true;

    /// <summary>
    /// DungeonTimeMeter and Mod are set only by SetTimeMod, so SendToTimeMeter must run after it.
    /// </summary>
    private DungeonTime DungeonTimeMeter;
    private TimePartyModifierCached Mod;

    /// <summary>
    /// Handles only Confirm presses that come from a controller and read true, and sends them down
    /// the same click path a mouse uses; every other case returns false, meaning not handled.
    /// </summary>
    public bool HandleInput(string action, HandledInputObject inputValue)
    {
        if (action == "Confirm" && TioInputManager.UsingController && inputValue.AsBool)
        {
            ConfirmButton.OnPointerClick(new PointerEventData(EventSystem.current));
            return true;
        }

        return false;
    }


    protected override void OnDisable()
    {
        if (DoBlurring)
        {
            CameraAnimManager.Instance.Effects.UnDoBlur();
        }

        EventManager.Instance.TriggerClosePrimaryPopup(this);
        base.OnDisable();
        TioInputManager.Instance.SetReticleVisible(true);
        // Drops the meter's reference to this popup once it closes.
        TioDungeons.Instance.MapManager.DungeonTime.TimeModPopup = null;

        // Add dialogue for New Time Mod
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.NEW_TIME_MOD, PartyManager.Instance.GetCurrentAliveParty(true, true)[0]);
        DynamicDialogueManager.Instance.PlayDialogue();        
    }

    /// <summary>
    /// Over half a second, collapses the mask to a height of 90 and slides the popup back to y 0
    /// while the Animator plays its exit.
    /// </summary>
    public void OnConfirmClick()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.TimeModPopupClose);
        GetComponent<Animator>().SetTrigger("Exit");
        StartCoroutine(_expandPopupHeight(90f, 0.5f));
        StartCoroutine(_repositionFrame(0f, 0.5f));
    }


    /// <summary>
    /// Shows the frame image behind the icon and hands that frame to the meter to animate. It then
    /// moves the popup's blocker parent under the Canvas-tagged object as its first child, which
    /// draws it behind that canvas's other children.
    /// </summary>
    public void SendToTimeMeter()
    {
        Icon.transform.parent.GetComponent<Image>().enabled = true;
        DungeonTimeMeter.AnimateInNewTimeMod(Icon.transform.parent, Mod);
        transform.parent.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        transform.parent.SetAsFirstSibling();
    }


    /// <summary>
    /// The parent is the UI blocker created in OnEnable, so destroying it destroys this popup as
    /// well.
    /// </summary>
    public void OnExit()
    {
        Destroy(transform.parent.gameObject);
    }


    public override void OnEnable()
    {
        base.OnEnable();

        if (DoBlurring)
        {
            CameraAnimManager.Instance.Effects.DoBlur();
        }
        FModSounds.Instance.PlayOneShot(FModEvents.TimeModPopupShow);
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        TioInputManager.Instance.SetReticleVisible(false);
        HasSoloFocus = true;
        // Because the canvas that the win roll is stored on is usually turned off when the win roll is queued, we need to move this pop to a new canvas.
        transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(false), false);
        EventManager.Instance.TriggerMakePrimaryPopupFocus(this);
    }


    /// <summary>
    /// Copies the template's PlainText onto the cached mod before the switch. Each special case may
    /// then overwrite that text or fill in {[PARAM1]}, so the stored mod and the displayed
    /// description end up with the same text.
    /// </summary>
    public void SetTimeMod(TimePartyModifierCached mod, DungeonTime dungeonTimeMeter, bool skipPopup = false)
    {
        Mod = mod;
        TimePartyModifier tmp = DynamicDataManager.Instance.GetTimeMod(mod.ModEnum);
        mod.PlainText = tmp.PlainText;
        DungeonTimeMeter = dungeonTimeMeter;

        NameText.SetText(tmp.Name);

        switch (mod.ModEnum)
        {
            case TimePartyModEnum.MISPLACED_PROVISIONS:
                // The candidates are stealable, purchasable consumables. The loop then removes any
                // that carry a Camp attribute and steps i back after each RemoveAt, so the item
                // shifted into that slot still gets checked: for [Camp item, B], i returns to 0
                // and B is tested.
                IList<Item> items = PartyManager.Instance.InventoryItems.Where(x => x.itemType == ItemType.Consumable && x.Purchasable && x.IsStealable).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].itemAttributes.Find(x => x.attributeName == "Camp") != null)
                    {
                        items.RemoveAt(i);
                        --i;
                    }
                }
                // When there is nothing to take, 50 gold is charged only if the guild holds at
                // least 50; otherwise nothing is lost.
                if (items.Count == 0)
                {
                    if (GuildManager.Instance.Gold >= 50)
                    {
                        mod.PlainText = "You lost 50" + Utility.CoinAbbrev + ".";
                        GuildManager.Instance.ModifyGold(-50, GuildManager.GoldOriginType.MiscIncome);
                    }
                    else
                    {
                        mod.PlainText = "Luckily, nothing of value was lost this time.";
                    }
                }
                else
                {
                    // With int arguments, Random.Range excludes its upper bound, so the index
                    // stays between 0 and Count-1.
                    Item i = items[Random.Range(0, items.Count)];
                    PartyManager.Instance.RemoveItemFromInventory(i, false);
                    mod.PlainText = mod.PlainText.Replace("{[PARAM1]}", i.DisplayName);
                }
                break;
            case TimePartyModEnum.MORTAL_REMINDER:
                // Sets the first living party member to one bleed-out pip, puts their first name
                // in the text and refreshes their stats UI.
                BaseClass bc = PartyManager.Instance.GetCurrentAliveParty(true, true)[0];
                bc.CurrentBleedOutPips = 1;
                mod.PlainText = mod.PlainText.Replace("{[PARAM1]}", bc.CharacterInfo.FirstName);
                CombatEngineTIO.Instance.UpdatePlayerStatsUI(bc);
                break;
        }

        DescriptionText.SetText(tmp.Description + "\n\n" + mod.PlainText);

        Sprite icon = Loader.Instance.LoadSpriteAsset("Art/UI/timeModIcons/" + tmp.Image + ".png", BundleEnum.UiArt);
        Icon.overrideSprite = icon;
    }


    /// <summary>
    /// The frame's height is the description's height plus 150. For example, a preferred height of
    /// 200 gives a frame of 350, a mask tweened to 430 and a popup moved to y 175.
    /// </summary>
    public void ExpandHeightOfPopup()
    {
        RectTransform rt = GetComponent<RectTransform>();
        float newHeight = DescriptionText.preferredHeight + 90 + 60;

        FrameRect.sizeDelta = new Vector2(FrameRect.sizeDelta.x, newHeight);

        StartCoroutine(_expandPopupHeight(newHeight + 80, 0.5f));
        StartCoroutine(_repositionFrame(newHeight * 0.5f, 0.5f));
    }


    /// <summary>
    /// The first width step opens the mask to 35 over half a second; ExpandWidthOfPopup2 then
    /// widens it to 315 in about a sixth of a second.
    /// </summary>
    public void ExpandWidthOfPopup1()
    {
        float newWidth = 35;

        StartCoroutine(_expandPopupWidth(newWidth, 0.5f));
    }


    public void ExpandWidthOfPopup2()
    {
        float newWidth = 315;

        StartCoroutine(_expandPopupWidth(newWidth, 0.16666f));
    }


    /// <summary>
    /// Each tween starts from the current value, so it picks up from wherever an earlier tween
    /// stopped. It updates once per frame and ends when the tween leaves Running.
    /// </summary>
    private System.Collections.IEnumerator _expandPopupWidth(float endSize, float time)
    {
        FloatTween fader = new FloatTween();
        fader.Start(MaskRect.sizeDelta.x, endSize, time, ScaleFuncs.Linear);

        while (fader.State == TweenState.Running)
        {
            fader.Update(Time.deltaTime);
            MaskRect.sizeDelta = new Vector2(fader.CurrentValue, MaskRect.sizeDelta.y);
            yield return null;
        }
    }


    private System.Collections.IEnumerator _expandPopupHeight(float endSize, float time)
    {
        FloatTween fader = new FloatTween();
        fader.Start(MaskRect.sizeDelta.y, endSize, time, ScaleFuncs.Linear);
        while (fader.State == TweenState.Running)
        {
            fader.Update(Time.deltaTime);
            MaskRect.sizeDelta = new Vector2(MaskRect.sizeDelta.x, fader.CurrentValue);
            yield return null;
        }
    }


    /// <summary>
    /// Uses SineEaseOut instead of Linear, so the popup slows as it nears its target y.
    /// </summary>
    private System.Collections.IEnumerator _repositionFrame(float endSize, float time)
    {
        RectTransform rt = GetComponent<RectTransform>();
        FloatTween fader = new FloatTween();
        fader.Start(rt.anchoredPosition.y, endSize, time, ScaleFuncs.SineEaseOut);
        while (fader.State == TweenState.Running)
        {
            fader.Update(Time.deltaTime);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, fader.CurrentValue);
            yield return null;
        }
    }
}
