/*
 * Shows one character under treatment. SetCharacter stores the character and writes the name,
 * localized level, rank with colored class name and portrait. The days-left text is the total
 * recovery time of injuries marked IS_BEING_TREATED.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.EventSystems;

public class GuildMemberBeingTreatedInfo : MonoBehaviour
{
	public TextMeshProUGUI Name;
	public TextMeshProUGUI Level;
	public TextMeshProUGUI ClassName;
	public TextMeshProUGUI InjuryText;
	public Image PlayerIcon;

	/// <summary>
	/// Set only by SetCharacter, so it is null until that runs.
	/// </summary>
	public BaseClass Character { get; private set; }

	public void SetCharacter(BaseClass character)
	{
		Character = character;
		Name.SetText(Character.CharacterInfo.FirstLastName);
		Level.SetText(LocalizationManager.GetTranslation("tio_lvl_x", Character.CurrentCharacterLevel.ToString()));
		ClassName.SetText(character.RankLabel + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.ClassName, Character.ClassTextColor));
		PlayerIcon.overrideSprite = character.PortraitImage;
		string OutText = LocalizationManager.GetTranslation("tio_DaysLeft_X", Character.GetTotalInjuryRecoveryTime(InjuryStatus.IS_BEING_TREATED).ToString());
		InjuryText.SetText(OutText);
	}
}
