/*
 * When Guard is selected on the taskbar, it adds a BuffDefense to the user, shows a status text,
 * records itself as the user's last skill and disables the taskbar. After a 0.35-second coroutine
 * delay, it reports the ability finished to the stored user.
 */
using System.Collections;
using UnityEngine;

// Guard: the character braces, gaining defense until its next turn, and ends its turn.
public class GuardSkill : BaseSkill
{
	public GuardSkill(BaseClass c) : base(c)
	{
		IdName = "Guard";
		Name = "Guard";

		mResourceSkillIcon = "";
		Description = "Brace yourself: Defense increased by 50% until your next turn. Ends your turn.";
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
		// Stored because delayEnd runs later and has no parameter for the user.
		mLastUser = user;
		user.AddBuff(new BuffDefense(user, null, 1, 1.5f));
		user.AddStatusText("Guard");
		user.LastSkillWeUsed = this;
		CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
		SystemsManager.Instance.StartChildCoroutine(delayEnd());
		return true;
	}

	IEnumerator delayEnd()
	{
		yield return new WaitForSeconds(.35f);

		// Reads mLastUser when the delay ends, so that field must be set before the coroutine
		// starts, as it is above.
		mLastUser.AbilityFinished(this);
	}
}
