/*
 * Spear enemy whose AI throws a javelin when the nearest party member is more than range 1 away,
 * and thrusts otherwise. The javelin's hit callback starts a coroutine that flies a javelin prefab
 * to the target. Damage is applied only on arrival, and then the caster's animation handler is
 * told the attack is finished. IsCellViableToAttack keeps Javelin and Spearwall off any cell next
 * to a good-guy unit before deferring to the base check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VanguardSoldier : BaseEnemy
{
	override public FModEvents BasicWeaponSfx {get => FModEvents.Count;}
	protected override bool CanShowViolentDeath { get { return true; } }

	/// <summary>
	/// Shared between OnRepel calls and flipped by each one, so hits alternate between full damage
	/// and a 30% hit with knockback, starting with full damage.
	/// </summary>
	bool firstHit = true;

	public VanguardSoldier()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.CRUSHING;

		WeaponAttack thrust1 = new WeaponAttack("Thrust", this);
		thrust1.InitWeaponAttack(ResistType.PIERCING, "Thrust", "", 1f, 0, FModEvents.SwordImpale, "", 1, "Attack0", OnThrust);
		mSkills.Add(thrust1);
		// Thrust is also the skill used for attacks of opportunity.
		AttackOfOpportunitySkill = thrust1;

		SimpleSkillWithCallback javelin = new SimpleSkillWithCallback("Javelin", this);
		javelin.InitWeaponAttack(ResistType.PIERCING, "Javelin", "", 0, FModEvents.ThrowSomething, "", 4, rePreAnimDance: "Attack1", onHitLandedCallback: OnJavelin);
		// The javelin cannot target cells closer than range 2, so adjacent targets are left to
		// Thrust.
		javelin.MinRange = 2;
		mSkills.Add(javelin);

		ClassName = "HouseSkirmisher";
		ClassDescription = "<elementdark></elementdark>Warrior";
		PreferredCol = CombatPositionCol.FRONT;

		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.MaleDeaths;
	}
    
	/// <summary>
	/// Hit callback given to Thrust; it ignores all its arguments and returns 0.
	/// </summary>
	public float OnThrust(BaseClass target, bool didWeCrit, float damageDealt)
	{
		return 0;
	}
	/// <summary>
	/// On a call where firstHit is true, this applies 1.0 damage to the target's stage object. On
	/// the next call it applies 0.3 damage to the target's cell, and knocks the target back
	/// relative to the caster's cell only if that call returned non-null.
	/// </summary>
	public void OnRepel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target) {
		if (!firstHit) {
			if (s.ApplyDmgToTarget(0.3f, target.StageObject.Cell) != null) {
				target.StageObject.KnockbackCharacter(caster.StageObject.Cell);
			}
		} else {
			s.ApplyDmgToTarget(1f, target.StageObject);
		}
		firstHit = !firstHit;
	}

	public void OnJavelin(SimpleSkillWithCallback s, BaseClass caster, BaseClass target) {
		// SystemsManager runs the coroutine, so the projectile flight continues over several
		// frames after this callback returns.
		SystemsManager.Instance.StartChildCoroutine(_throwJavelin(s, caster, target));
	}

	IEnumerator _throwJavelin(SimpleSkillWithCallback s, BaseClass caster, BaseClass target) {
		// flip is -1 when the target is to the left of the caster, which mirrors the prefab on x
		// so it faces the target.
		float flip = (target.StageObject.transform.position.x < caster.StageObject.transform.position.x) ? -1 : 1;
		Vector3 finalPos = target.StageObject.GetCenterOfCharacter().position;
		GameObject effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/Javelin/Javelin.prefab"), caster.StageObject.GetCenterOfCharacter().position, Quaternion.identity);
		effect.transform.localScale = new Vector3(flip, 1, 1);
		Vector3 difference = finalPos - effect.transform.position;
		// The Atan2 angle to the target centre, plus 180 degrees, sets the rotation that aims the
		// mirrored javelin along its flight line.
		float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
		var localRotation = Quaternion.LookRotation(Vector3.forward);
		localRotation *= Quaternion.Euler(0, 0, rotationZ+180);
		effect.transform.localRotation = localRotation;

		TinyTween.Vector2Tween tween = new TinyTween.Vector2Tween();
		// Flight time is 0.06 s per 100 units of distance; for example, 500 units gives 5 × 0.06 =
		// 0.3 s. The distance is measured to the target's transform, but the tween ends at the
		// target's character centre.
		float distance = Vector2.Distance(effect.transform.position, target.StageObject.transform.position)/100;
		tween.Start(effect.transform.position, finalPos, 0.06f * distance, TinyTween.ScaleFuncs.Linear);
		while (tween.State == TinyTween.TweenState.Running) {
			tween.Update(Time.deltaTime);
			var value = tween.CurrentValue;
			// Only x and y come from the tween; the javelin keeps its own z so its draw depth is
			// unchanged.
			effect.transform.position = new Vector3(value.x, value.y, effect.transform.position.z);
			yield return 0;
		}
		FModSounds.Instance.PlayOneShot(FModEvents.HitByArrow);
		// Damage lands only after the tween stops running, so the hit is timed to the javelin's
		// arrival.
		s.ApplyDmgToTarget(1f, target.StageObject);
		GameObject.Destroy(effect);
		yield return new WaitForSeconds(0.25f);
		// After a 0.25 s pause, the caster's animation handler is told the attack is complete.
		caster.StageObject.GetComponentInChildren<CharacterAnimationHandler>().OnAnimComplete();
	}

	public override bool IsCellViableToAttack(Cell c, BaseSkill skill)
	{
        // For Javelin or Spearwall, a candidate cell is rejected if any neighbouring unit is a
        // good guy. Only cells that pass this check reach the base test.
        if (skill.IdName == "Javelin" || skill.IdName == "Spearwall") {
            var neighbors = c.GetValidCellNeighboursWithUnits();
            if (neighbors.Find((d) => { return d.Unit.CharacterClass.IsGoodGuy; }) != null) {
				return false;
			}
		}

		return base.IsCellViableToAttack(c, skill);
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		var desires = new List<AiCombatDesire>();
		var nearestParty = new List<BaseClass>();
		var nearestPartyRange = new List<int>();
		PartyManager.Instance.GetPartySortedByRangeFromEnemy(this, out nearestParty, out nearestPartyRange);

		// Example: if the nearest range is 3, Javelin is chosen. If the nearest range is 1, or the
		// range list is empty, Thrust is chosen. Either way the single desire has weight 1.0.
		if (nearestPartyRange.Count > 0 && nearestPartyRange[0] > 1) {
			desires.Add(new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("Javelin"), 1.0f));
        } else {
			desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Thrust"), 1.0f));
		}

		return desires;
	}
}
