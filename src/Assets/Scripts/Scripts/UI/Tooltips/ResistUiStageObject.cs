/*
 * In Awake, hands the inspector-set name and description to the ShowTooltip base as a new Item.
 */
using UnityEngine;

public class ResistUiStageObject : ShowTooltip
{
    private Item mToolTipInfo = new Item();
    public string ToolTipName = "Placeholder";
    public string ToolTipDesc = "Placeholder";

    public void Awake()
    {
        mToolTipInfo.itemName = ToolTipName;
        mToolTipInfo.itemDesc = ToolTipDesc;
        SetToolTipItemInfo(mToolTipInfo);
    }
}
