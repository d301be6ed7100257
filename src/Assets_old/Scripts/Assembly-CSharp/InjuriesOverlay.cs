/*
 * Fades in a panel that lists a character's injury labels, one per line, and fades it out again on
 * request. ShowInjuries positions the panel, sets its text and height, then swaps the running fade
 * coroutine. Start must run first, because it finds the panel and text and starts fully
 * transparent.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InjuriesOverlay : MonoBehaviour
{
	private CanvasGroup mCanvasGroup;

	private TextMeshProUGUI mText;

	private Transform mPanel;

	private void Start()
	{
		mCanvasGroup = GetComponent<CanvasGroup>();
		mPanel = base.transform.Find("Panel");
		mText = mPanel.Find("AllText").gameObject.GetComponent<TextMeshProUGUI>();
		mCanvasGroup.alpha = 0f;
	}

	public void ShowInjuries(BaseClass character, float yPos)
	{
		// Keeps x, places the overlay 70 units above the given y and sets z to 0.
		base.transform.position = new Vector3(base.transform.position.x, yPos + 70f, 0f);
		IList<BodyPartInjuryTier> injuries = character.GetInjuries();
		// At least one line is counted, so the empty case still fits "NO INJURIES".
		int num = Mathf.Max(1, injuries.Count);
		string text = "";
		if (injuries.Count == 0)
		{
			text = "NO INJURIES";
		}
		else
		{
			for (int i = 0; i < injuries.Count; i++)
			{
				BodyPartInjuryTier bodyPartInjuryTier = injuries[i];
				text += bodyPartInjuryTier.InjuryLabel;
				// A newline goes between labels but not after the last one.
				if (i != injuries.Count - 1)
				{
					text += "\n";
				}
			}
		}
		mText.SetText(text);
		RectTransform rectTransform = base.transform.Find("Panel").GetComponent<Image>().rectTransform;
		// Height is 52 plus 20 per line; for example, 3 injuries give 112 and none gives 72.
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 52 + num * 20);
		// The coroutines are started by name, so they can be stopped by name; this stops a
		// fade-out that is still running before fading in.
		StopCoroutine("FadeOut");
		StartCoroutine("FadeIn");
	}

	public void HideInjuries()
	{
		StopCoroutine("FadeIn");
		StartCoroutine("FadeOut");
	}

	private IEnumerator FadeIn()
	{
		float time = 0.2f;
		while (mCanvasGroup.alpha < 1f)
		{
			// Alpha rises by deltaTime / 0.2 each frame, so a fade from zero takes about 0.2
			// seconds, and the value is clamped to 1 at the end.
			mCanvasGroup.alpha += Time.deltaTime / time;
			yield return null;
		}
		mCanvasGroup.alpha = 1f;
	}

	private IEnumerator FadeOut()
	{
		float time = 0.2f;
		while (mCanvasGroup.alpha > 0f)
		{
			mCanvasGroup.alpha -= Time.deltaTime / time;
			yield return null;
		}
		mCanvasGroup.alpha = 0f;
	}
}
