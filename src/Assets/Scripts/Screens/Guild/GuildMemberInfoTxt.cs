/*
 * Shows one character row in a party or recruit list: name, level, class, portrait and a hover
 * highlight. SetCharacter fills the row and decides whether the add and remove buttons may show.
 * TogglePartyMemberActive adds or removes the character from the formation of the
 * NewMissionPartySelectScreen found four parents up. For rows built as non-members, a click
 * instead opens recruit details on the RecruitPartyMemberScreen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Globals;
using I2.Loc;

public class GuildMemberInfoTxt : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Level;
    public TextMeshProUGUI ClassName;
    public Button AddBtn;
    public Button SubtractBtn;
    public Image PlayerIcon;
    public Image Highlight;
    public BaseClass Character { get; private set; }
    public bool IsAlreadyGuildMember = true;

    public void Awake()
    {
        Highlight.gameObject.SetActive(false);
    }

    public void SetCharacter(BaseClass character)
    {
        // Rows built through this overload count as existing guild members.
        SetCharacter(character, true);
    }

    public void SetCharacter(BaseClass character, bool alreadyGuildMember)
    {
        IsAlreadyGuildMember = alreadyGuildMember;
        Character = character;
        // A character the Battlemaster is busy teaching a trait is unavailable: it gets the " (X)"
        // suffix and loses its buttons.
        bool available = !GuildManager.Instance.GuildCouncil.Battlemaster.IsLearningTrait(character);
        string suffix = !available ? " (X)" : "";
        Name.SetText(Character.CharacterInfo.FirstLastName + suffix);
        Level.SetText(LocalizationManager.GetTranslation("tio_lvl_x", Character.CurrentCharacterLevel.ToString(), true, 0, true, false, null, null));
        ClassName.SetText(character.RankLabel + " " + GlobalStyles.ColoredTextWithTags(Character.ClassName, Character.ClassTextColor));
        PlayerIcon.overrideSprite = character.PortraitImage;
        // Only hides buttons and never shows them, so the buttons keep whatever state the prefab
        // or earlier calls gave them.
        if (!IsAlreadyGuildMember || !available)
        {
            AddBtn.gameObject.SetActive(false);
            SubtractBtn.gameObject.SetActive(false);
        }
    }

    public void TogglePartyMemberActive()
    {
        if (!IsAlreadyGuildMember)
            return;

        // Depends on this row sitting exactly four levels below the party select screen in the
        // hierarchy.
        NewMissionPartySelectScreen screen = transform.parent.parent.parent.parent.GetComponent<NewMissionPartySelectScreen>();
        // The add button being visible is what marks the character as not yet in the formation.
        if (AddBtn.gameObject.activeInHierarchy)
        {
            // Buttons swap only if the screen accepted the character; if it refuses, the row stays
            // unchanged.
            if (screen.AddPersonToFormation(Character))
            {
                AddBtn.gameObject.SetActive(false);
                SubtractBtn.gameObject.SetActive(true);
            }
        }
        else
        {
            screen.RemovePersonFromFormation(Character);
            AddBtn.gameObject.SetActive(true);
            SubtractBtn.gameObject.SetActive(false);
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        Highlight.gameObject.SetActive(true);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        Highlight.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!IsAlreadyGuildMember)
            FindObjectOfType<RecruitPartyMemberScreen>().ShowRecruitDetails(Character);
    }
}
