/*
 * Shows the active party character's plain-text origin description and grows the text rect to fit
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BioUI : MonoBehaviour
{
	public Text BackgroundText;

	private RectTransform textRect;

	public void UpdateText()
	{
		BaseClass currentlyActiveCharacter = PartyManager.Instance.GetCurrentlyActiveCharacter();
		BackgroundText.text = currentlyActiveCharacter.CharacterInfo.PlainTextOriginDescription;
		if (textRect == null)
		{
			textRect = BackgroundText.GetComponent<RectTransform>();
		}
		// Keeps the width and sets the height to the text's preferred height.
		textRect.sizeDelta = new Vector2(textRect.sizeDelta.x, BackgroundText.preferredHeight);
	}
}
