/*
 * Shows a single enemy's stats panel. It starts invisible and waits until a character with a
 * portrait is assigned, then sets the portrait and elite badge and fades in. Hovering brings the
 * panel to the front, hides the other enemies' hover panels, outlines the enemy in red and shows
 * targeting UI, with full stats optional. Health is drawn as a blood fill over the icon, and
 * AnimateTargetInfo steps HitStatsTween to drive the target-info width, end cap and alpha.
 */
using TinyTween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EnemyStatsUI : PlayerStatsUI
{
    private static string DEFENSE_ICON = "<sprite name=\"defense\"></size>";
    private static string HIT_CHANCE_ICON = "<sprite name=\"chanceToHit\"></size>";

    [SerializeField]
    private TMPro.TextMeshProUGUI mChanceToHit;

    [SerializeField]
    private RectTransform mTargetInfoTransform;

    [SerializeField]
    private RectTransform mTargetInfoTransformEndCap;

    [SerializeField]
    private CanvasGroup Group;

    [SerializeField] Image EnemyIcon;
    [SerializeField] Image EliteIcon;

    /// <summary>
    /// Used as the blood fill's width and its full height.
    /// </summary>
    protected override float IconSize => 50;

    private FloatTween HitStatsTween = new FloatTween();

    public override void Awake()
    {
        base.Awake();
        // Kept at zero until _WaitForLoad has set the portrait and fades the panel in.
        Group.alpha = 0f;
        StartCoroutine(_WaitForLoad());
    }

    /// <summary>
    /// Overridden with an empty body and no base call, so clicking an enemy panel does nothing
    /// here.
    /// </summary>
    public override void OnClick()
    {
        
    }

    private System.Collections.IEnumerator _WaitForLoad()
    {
        // Polls once per frame until the character and its portrait are both assigned.
        while (mCharacter == null || mCharacter.PortraitImage == null)
        {
            yield return null;
        }
        // The character is expected to be a BaseEnemy; only the Elite variant shows the badge.
        EliteIcon.gameObject.SetActive((mCharacter as BaseEnemy).Variant == EnemyVariantType.Elite);
        EnemyIcon.overrideSprite = mCharacter.PortraitImage;
        
        while (Group.alpha < 1f)
        {
            // At 3 per second the fade from 0 to 1 takes about a third of a second.
            Group.alpha += 3f * Time.deltaTime;
            yield return null;
        }
    }

    public override void OnOver(bool showFullStats)
    {
        // Drawn last among its siblings, so the hovered panel sits on top.
        this.transform.SetAsLastSibling();
        foreach (BaseClass character2 in CombatEngineTIO.Instance.GetEnemies())
        {
            if (character2 != mCharacter)
            {
                PlayerStatsUI StatsUi2 = CombatEngineTIO.Instance.GetPlayerStatsUI(character2);
                // Enemies without a stats panel are skipped.
                if (StatsUi2 != null) StatsUi2.HoverStatsUi.gameObject.SetActive(false);
            }
        }

        IsHighlighted = true;
        mCharacter.StageObject.ShowOutline(true, Color.red);

        CombatEngineTIO.Instance.ShowTargettingUi(mCharacter);

        if (showFullStats)
        {
            // The highlight only shows while combat is not active.
            if (!CombatEngineTIO.Instance.IsCombatActive)
            {
                ShowHighlight();
            }

            if (showFullStats && !UseItemMode)
            {
                HoverStatsUi.gameObject.SetActive(true);
            }
        }
    }

    public override void SetHealthPercent(float percent)
    {
        float num = Mathf.Min(BAR_WIDTH - BAR_WIDTH * percent, (float)BAR_WIDTH);
        CharacterStatObject health = mCharacter.GetSubStat(CharacterEnums.CharacterSubStats.HP);

        // Fill height is IconSize times the missing share of HP, taken from the HP sub-stat:
        // Percent 0.3 gives 50 - 15 = 35, and full health gives 0. Min caps the height at 50.
        BloodFill.rectTransform.sizeDelta = new Vector2(IconSize, Mathf.Min(IconSize, IconSize - health.Percent * IconSize));
    }

    System.Collections.IEnumerator AnimateTargetInfo(bool show)
    {
        // Waits one frame before reading the tween state.
        yield return null;

        while (HitStatsTween.State == TinyTween.TweenState.Running)
        {
            HitStatsTween.Update(Time.deltaTime);
            mTargetInfoTransform.sizeDelta = new Vector2(HitStatsTween.CurrentValue, mTargetInfoTransform.sizeDelta.y);
            // Keeps the end cap on the panel's moving edge, 10 units inside it.
            mTargetInfoTransformEndCap.anchoredPosition = new Vector2(-mTargetInfoTransform.sizeDelta.x + 10f, -1f);
            // Alpha rises with width: width 50 gives 0, 100 gives 0.5 and 150 gives 1.
            Group.alpha = (mTargetInfoTransform.sizeDelta.x - 50f) * .01f;
            yield return null;
        }
    }
}
