using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TioTabs : MonoBehaviour
{
	/// <summary>
	/// -1 means no tab is selected, so Awake hides every "Selected" marker.
	/// </summary>
	int CurTab = -1;
	[SerializeField]
	private UiHintObject LeftHint = null, RightHint = null;
	public void Awake()
	{
		LeftHint.SetHint("PrevTab");
		RightHint.SetHint("NextTab");
		var buttons = transform.GetComponentsInChildren<Button>();
		for (int i = 0; i < buttons.Length; i++)
		{
			if (CurTab != i)
				buttons[i].transform.Find("Selected").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// This is called from the Tab buttons so we can configure the state of the tab buttons
	/// </summary>
	public void SetTabSelected(int index)
	{
		// The index follows the button order returned by GetComponentsInChildren.
		CurTab = index;
		// Only show the one selected
		var buttons = transform.GetComponentsInChildren<Button>();
		for (int i = 0; i < buttons.Length; i++)
		{
			if (i != index)
				buttons[i].transform.Find("Selected").gameObject.SetActive(false);
			else
				buttons[i].transform.Find("Selected").gameObject.SetActive(true);
		}
	}
}
