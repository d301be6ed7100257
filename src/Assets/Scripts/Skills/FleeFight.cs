/// <summary>
/// A taskbar skill with no damage, range, icon or animation. When it is selected, it disables every
/// ability on the taskbar and asks CombatEngineTIO to flee from combat, then returns false.
/// CanBeDisabled is set to false for it.
/// </summary>
public class FleeFight : BaseSkill
{
	public FleeFight(BaseClass c) : base(c)
	{
		IdName = "Flee";
		Name = "Flee";

		mResourceSkillIcon = "";
		Description = "Escape from the battle. The whole party loses spirit, and some may be injured while running away.";
		CanTargetEmptyCell = true;
		CanBeDisabled = false;
		mDamageType = ResistType.NONE;
		mDamageStrength = 0;
		mRange = 0;
		mResourceSkillAnimation = "";

		mToolTipInfo.minimalDetails = true;

		CurrentSkillTypeClassification = SkillTypeClassification.NONE;
		SkillBarInfoType = InfoBarDetailEnum.None;
	}

	public override bool OnSelectedOnTaskBar(BaseClass user)
	{
		base.OnSelectedOnTaskBar(user);
		CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
		CombatEngineTIO.Instance.FleeFromCombat();
		// nothing to aim at
		return false;
	}
}
