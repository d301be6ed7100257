/*
 * One row in the mentor list. Both highlighting and selecting a row show its character in the
 * owning GuildMentorSelectorScreen, so moving through the list previews each candidate.
 */
using UnityEngine;
using TMPro;

public class GuildMentorMemberListItem : GridListItem
{
    BaseClass Character; 
    [SerializeField] private TextMeshProUGUI Name;
    
    [SerializeField] private GameObject BG;
    public GuildMentorSelectorScreen Screen;

    public void SetBGVisibility(bool active)
    {
        BG.SetActive(active);
    }

    public void SetCharacter(BaseClass character)
    {
        Character = character;
        Name.SetText(Character.CharacterInfo.FirstLastName);
       }

    public override void OnSelect()
    {
        base.OnSelect();
        Screen.SetCharacter(Character);
    }

    public override void SetHighlight(bool visible, bool updateFocusPos)
    {
        base.SetHighlight(visible, updateFocusPos);
        // Only a newly highlighted row updates the preview. Losing the highlight leaves the
        // preview unchanged.
        if(visible && Screen != null)
        {
            Screen.SetCharacter(Character);

        }
    }
}
