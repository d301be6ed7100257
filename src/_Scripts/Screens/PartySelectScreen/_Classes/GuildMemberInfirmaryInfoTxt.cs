/*
 * Row for a character in the infirmary list. SetCharacter fills the name, level, rank and class,
 * portrait and an injury summary. Pointer enter and exit toggle a highlight, which Awake hides at
 * start.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text;
using I2.Loc;
using UnityEngine.EventSystems;

public class GuildMemberInfirmaryInfoTxt : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public TextMeshProUGUI Name;
	public TextMeshProUGUI Level;
	public TextMeshProUGUI ClassName;
	public TextMeshProUGUI InjuryText;
	public Image PlayerIcon;
	public Image Highlight;

    public BaseClass Character { get; private set; }

	public void Awake()
	{
		Highlight.gameObject.SetActive(false);
	}


	public void SetCharacter(BaseClass character)
	{
		Character = character;
		Name.SetText(Character.CharacterInfo.FirstLastName);
		Level.SetText(LocalizationManager.GetTranslation("tio_lvl_x", Character.CurrentCharacterLevel.ToString()));
		ClassName.SetText(character.RankLabel + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.ClassName, Character.ClassTextColor));
		
		PlayerIcon.overrideSprite = character.PortraitImage;
		StringBuilder sb = new StringBuilder();
		sb.Append("Injuries : ");
		// Each injury appends its label and days to heal followed by " | ", so two injuries A (3
		// days) and B (5 days) give "Injuries : A 3 | B 5 | ". With no injuries only the prefix is
		// shown.
		foreach(BodyPartInjuryTier injury in character.GetInjuries())
		{
			sb.Append($"{injury.InjuryLabel} {injury.DaysToHeal}");
			sb.Append(" | ");
		}

		InjuryText.SetText(sb.ToString());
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
		var ooo = FindObjectOfType<InfirmaryScreen>();
	}
}
