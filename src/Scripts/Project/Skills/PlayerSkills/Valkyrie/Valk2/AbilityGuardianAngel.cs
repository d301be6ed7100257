/*
 * Moves an ally to a cell beside the caster, with wing effects covering the move. The caster first
 * picks any other living party member; with upgrade (0,1), Requires2Cells adds a second pick of an
 * empty destination near the caster. Each wings prefab is given this skill as its owner.
 * AdditionalDamageCallback alternates on hasCharacterMoved. The first call hides the ally and
 * spawns a second set of wings after 0.3 seconds. The second call places the ally, updates cell
 * occupancy and enter/exit events, applies the overshield upgrade and calls CheckIfDone half a
 * second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TinyTween;
using UnityEngine;
public class AbilityGuardianAngel : PlayerSkill
{
	/// <summary>
	/// When false, the next AdditionalDamageCallback hides the ally; when true, it places the ally.
	/// DoSkill resets it, so each cast starts with the hide step.
	/// </summary>
	private bool hasCharacterMoved;

	public override bool HasAttackPower => false;

	public AbilityGuardianAngel(BaseClass c)
		: base(c)
	{
		IdName = "GuardianAngel";
		CanWeCrit = false;
		RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
		mResourceSkillAnimation = "Attack4";
		ForUseOnAlly = true;
		CanTargetSelf = false;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.castTimeInfo = "Instant";
		CanBeRedirected = false;
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
	}

	public override void PostInit()
	{
		base.PostInit();
		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	public override bool StartOfTurn(BaseClass caster)
	{
		// Upgrade (0,1) enables the second, destination-picking step. It is checked at every turn
		// start.
		if (CheckForUpgrade(0, 1))
		{
			Requires2Cells = true;
		}
		// GetTargettableCells switches the prompt to destination selection once an ally is chosen,
		// so each turn starts back at ally selection.
		SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
		return base.StartOfTurn(caster);
	}

	public override void DoAnimation()
	{
		base.DoAnimation();
		// In two-step targeting the target is the unit on the first chosen cell, not on the
		// destination cell. Otherwise the current target is kept.
		mLastTarget = ((FirstCell != null) ? CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(FirstCell) : mLastTarget);
		GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/GuardianAngelWings/GuardianAngelShout.prefab"), mLastUser.StageObject.transform.position + new Vector3(0f, 0f, 0f), Quaternion.identity);
		// The shout effect spawns at the caster's position and is mirrored when the target ally is
		// not facing right.
		if (!mLastTarget.CharacterClass.StageObject.IsFacingRight)
		{
			gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}

	public override void PrepareDamage()
	{
		// The wings sit 65 units below the target's cell. Their first child's art component is
		// bound to this skill.
		UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/GuardianAngelWings/GuardianAngelWings.prefab"), mLastTarget.Cell.transform.position + new Vector3(0f, -65f, 0f), Quaternion.identity).transform.GetChild(0).GetComponent<AbilityArtPrefabBase>()
			.Skill = this;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		// Cleared after the base cast so the first callback of this cast hides the ally.
		hasCharacterMoved = false;
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
	{
		return new List<Cell> { targetCell };
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		List<Cell> list = new List<Cell>();
		// Second step: once an ally is picked, the choices are the caster's unoccupied neighbours.
		// Upgrade (1,1) adds their unoccupied neighbours as well, and Distinct drops the cells
		// reached twice.
		if (FirstCell != null)
		{
			SkillBarInfoType = InfoBarDetailEnum.SelectDestination;
			list = mLastUser.StageObject.Cell.GetValidCellNeighboursNotOccupied();
			if (CheckForUpgrade(1, 1))
			{
				List<Cell> list2 = new List<Cell>();
				for (int i = 0; i < list.Count; i++)
				{
					list2.AddRange(list[i].GetValidCellNeighboursNotOccupied());
				}
				list.AddRange(list2);
				list = list.Distinct().ToList();
			}
			// The destination step accepts only empty cells; the ally step below turns both flags
			// off again.
			CanOnlyTargetEmptyCell = (CanTargetEmptyCell = true);
		}
		else
		{
			CanOnlyTargetEmptyCell = (CanTargetEmptyCell = false);
			// First step: every living party member, including temporary members, offers its cell,
			// except the caster itself.
			IList<BaseClass> currentAliveParty = PartyManager.Instance.GetCurrentAliveParty(getAll: false, alsoGetTempMembers: true);
			for (int j = 0; j < currentAliveParty.Count; j++)
			{
				if (currentAliveParty[j] != mLastUser)
				{
					list.Add(currentAliveParty[j].StageObject.Cell);
				}
			}
		}
		return list;
	}

	public override void AdditionalDamageCallback()
	{
		if (!hasCharacterMoved)
		{
			hasCharacterMoved = true;
			// The ally is parked at -9999 on every axis, out of view, while the wings play; its
			// cell and occupancy are unchanged until the second call.
			mLastTarget.transform.position = new Vector3(-9999f, -9999f, -9999f);
			SystemsManager.Instance.StartChildCoroutine(DelaySecondWings());
			return;
		}
		hasCharacterMoved = false;
		EventManager.Instance.TriggerOnExitCombatCellEvent(mLastTarget.Cell, mLastTarget.CharacterClass);
		// With two-step targeting the ally lands on the chosen destination. Otherwise it lands on
		// the caster's neighbour farthest from enemies, judged for the caster's side.
		Cell cell = (Requires2Cells ? mLastCellTargetted : mLastUser.StageObject.Cell.GetNeighbourFarthestFromEnemy(mLastUser.IsGoodGuy));
		mLastTarget.transform.position = cell.transform.position;
		// The old cell is cleared before the ally's cell is reassigned, so the ally is registered
		// on only the new cell. The exit event used the old cell and the enter event uses the new
		// one.
		mLastTarget.Cell.SetOccupiedObject(null);
		mLastTarget.Cell = cell;
		mLastTarget.Cell.SetOccupiedObject(mLastTarget.CharacterClass.StageObject);
		SystemsManager.Instance.StartChildCoroutine(DelayEndofTurn());
		EventManager.Instance.TriggerOnEnterCombatCellEvent(mLastTarget.Cell, mLastTarget.CharacterClass);
		if (CheckForUpgrade(1, 0))
		{
			// Upgrade (1,0) gives the moved ally an overshield with duration argument 3, sized by
			// GetHealAmount at a 0.5 factor.
			mLastTarget.CharacterClass.AddBuff(new BuffOvershield(mLastTarget.CharacterClass, null, 3, GetHealAmount(mLastUser, 0.5f)));
		}
	}

	private IEnumerator DelaySecondWings()
	{
		yield return new WaitForSeconds(0.3f);
		// The second wings go to the caster's neighbour farthest from enemies, computed here
		// independently of any chosen destination, mirrored and bound to this skill.
		Cell neighbourFarthestFromEnemy = mLastUser.StageObject.Cell.GetNeighbourFarthestFromEnemy(mLastUser.IsGoodGuy);
		GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/GuardianAngelWings/GuardianAngelWings.prefab"));
		gameObject.transform.position = neighbourFarthestFromEnemy.transform.position + new Vector3(0f, -65f, 0f);
		gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
		gameObject.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
	}

	private IEnumerator DelayEndofTurn()
	{
		yield return new WaitForSeconds(0.5f);
		// Waits half a second after the ally is placed before calling CheckIfDone.
		CheckIfDone();
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieGuardianAngel);
	}
}
