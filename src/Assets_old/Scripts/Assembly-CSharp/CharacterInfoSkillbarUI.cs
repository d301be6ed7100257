/// <summary>
/// Skillbar that sets seven skill slots before the base Awake runs.
/// </summary>
public class CharacterInfoSkillbarUI : SkillbarBase
{
	public override void Awake()
	{
		TOTAL_SKILLS = 7;
		base.Awake();
	}

	public override void SetCurrentlySelectedCharacter(BaseClass character)
	{
		base.SetCurrentlySelectedCharacter(character);
	}
}
