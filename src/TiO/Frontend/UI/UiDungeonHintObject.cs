/*
 * Dungeon input hint that shows a matching icon and tooltip for scouting, moving, the map legend
 * or camping. SetHint hides all icons and the counter, turns on the one for the given input, then
 * hands over to the base SetHint. Hovering dims the image for the camping and legend hints, and
 * clicking them opens the pre-camping popup or toggles the legend.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiDungeonHintObject : UiHintObject
{
    [SerializeField]
    private GameObject ScoutIcon;

    [SerializeField]
    private GameObject MoveIcon;

    [SerializeField]
    private GameObject CampIcon;

    [SerializeField]
    private GameObject LegendIcon;

    [SerializeField]
    private TextMeshProUGUI Number;

    [SerializeField]
    private UiElementWithTooltip Tooltip;

    public override void MouseOverLogic()
    {
        base.MouseOverLogic();

        // Only the camping and legend hints tint on hover; the base call still raises the hover
        // event for every input.
        if (Input == "Begin Camping")
        {
            Image.color = new Color(0.75f, 0.75f, 0.75f);
            CampIcon.GetComponent<Image>().color = new Color(0.75f, 0.75f, 0.75f);
        }
        else if (Input == "Show Legend")
        {
            Image.color = new Color(0.75f, 0.75f, 0.75f);
            CampIcon.GetComponent<Image>().color = new Color(0.75f, 0.75f, 0.75f);
        }
    }

    public override void MouseExitLogic()
    {
        base.MouseExitLogic();

        if (Input == "Begin Camping")
        {
            Image.color = Color.white;
            CampIcon.GetComponent<Image>().color = Color.white;
        }
        else if (Input == "Show Legend")
        {
            Image.color = Color.white;
            CampIcon.GetComponent<Image>().color = Color.white;
        }
    }

    public override void MouseClickLogic()
    {
        base.MouseClickLogic();

        if (Input == "Begin Camping")
        {
            RestingManager.Instance.ShowPreCampingPopup();
        }
        else if (Input == "Show Legend")
        {
            TioDungeons.Instance.ToggleLegend();
        }
    }

    public override void SetHint(string input, string text, TextAlignment alignment)
    {
        // All icons and the counter are reset first, so a reused hint shows only the icon for its
        // new input.
        ScoutIcon.SetActive(false);
        MoveIcon.SetActive(false);
        CampIcon.SetActive(false);
        LegendIcon.SetActive(false);
        Number.gameObject.SetActive(false);

        if (input == "ScoutDungeon")
        {
            // The scouting tooltip includes the current scouting distance from guild upgrades and
            // the time-cost icon.
            Tooltip.SetTooltip("侦查前方的 " + GuildManager.Instance.Upgrades.GetScoutingDistance() + " 个地块,揭示可能的事件.此外,如果通过了感知检定,揭露陷阱和隐藏内容.消耗" + Utility.TimeCostIcon + "1 每地块 (最高消耗 3).");

            ScoutIcon.SetActive(true);
        }
        else if (input == "Confirm")
        {
            Tooltip.SetTooltip("移动到任何可用的地块.");

            MoveIcon.SetActive(true);
        }
        else if (input == "Show Legend")
        {
            Tooltip.SetTooltip("切换地图图例");

            LegendIcon.SetActive(true);
        }
        else if (input == "Begin Camping")
        {
            Tooltip.SetTooltip("扎营恢复健康并燃烧香料以获得各种增益");

            Number.gameObject.SetActive(true);
            // The counter shows how many more times the party can camp. It is read only when
            // SetHint runs, for example after a rebind.
            Number.SetText(PartyManager.Instance.GetNumTimesWeCanCamp().ToString());

            CampIcon.SetActive(true);
        }

        // Called last because the base may destroy this object when the action has neither an icon
        // nor a keyboard binding.
        base.SetHint(input, text, alignment);
    }

    /// <summary>
    /// Empty override, so the base class's left, right or center repositioning of the image and
    /// text never runs for dungeon hints.
    /// </summary>
    protected override void UpdateTextPosition(TextAlignment alignment)
	{

	}
}
