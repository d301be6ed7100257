// Use Item: opens the party's use-item panel; the item is used on the character picked there.
public class UseItemSkill : BaseSkill
{
	public UseItemSkill(BaseClass c) : base(c)
	{
		IdName = "UseItem";
		Name = "Use Item";

		mResourceSkillIcon = "";
		Description = "Use an item from your provisions.";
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
		PlayerInventory.Instance.useItemUi.SetActive(!PlayerInventory.Instance.useItemUi.activeSelf);
		return true;
	}
}
