/*
 * Once the quest and dialogue loader reports it is fully loaded, fades a black image from opaque
 * to transparent over two seconds with a sine ease-in, then destroys its own GameObject.
 */
using System.Collections;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTransition : MonoBehaviour
{
    private void Awake()
    {
        StartCoroutine(_doTransition());
    }

    private IEnumerator _doTransition()
    {
        while (!TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED)
        {
            yield return null;
        }

        var img = GetComponent<Image>();
        // Clicks pass through the fading image instead of being blocked by it.
        img.raycastTarget = false;
        FloatTween alphaTween = new FloatTween();

        alphaTween.Start(1f, 0f, 2f, ScaleFuncs.SineEaseIn);
        while (alphaTween.State == TweenState.Running)
        {
            alphaTween.Update(Time.deltaTime);
            img.color = new Color(0f, 0f, 0f, alphaTween.CurrentValue);

            yield return null;
        }

        Destroy(gameObject);
    }
}
