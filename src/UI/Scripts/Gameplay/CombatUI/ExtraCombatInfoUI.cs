/*
 * Shows a short combat info banner. Each non-empty SetText starts a coroutine that waits while
 * another message is animating, then shows the text, sizes the banner, holds it for about two
 * seconds and hides it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ExtraCombatInfoUI : MonoBehaviour
{
    [SerializeField] Animator Anim;
    [SerializeField] TextMeshProUGUI Text;
    [SerializeField] RectTransform Rect;

    float HideDelay;

    bool IsAnimating = false;

    public void SetText(string text)
    {
        // Empty strings are ignored, so no blank banner is shown.
        if (text != "")
        {
            StartCoroutine(HideInSeconds(text));
        }
    }

    private IEnumerator HideInSeconds(string text)
    {
        while (IsAnimating)
        {
            yield return null;
        }

        Anim.SetTrigger("Show");
        Text.SetText(text);
        // Width is the text width plus 70, with a minimum of 225: text 100 wide gives 225, and
        // text 300 wide gives 370.
        Rect.sizeDelta = new Vector2(Mathf.Max(225, Text.preferredWidth + 70), Rect.sizeDelta.y);
        HideDelay = 2;

        IsAnimating = true;

        while (HideDelay > 0)
        {
            HideDelay -= Time.deltaTime;
            yield return null;
        }

        Anim.SetTrigger("Hide");

        // Gives the hide animation 0.3 seconds before the next message can start.
        yield return new WaitForSeconds(.3f);

        IsAnimating = false;
    }

   
}
