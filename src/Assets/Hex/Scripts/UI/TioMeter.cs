/*
 * Draws a horizontal bar with a label. One SetFillPercent sizes the fill at once and hides the
 * overlay strip. The other draws the old fill, waits the delay, then grows an overlay strip from
 * the fill's right edge over 0.7 seconds with a sound, and keeps isAnimating true until the tween
 * stops.
 */
using System.Collections;
using TinyTween;
using UnityEngine;

public class TioMeter : MonoBehaviour
{
    [SerializeField] TMPro.TextMeshProUGUI Text;

    [SerializeField] RectTransform Fill;
    [SerializeField] RectTransform Rect;
    [SerializeField] Animator Anim;
    [SerializeField] RectTransform FillAnim;
    public bool isAnimating;
    public FloatTween tween = new FloatTween();

    public void SetFillPercent(string text, float percent)
    {
        percent = Mathf.Min(1, percent);

        Text.SetText(text);

        // A zero width, as with stretched anchors, falls back to the parent's width.
        float width = Rect.sizeDelta.x == 0 ? Rect.parent.GetComponent<RectTransform>().sizeDelta.x : Rect.sizeDelta.x;

        // The fill spans the width minus 8 at a fixed height of 18, so a width of 208 at 0.5 gives
        // 100.
        Fill.sizeDelta = new Vector2(Mathf.Round((width - 8) * percent), 18);
        FillAnim.gameObject.SetActive(false);
    }

	public void SetFillPercent(string text, float oldPercent, float percent, float delay)
	{
        isAnimating = true;
        percent = Mathf.Max(0, Mathf.Min(1, percent));
        oldPercent = Mathf.Max(0, Mathf.Min(1, oldPercent));
		Text.SetText(text);

        float width = Rect.sizeDelta.x == 0 ? Rect.parent.GetComponent<RectTransform>().sizeDelta.x : Rect.sizeDelta.x;

        Fill.sizeDelta = new Vector2(Mathf.Round((width - 8) * oldPercent), 18);

		FillAnim.anchoredPosition = new Vector2(Fill.anchoredPosition.x + Fill.sizeDelta.x, Fill.anchoredPosition.y);
        FillAnim.sizeDelta = new Vector2(0, FillAnim.sizeDelta.y);

        // The strip's target width is the gained share: with a width of 208 going from 0.25 to
        // 0.75, the fill starts at 50 and the strip grows to 100.
        StartCoroutine(_animate(Mathf.Round((width - 8) * (percent - oldPercent)),delay));
	}

    IEnumerator _animate(float animAmountX, float delay)
    {
        yield return new WaitForSeconds(delay);
        Anim.enabled = true;
        tween = new FloatTween();
        tween.Start(0, animAmountX, 0.7f, ScaleFuncs.Linear);
        FModSounds.Instance.PlayOneShot(FModEvents.XpBarFill);
		while (tween.State == TweenState.Running)
        {
            // use the value:
            tween.Update(Time.deltaTime);
            FillAnim.sizeDelta = new Vector2(tween.CurrentValue, FillAnim.sizeDelta.y);
			yield return null;
        }
        isAnimating = false;
    }
}
