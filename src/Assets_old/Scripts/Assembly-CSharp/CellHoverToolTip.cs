/*
 * Hover tooltip for a hex cell, resized to fit its name and description, that destroys itself when
 * combat ends.
 */
using TMPro;
using UnityEngine;

public class CellHoverToolTip : MonoBehaviour
{
	public TextMeshProUGUI NameText;

	public TextMeshProUGUI DescriptionText;

	[SerializeField]
	protected RectTransform mRectTransform;

	public MyHexagon Hex;

	public void OnEnable()
	{
		EventManager.Instance.OnCombatEnd += Instance_OnCombatEnd;
	}

	public void OnDisable()
	{
		EventManager.Instance.OnCombatEnd -= Instance_OnCombatEnd;
	}

	private void Instance_OnCombatEnd(EndOfCombatReason reason)
	{
		if (base.gameObject != null)
		{
			Object.Destroy(base.gameObject);
		}
	}

	public void SetText(string text, string desc)
	{
		NameText.SetText(text);
		DescriptionText.SetText(desc);
		// Width stays; height is both texts' preferred heights plus 25 padding, for example 60 +
		// 20 + 25 = 105.
		mRectTransform.sizeDelta = new Vector2(mRectTransform.sizeDelta.x, DescriptionText.preferredHeight + NameText.preferredHeight + 25f);
	}
}
