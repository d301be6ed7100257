/*
 * Drives one slot of the combat turn order row: either a combatant's portrait with a health bar
 * and status icons, or a round divider. The owning row moves it with PositionSlot, which tweens
 * its x over 0.4 s. It highlights it with SetHighlighted, which tweens its y down 5 units, and
 * both tweens are coroutines stepped by Time.deltaTime. While enabled, the slot resizes its bar on
 * HP change events for its own Character. Hovering forwards to the character's player stats panel
 * when one exists; otherwise it outlines the character on stage and shows the targeting UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TinyTween;
using TMPro;

public enum TurnOrderIconEnum
{ 
    None, 
    ChannelAlly, 
    ChannelEnemy, 
    GoodGuy, 
    BadGuy, 
    Wait 
}

public class TurnOrderSlotUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image Portrait;
    [SerializeField] private TioPortraits TioPortrait;
    [SerializeField] private Animator Anim;
    [SerializeField] private RectTransform Rect;

    [SerializeField] private Image IconSelected;
    [SerializeField] private Image IconChannelAlly;
    [SerializeField] private Image IconChannelEnemy;

    [SerializeField] private Image IconGoodGuy;
    [SerializeField] private Image IconBadGuy;
    [SerializeField] private Image IconOffensive;
    [SerializeField] private Image IconDefensive;

    [SerializeField] private Image IconWait;


    [SerializeField] private RectTransform Health;

    [SerializeField] private Image EliteIcon;

    [SerializeField] private TextMeshProUGUI ClassIcon;

    public BaseClass Character;
    /// <summary>
    /// Set by SetAsRoundDiv. Divider slots keep a null Character, which the row uses to give them
    /// the narrower width.
    /// </summary>
    public bool IsEndOfRoundDiv = false;

    TinyTween.FloatTween Tween = new TinyTween.FloatTween();
    TinyTween.FloatTween HighlightTween = new TinyTween.FloatTween();
    /// <summary>
    /// Holds the last requested highlight state, so the lift tween restarts only when the state
    /// actually changes.
    /// </summary>
    private bool IsHighlighted = false;

    public void SetAsRoundDiv(bool playIntro)
    {
        if (playIntro)
        {
            Anim.Play("Intro");
        }
        else
        {
            Anim.Play("Idle");
        }

        IsEndOfRoundDiv = true;
    }

    public void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so disabled or destroyed slots stop receiving
        // HP events.
        EventManager.Instance.OnBaseClassHpChanged += Instance_OnBaseClassHpChanged;
    }

    private void Instance_OnBaseClassHpChanged(BaseClass character, float percentHpRemaining)
    {
        if (character == Character)
        {
            // The bar is 50 units wide at full health and 8 tall; e.g. 0.4 remaining gives 20.
            Health.sizeDelta = new Vector2(50 * percentHpRemaining, 8f);
        }
    }

    public void OnDisable()
    {
        EventManager.Instance.OnBaseClassHpChanged -= Instance_OnBaseClassHpChanged;
    }

    public void SetCharacter(BaseClass bc, TurnOrderIconEnum icon, bool playIntro, string animOverride)
    {
        Character = bc;

        // Good guys with a portrait sprite use it as an override and hide the class glyph and
        // TioPortrait. Without one, they show the class icon text and TioPortrait instead. Enemies
        // show their portrait sprite, plus the elite badge when their variant is Elite, and must
        // be BaseEnemy for that cast.
        if (bc.IsGoodGuy)
        {
            if (bc.PortraitImage != null)
            {
                ClassIcon.gameObject.SetActive(false);
                TioPortrait.gameObject.SetActive(false);

                Portrait.overrideSprite = bc.PortraitImage;
                Portrait.overrideSprite.texture.filterMode = FilterMode.Point;
            } 
            else
            {
                ClassIcon.SetText(Character.ClassIcon);
                Portrait.gameObject.SetActive(false);
                TioPortrait.SetCharacter(bc);
            }

            EliteIcon.gameObject.SetActive(false);
        }
        else
        {
            EliteIcon.gameObject.SetActive((bc as BaseEnemy).Variant == EnemyVariantType.Elite);
            ClassIcon.gameObject.SetActive(false);
            TioPortrait.gameObject.SetActive(false);
            Portrait.sprite = bc.PortraitImage;
            Portrait.sprite.texture.filterMode = FilterMode.Point;
        }

        Health.sizeDelta = new Vector2(50 * bc.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP), 8f);

        // Play the intro when new!

        if (animOverride != "")
        {
            // An explicit animation name wins over the intro flag; e.g. channeling entries pass
            // ChannelIntro.
            Anim.Play(animOverride);
        }
        else if (playIntro)
        {
            Anim.Play("Intro");
        }
        else
        {
            Anim.Play("Idle");
        }

        SetIcon(icon);
    }

    public void SetIcon(TurnOrderIconEnum icon)
    {
        // Icons are only switched on here, except Wait, which also hides the good-guy icon. None
        // and unlisted values change nothing, so icons from earlier calls stay active.
        switch(icon)
        {
            case TurnOrderIconEnum.ChannelAlly:
                {
                    IconChannelAlly.gameObject.SetActive(true);
                    break;
                }
            case TurnOrderIconEnum.ChannelEnemy:
                {
                    IconChannelEnemy.gameObject.SetActive(true);
                    break;
                }
            case TurnOrderIconEnum.GoodGuy:
                {
                    IconGoodGuy.gameObject.SetActive(true);
                    break;
                }
            case TurnOrderIconEnum.BadGuy:
                {
                    IconBadGuy.gameObject.SetActive(true);
                    break;
                }
            case TurnOrderIconEnum.Wait:
                {
                    IconGoodGuy.gameObject.SetActive(false);
                    IconWait.gameObject.SetActive(true);
                    break;
                }
        }
    }

    public void PlayExitAnim()
    {
        Anim.Play("DropOff");
    }

    public void SetSelected(bool vis)
    {
        IconSelected.gameObject.SetActive(vis);
    }

    public void SetHighlighted(bool vis, bool isDefensive)
    {
        if(IsHighlighted != vis)
            StartCoroutine(_tweenHighlighted(vis));

        IsHighlighted = vis;

        // The two role icons are exclusive: the unused one is hidden and the matching one follows
        // vis.
        if (isDefensive)
        {
            IconOffensive.gameObject.SetActive(false);
            IconDefensive.gameObject.SetActive(vis);
        }
        else
        {
            IconDefensive.gameObject.SetActive(false);
            IconOffensive.gameObject.SetActive(vis);
        }
    }

    IEnumerator _tweenHighlighted(bool vis)
    {
        // The tween starts from the current y, so a reversal mid-tween continues smoothly. The
        // slot sits 5 units lower while highlighted.
        HighlightTween.Start(Rect.anchoredPosition.y, vis ? -5 : 0, 0.1f, TinyTween.ScaleFuncs.QuadraticEaseOut);
        while (HighlightTween.State == TinyTween.TweenState.Running)
        {
            HighlightTween.Update(Time.deltaTime);
            Rect.anchoredPosition = new Vector2(Rect.anchoredPosition.x, HighlightTween.CurrentValue);
            yield return null;
        }
    }

    public void PositionSlot(float position)
    {
        // A highlight coroutine that is still looping reads this field, so on its next frame it
        // steps this new instance instead of its own.
        HighlightTween = new TinyTween.FloatTween();
        // A running move is retargeted from its current value instead of starting a second
        // coroutine, so repeated calls within 0.4 s don't fight over the position.
        if (Tween.State == TinyTween.TweenState.Running)
        {
            Tween.Start(Tween.CurrentValue, position, 0.4f, TinyTween.ScaleFuncs.QuadraticEaseOut);
        } else

        {
            StartCoroutine(_tweenToPos(position));
        }

        // If wasn't waiting, but is now:
        if(Character != null)
        {
            // A character that has gained a BuffWait since the slot was made switches to the Wait
            // icon here; this path only ever sets that icon.
            if (Character.CurrentBuffs.Find((f) => f is BuffWait) != null)
            {
                SetIcon(TurnOrderIconEnum.Wait);
            }
        }
    }

    IEnumerator _tweenToPos(float position)
    {
        Tween.Start(Rect.anchoredPosition.x, position, 0.4f, TinyTween.ScaleFuncs.QuadraticEaseOut);
        while (Tween.State == TinyTween.TweenState.Running) 
        {
            Tween.Update(Time.deltaTime);
            // Y is forced to 0 every frame, which cancels any highlight offset while the slot
            // moves.
            Rect.anchoredPosition = new Vector2(Tween.CurrentValue, 0);
            yield return null;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Round divider slots have a null Character, so when no stats panel is found they skip the
        // outline and targeting.
        PlayerStatsUI playerStatsUI = CombatEngineTIO.Instance.GetPlayerStatsUI(Character);
        if (playerStatsUI != null)
        {
            playerStatsUI.OnOver();
        }
        else
        {
            if(Character != null)
            {
                Character.StageObject.ShowOutline(true);
                CombatEngineTIO.Instance.ShowTargettingUi(Character);
            }
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        PlayerStatsUI playerStatsUI = CombatEngineTIO.Instance.GetPlayerStatsUI(Character);
        if (playerStatsUI != null)
        {
            playerStatsUI.OnOff(false);
        }
        else
        {
            if (Character != null)
            {
                Character.StageObject.ShowOutline(false);
                CombatEngineTIO.Instance.ShowTargettingUi(null);
            }
        }
    }
}
