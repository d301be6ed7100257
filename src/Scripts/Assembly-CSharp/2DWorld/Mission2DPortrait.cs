/*
 * Grid list item showing a label and a value in two TextMeshPro fields, with an optional tooltip
 * set on the value field.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelAndValueButton : GridListItem {

	[SerializeField]
	private TMPro.TextMeshProUGUI Label;
	[SerializeField]
	private TMPro.TextMeshProUGUI Value;

	public void SetLabel(string txt) {
		Label.SetText(txt);
	}

	public void SetValue(string txt) {
		Value.SetText(txt);
	}

	public void SetLabelAndValue(string L, string V) {
		SetLabel(L);
		SetValue(V);
	}

	public void SetLabelAndValueAndTooltip(string L, string V, string T) {
		SetLabel(L);
		SetValue(V);
		SetToolTipText(T);
	}

	public void SetToolTipText(string txt) {
		// Needs a TextWithTooltip component on the Value object.
		Value.GetComponent<TextWithTooltip>().SetTooltip(txt);
	}
}
