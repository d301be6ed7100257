/*
 * A fire skill that strikes an arc of cells on the side of the caster facing the target and burns
 * every unit the attack returns; the animation is scheduled 0.1 seconds after the base cast.
 */
using System.Collections.Generic;
using UnityEngine;
public class AbilityCharionBlaze : BaseSkill
{
	public AbilityCharionBlaze(BaseClass c)
		: base(c)
	{
		IdName = "Blaze";
		Name = "Blaze";
		mResourceSkillIcon = "";
		Description = " ";
		PreventMovement = false;
		mDamageType = ResistType.FIRE;
		mResourceSkillAnimation = "Attack2";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		mRange = 1;
		mDamageStrength = 1f;
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
	{
		// The arc starts from the caster's neighbour in direction 3 when the target is to the
		// right, otherwise from direction 0, so equal x positions take direction 0.
		return GetNeighborCellsInArc(targetCell.transform.position.x > castingCell.transform.position.x ? castingCell.GetCelInDirection(3) : castingCell.GetCelInDirection(0));
	}

	protected override void DealDamage(float attackStrength)
	{
		List<BaseClass> list = DoAttackAdjacentCells(attackStrength);
		for (int i = 0; i < list.Count; i++)
		{
			// Each unit from DoAttackAdjacentCells gets a burn built from arguments 3 and 1,
			// credited to the last user.
			list[i].ApplyBurnToTarget(3, 1, mLastUser);
		}
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.CharionBlaze);
	}
}
