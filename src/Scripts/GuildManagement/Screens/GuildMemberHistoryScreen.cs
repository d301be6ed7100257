/*
 * Shows one guild member in a list with level, name and status, and passes that member to the
 * owning GuildMemberHistoryScreen when the row is selected or highlighted.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildHistoryMemberListItem : GridListItem
{
    private BaseClass Character;
    [SerializeField] private CharacterLevelObject Level;
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI Status;
    [SerializeField] private GameObject BG;
    
    public GuildMemberHistoryScreen Screen;


    public void SetBGVisibility(bool active)
    {
        BG.SetActive(active);
    }

    public void SetCharacter(BaseClass character)
    {
        Character = character;
        Level.SetLevel(Character.CurrentCharacterLevel);
        Name.SetText(Character.CharacterInfo.FirstLastName);

        string status = "";
        // Dead members read Deceased, and members available for duty read rested or available; all
        // others read unavailable. Each available case also adds a tooltip component to the status
        // text.
        if (!Character.IsAlive)
        {
            status = ScriptLocalization.tio_Deceased;
        }
        else if (Character.IsAvailableForDuty())
        {
            if(character.AreWeRested(false))
            {
                status = LocalizationManager.GetTranslation("tio_RestedState");
                Status.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip("+25% XP and +5% PWR");
            }
            else
            {
                status = ScriptLocalization.tio_Available;

                // For an available but unrested member, the tooltip mentions injuries if there are
                // any, and otherwise the days left until the member is rested.
                if (character.GetInjuries().Count> 0)
                {
                    Status.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip("Needs to heal from " + character.CharacterInfo.pronounObjective + " injuries at an infirmary");
                }
                else
                {
                    Status.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip( character.DaysUntilRested + " days until " + character.CharacterInfo.pronounSingular + " is rested");
                }
            }
        }
        else
        {
            status = ScriptLocalization.tio_Unavailable;
        }
        Status.SetText(status);
    }

    public override void OnSelect()
    {
        base.OnSelect();
        Screen.SetCharacter(Character);

    }

    /// <summary>
    /// Highlighting also updates the screen, so the detail view follows focus during navigation. It
    /// reacts only when the row becomes highlighted and a Screen is assigned.
    /// </summary>
    public override void SetHighlight(bool visible, bool updateFocusPos)
    {
        base.SetHighlight(visible, updateFocusPos);
    
        if (visible && Screen!=null)
            Screen.SetCharacter(Character);
    }
}
