/*
 * Overhead label for a dynamic travel destination. SetText only records the destination and
 * SetQuest sets a fixed subtitle. ShowFrame re-anchors the label 110 units above that destination,
 * then shows or hides the frame through its CanvasGroup alpha.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

public class DynamicDestinationOverheaderText : OverheadText
{
    [SerializeField] private TextMeshProUGUI SubTitle = null;

    public override void SetText(TravelDestinationObj td, Vector3 worldPos)
    {
        travelDest = td;
    }

    public void SetQuest(CachedQuest quest)
    {
		SubTitle.SetText("Point of interest");
    }

    public override void ShowFrame(bool vis)
	{
		if(travelDest != null)
		{
			WorldPos = travelDest.transform.position + new Vector3(0, 110);
		}
        Frame.GetComponent<CanvasGroup>().alpha = vis ? 1 : 0;
    }

	protected override void UpdateMissionTurnInIcons(string location)
	{

	}

	public override void LateUpdate()
	{
		base.LateUpdate();
	}
}
