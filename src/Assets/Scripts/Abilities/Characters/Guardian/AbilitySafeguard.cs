/*
 * Channelled protective spell for the Guardian that shields one ally and the caster together.
 * DoSkill records both characters in Targets, spawns a glyph under the caster, starts a channel of
 * LengthOfChannel turns, and listens for deaths and combat end. When the channel finishes, each
 * target still alive gets an overshield whose value comes from GetHealAmount. The caster's turn
 * then advances. A death of either target, or combat ending, interrupts the caster's casting
 * instead. RemoveListeners is the shared cleanup for both outcomes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilitySafeguard : PlayerSkill
{
	/// <summary>
	/// Glyph objects spawned by DoGlyph; RemoveListeners destroys every entry.
	/// </summary>
	private List<GameObject> mGlyphs = new List<GameObject>();

	/// <summary>
	/// The characters protected by the current channel: the ally on the cast cell first, then the
	/// caster.
	/// </summary>
	private List<BaseClass> Targets = new List<BaseClass>();

	public AbilitySafeguard(BaseClass c)
		: base(c)
	{
		IdName = "Safeguard";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
		CanWeCrit = false;
		mResourceSkillAnimation = "Channel0";
		AnimationIsBool = true;
		ForUseOnAlly = true;
		mToolTipInfo.castTimeInfo = "3 Turns";
		SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
	}

	/// <summary>
	/// The channel lasts 4 turns, or 3 with upgrade (1,3).
	/// </summary>
	public override int LengthOfChannel
    {
        get
        {
			return !CheckForUpgrade(1, 3) ? 4 : 3;
        }
    }

	public override void PostInit()
	{
		base.PostInit();

		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	/// <summary>
	/// After the base interruption, clears the animation, the channelling flag, the handlers and
	/// the glyphs.
	/// </summary>
	public override void InterruptCasting()
	{
		base.InterruptCasting();
		RemoveListeners();
	}

	/// <summary>
	/// Waits 0.1 seconds, then parents the glyph to the caster's cell at zero local offset so it
	/// stays under the caster.
	/// </summary>
	private IEnumerator DoGlyph()
	{
		yield return new WaitForSeconds(0.1f);
		GameObject gameObject = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Guardian/Safeguard/SafeguardGlyph.prefab"), mLastUser.StageObject.Cell.transform.position, Quaternion.identity);
		gameObject.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
		gameObject.transform.SetParent(mLastUser.StageObject.Cell.transform);
		gameObject.transform.localPosition = Vector3.zero;
		mGlyphs.Add(gameObject);
	}

	/// <summary>
	/// The cell must hold a unit, since its character is read without a null check.
	/// </summary>
	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
		SystemsManager.Instance.StartChildCoroutine(DoGlyph());
		// A fresh list per cast keeps targets from an earlier cast out of this one.
		Targets = new List<BaseClass>();

		Targets.Add(CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell).CharacterClass);
		Targets.Add(Caster);
		// Targets are recorded before the base setup runs, and the channel starts after it.
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		IsCurrentlyChanneling = true;
		CombatEngineTIO.Instance.StartChanneling(user, LengthOfChannel);
		
		// Both handlers are removed in RemoveListeners, which runs on interruption and on normal
		// completion.
		EventManager.Instance.OnCharacterDiedEvent += DispellChannel;
		EventManager.Instance.OnCombatEnd += EndOfCombat;
	}

	protected override bool FinishChanneling()
    {
		base.FinishChanneling();
		// The shield lasts 2 turns, or 3 with upgrade (1,0).
		int turns = CheckForUpgrade(1, 0) == true ? 3 : 2;

		for (int i = 0; i < Targets.Count; i++)
        {
			// A target that died during the channel is skipped, so only living characters are
			// shielded.
			if (Targets[i].IsAlive)
            {
				// The shield value is GetHealAmount at strength 1, or 1.25 with upgrade (0,1), so
				// that upgrade adds a quarter of the strength term.
				Targets[i].AddBuff(new BuffOvershield(Targets[i], Caster, turns, 
					GetHealAmount(mLastUser, CheckForUpgrade(0, 1) ? 1.25f : 1)));
            }
        }
		RemoveListeners();
		mLastUser.SetTriggerAnim("CombatReady", true);
		// After shielding, the caster goes back to its combat-ready pose and the turn advances.
		CombatEngineTIO.Instance.GoToNextTurn(mLastUser, 1);
		return true;
    }

	/// <summary>
	/// Combat ending runs the same check with mLastUser, which interrupts the cast when mLastUser
	/// matches a recorded target.
	/// </summary>
	private void EndOfCombat(EndOfCombatReason reason)
    {
		DispellChannel(mLastUser, null);
    }

	/// <summary>
	/// Characters are matched by UNIQUE_ID rather than by reference. The first match interrupts the
	/// caster once and returns.
	/// </summary>
	public void DispellChannel(BaseClass bc, Cell c)
    {
		foreach (BaseClass target in Targets)
        {
			if (bc.UNIQUE_ID == target.UNIQUE_ID)
            {
				mLastUser.InterruptCasting(null);
				return;
			}
        }
    }

	/// <summary>
	/// Cleanup shared by interruption and completion: it clears the animation flag and the
	/// channelling state, then detaches both handlers.
	/// </summary>
	private void RemoveListeners()
    {
		mLastUser.SetAnimBool("Channel0", false, true);
		IsCurrentlyChanneling = false;
		EventManager.Instance.OnCharacterDiedEvent -= DispellChannel;
		EventManager.Instance.OnCombatEnd -= EndOfCombat;

		// Destroys the glyph objects but leaves their entries in mGlyphs.
		for (int i = 0; i < mGlyphs.Count; i++)
        {
			Object.Destroy(mGlyphs[i]);
        }
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianSafeguard);
	}
}
