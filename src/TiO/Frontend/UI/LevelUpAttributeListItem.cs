/*
 * One attribute row on the level-up screen. SetText fills the label, value and both tooltips for a
 * stat and remembers the stat and the screen. The add and undo buttons then pass that stat to the
 * screen, so SetText must run before either button is used.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CharacterEnums;

public class LevelUpAttributeListItem : SimpleListItem
{
    [SerializeField]
    private UiElementWithTooltip Tooltip1;

    [SerializeField]
    private UiElementWithTooltip Tooltip2;

    [SerializeField]
    private TextMeshProUGUI Value;

    [SerializeField]
    private Button UndoButton;

    private LevelUpScreen Screen;
    private CharacterStats Stat;

    private void OnEnable()
	{
        // Each time the row becomes active the undo button starts hidden, and it appears only
        // after a point is added.
        UndoButton.gameObject.SetActive(false);
    }

    public void SetText(string text, string value, CharacterStats stat, LevelUpScreen screen)
    {
        PlayerBaseClass playerBaseClass = screen.GetCurrentCharacter();
        string tooltip = playerBaseClass.GetAttributeDescriptionText(stat);

        // The character's primary and secondary stats get a star icon after the label.
        if (playerBaseClass.PrimaryStat == stat || playerBaseClass.SecondaryStat == stat)
        {
            text = text + " " + Utility.StarIcon;
        }

        Tooltip1.SetTooltip(tooltip);
        Tooltip2.SetTooltip(tooltip);
        Text.SetText(text);
        Value.SetText(value);

        Stat = stat;
        Screen = screen;
    }

    public void OnUndo()
    {
        UndoButton.gameObject.SetActive(false);
        Screen.UndoPointToAttribute(Stat);
    }

    public void OnAddPointButton()
    {
        // Points are added only while the screen reports points remaining.
        if (Screen.RemainingPoints() > 0)
        {
            UndoButton.gameObject.SetActive(true);
            Screen.AddPointToAttribute(Stat);
        }
    }
}
