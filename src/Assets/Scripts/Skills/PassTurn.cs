/*
 * Implements the Wait skill. While CanDelayTurn is true, a selection moves the user to the front
 * of the turn order and adds a wait buff. It may also cost spirit or add an accuracy buff,
 * depending on the user's traits. Every selection then disables the skill bar and finishes the
 * ability after a short coroutine delay. At the start of each turn, CanDelayTurn also decides
 * whether the skill's bar button is active.
 */
using System.Collections;
using UnityEngine;
public class PassTurn : BaseSkill
{
	public bool CanDelayTurn = true;

	public PassTurn(BaseClass c) : base(c)
	{
		IdName = "Wait";
		Name = "Wait";

		mResourceSkillIcon = "";
		Description = "Delay your turn until the end of the current Round. Waiting a second time will pass your turn.";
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

	public override bool StartOfTurn(BaseClass caster)
	{
		var s = CombatEngineTIO.Instance.SkillBarUiObject.GetSkill(IdName);
		if (s != null)
		{
			s.SetActive(CanDelayTurn);
		}
		return base.StartOfTurn(caster);
	}

	public override bool OnSelectedOnTaskBar(BaseClass user)
	{
		base.OnSelectedOnTaskBar(user);
		if (CanDelayTurn)
		{
			CombatEngineTIO.Instance.AddToFrontOfTurnOrder(user);
			Caster.AddBuff(new BuffWait(Caster, null, 1));

			if (user.HasTrait(CharacterTrait.Impatient))
			{
				mLastUser.ModifySpirit(-1);
			}

			if (user.HasTrait(CharacterTrait.CalculatedApproach))
			{
				mLastUser.AddBuff(new BuffGenericStatMod(mLastUser, null, 1, 1.15f, "ACC Increased", "ACC increased by 15%", CharacterEnums.CharacterSubStats.ACCURACY));
			}
		}

		// This is cleared on every selection, so later selections skip the delay branch until
		// something sets it to true again.
		CanDelayTurn = false;
		user.LastSkillWeUsed = this;
		CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();

		SystemsManager.Instance.StartChildCoroutine(delayEnd());

		return true;
	}

	IEnumerator delayEnd()
	{
		yield return new WaitForSeconds(.35f);

		mLastUser.AbilityFinished(this);
	}
}
