/*
 * Wraith enemy built around a channelled cull. Marked For Death damages and marks a target,
 * Culling Blades spawns up to three blade objects near the party, and Void Shroud buffs itself.
 * Channel damages a target and remembers it; CullAttack then ends the channel and sends every
 * blade at that target. The Blades list is shared by all of these and is pruned of destroyed
 * entries at turn start, in the AI, at end of turn and on death. StartCombatTurn registers
 * _endOfTurn, which makes the blades hit their neighbours on the round's last turn. End-of-round
 * blocks hold the round open while the blade coroutines play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpectralReaper : BaseEnemy
{
	override public FModEvents BasicWeaponSfx {get => FModEvents.Count;}
	/// <summary>
	/// Blades spawned by OnBlades. Entries turn null once Unity destroys their objects, so every
	/// loop over this list removes them with RemoveAt(i--), which avoids skipping the next element.
	/// </summary>
	List<CullingBlades> Blades = new List<CullingBlades>();
	protected override bool CanShowViolentDeath { get { return false; } }

	/// <summary>
	/// Empty means no end-of-round block from the blades' neighbour attack is pending. It guards
	/// against adding a second block in the same round.
	/// </summary>
	ShortGuid bladesEndOfRoundBlock = ShortGuid.Empty;
	SimpleSkillWithCallback channel;
	/// <summary>
	/// Set by CullingStart. _bladeAttack sends the blades here while this unit is alive, instead of
	/// at the cell CullAttack landed on.
	/// </summary>
	BaseClass cullingTarget;

	public SpectralReaper()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.DARK;
		mCanBeHitWithAttackOfOpportunity = false;
        TeleportOnMove = true;

        SimpleSkillWithCallback mark = new SimpleSkillWithCallback("MarkedForDeath", this);
		mark.InitWeaponAttack(ResistType.SPIRIT, "Marked For Death", "", 0, FModEvents.MarkedForDeath, "", 3, rePreAnimDance: "Attack0", onHitLandedCallback: OnMarkedForDeath);
		mSkills.Add(mark);
		mark.ShowTargettingOnCell = false;


		// Marked For Death is the attack-of-opportunity skill, although this enemy itself cannot
		// be hit by attacks of opportunity.
		AttackOfOpportunitySkill = mark;
		SimpleSkillWithCallback blades = new SimpleSkillWithCallback("CullingBlades", this);
		blades.InitWeaponAttack(ResistType.DARK, "Culling Blades", "", 0, FModEvents.SpectralCulling, "", 3, rePreAnimDance: "Attack1", onHitLandedCallback: OnBlades);
		// Culling Blades and Void Shroud each have a 5-round cooldown.
		blades.CooldownRounds = 5;
		blades.ShowTargettingOnCell = false;
		blades.PanToTargetOnUse = false;
		blades.CanWeCrit = false;
		mSkills.Add(blades);

		SimpleSkillWithCallback shroud = new SimpleSkillWithCallback("VoidShroud", this);
		shroud.InitWeaponAttack(ResistType.DARK, "Void Shroud", "", 0, FModEvents.SpectralVoidShroud, "", 1, "Attack2", OnShroud, SkillTypeClassification.SPELL_BUFF);
		shroud.CooldownRounds = 5;
		shroud.ShowTargettingOnCell = false;
		shroud.PanToTargetOnUse = false;
		shroud.CanWeCrit = false;
		shroud.CanTargetSelf = true;
		mSkills.Add(shroud);

		channel = new SimpleSkillWithCallback("Channel", this);
		channel.InitWeaponAttack(ResistType.NONE, "Culling", "", 0, FModEvents.SpectralCullingIntro, "", 5, "Channel0", CullingStart, SkillTypeClassification.SPELL_DMG);
		channel.AnimationIsBool = true;
		channel.CanWeCrit = false;
		// The channel lasts 4 turns and drives the Channel0 animation as a bool, which
		// CullingEndChannel clears.
		channel.ChannelTurnLength = 4;
		mSkills.Add(channel);

		SimpleSkillWithCallback attack = new SimpleSkillWithCallback("CullAttack", this);
		attack.InitWeaponAttack(ResistType.NONE, "Culling", "", 0, FModEvents.SpectralCullAttack, "", 99, rePreAnimDance: "Attack3", onHitLandedCallback: CullingEndChannel);
		// CullAttack is offered by the AI only while channeling. It may target an empty cell
		// because the blades fly to the remembered culling target anyway.
		attack.PreventMovement = true;
		attack.CanTargetEmptyCell = true;
		attack.ShowTargettingOnCell = false;
		mSkills.Add(attack);


		ClassName = "SpectralReaper";
		ClassDescription = "<elementdark></elementdark>Wraith";
		PreferredCol = CombatPositionCol.FRONT;

		// This later assignment is the one that stands, overriding the CanBleed = true set earlier
		// in the constructor.
		CanBleed = false;

		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.SpectralReaperDeath;
	}

	public void OnMarkedForDeath(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// The mark effect and DebuffMarked are applied only when the damage call returns non-null.
		if (s.ApplyDmgToTarget(1.0f, target.StageObject) != null) {
			GameObject.Instantiate(StageObject.EffectPrefabs[0], target.StageObject.transform.position, Quaternion.identity, target.StageObject.transform);

			target.AddDebuff(new DebuffMarked(target, null, 3));
		}
	}

	public void CullingStart(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		s.ApplyDmgToTarget(1f, target.StageObject);
		cullingTarget = target;
	}

	public void CullingEndChannel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// The channel animation bool is cleared first, then live blades switch to their AltLoop
		// animation, and destroyed ones are dropped before the flight starts.
		SetAnimBool("Channel0", false, true);
		for (int i = 0; i < Blades.Count; i++) {
			if (Blades[i] != null && Blades[i].gameObject != null) {
				Blades[i].Anim.SetTrigger("AltLoop");
			} else {
				Blades.RemoveAt(i--);
			}
		}

		SystemsManager.Instance.StartCoroutine(_bladeAttack(target));
	}

	/// <summary>
	/// Runs after each character's turn while registered. Only when blades remain and the turn
	/// order is on the round's last person does each blade attack its neighbours. The listener then
	/// removes itself, so it fires once per registration until StartCombatTurn adds it again.
	/// </summary>
	private void _endOfTurn(BaseClass characterEndingTurn)
	{
		for (int i = 0; i < Blades.Count; i++) {
			if (Blades[i] == null || Blades[i].gameObject == null) {
				Blades.RemoveAt(i--);
			}
		}

		if (Blades.Count > 0 && GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>().AreWeOnTheLastPersonForThisRound()) {
			foreach (var b in Blades) {
				b.AttackNeighbors();
			}
			// Adds at most one block at a time. _removeEndOfRoundBlock releases it after 2 seconds
			// and resets the guid so a later round can add another.
			if (bladesEndOfRoundBlock == ShortGuid.Empty) {
				bladesEndOfRoundBlock = CombatEngineTIO.Instance.AddEndOfRoundBlock("SpectralBladeAttacking");
				SystemsManager.Instance.StartChildCoroutine(_removeEndOfRoundBlock());
			}

			EventManager.Instance.RemoveEndOfTurnCombatListener(_endOfTurn);
		}
	}

	IEnumerator _removeEndOfRoundBlock()
	{
		yield return new WaitForSeconds(2);
		CombatEngineTIO.Instance.RemoveEndOfRoundBlock(bladesEndOfRoundBlock);
		bladesEndOfRoundBlock = ShortGuid.Empty;
	}

	IEnumerator _bladeAttack(BaseClass target)
	{
		// This block keeps the round from ending until the blade flight finishes and a further
		// second has passed.
		var block = CombatEngineTIO.Instance.AddEndOfRoundBlock("cullingBlades");
		FModSounds.Instance.PlayOneShot(FModEvents.SpinningWeapon);
		// The remembered culling target wins while it is alive; otherwise the blades fly to the
		// target passed in.
		if (cullingTarget.IsAlive) {
			target = cullingTarget;
		}
		Vector3 pos = target.StageObject.Cell.transform.position;

		float counter = 0;
		while (Blades.Count > 0) {
			counter += Time.deltaTime;
			for (int i = 0; i < Blades.Count; i++) {
				// Each blade is mirrored on x to face the target cell, and moves toward it at 800
				// units per second.
				Blades[i].transform.localScale = new Vector3(Blades[i].transform.position.x > pos.x ? -1 : 1, 1, 1);
				Blades[i].transform.position = Vector3.MoveTowards(Blades[i].transform.position, pos, Time.deltaTime * 800);
				// A blade hits once it is within 35 units, or once 2.5 s have passed. For example,
				// a blade 400 units away closes to 35 units in about 0.46 s.
				if (Vector2.Distance(Blades[i].transform.position, pos) <= 35 || counter > 2.5f) {
					FModSounds.Instance.PlayOneShot(FModEvents.HitByAxe);
					try {
						// Each blade deals dark damage computed from ATK with a factor of 0.25,
						// then destroys its own obstacle with 100 damage. Exceptions are logged so
						// the blade is still removed and the block is still released.
						target.TakeDamage(null, ResistType.DARK, GetSubStatValBasedOn(CharacterEnums.CharacterSubStats.ATK, 0.25f), this);
						Blades[i].Obstacle.TakeDamage(100);
					} catch (System.Exception e) {
						Debug.LogError(e);
					}
					Blades.RemoveAt(i--);
				}
			}
			// The whole flight is capped at 3 s even if blades remain.
			if (counter > 3) {
				break;
			}
			yield return null;
		}

		// The cull consumes the MARKED debuff on the final target.
		target.RemoveDebuffByType(ResistType.MARKED);

		yield return new WaitForSeconds(1);
		CombatEngineTIO.Instance.RemoveEndOfRoundBlock(block);
	}

	public void OnBlades(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// Candidates are standable cells within range 2 of the reaper. Free cells next to alive
		// party members come first and are taken out of the pool, so no cell is picked twice.
		var cells = CombatEngineTIO.Instance.CellGrid.GetCellsInRange(StageObject.Cell, 2);
		cells.RemoveAll((c) => { return !c.CanWeStandHere; });
		var bladeCells = new List<Cell>();
		foreach (var p in PartyManager.Instance.GetCurrentAliveParty(false, true)) {
			foreach (var npCell in p.StageObject.Cell.GetValidCellNeighboursNotOccupied()) {
				if (cells.Contains(npCell)) {
					bladeCells.Add(npCell);
					cells.Remove(npCell);
				}
			}
		}

		for (int i = 0; i < 3; i++) { // if we don't have 3 cells around party, find some random ones
			if (bladeCells.Count >= 3 || cells.Count <= 0) {
				break;
			}
			// Each pass adds one random cell, so three passes are enough to reach three blades
			// from none.
			var randomCell = cells[Random.Range(0, cells.Count)];
			bladeCells.Add(randomCell);
			cells.Remove(randomCell);
		}
		// Shuffling before the spawn means that when more than three party-adjacent cells qualify,
		// a random three of them get blades.
		bladeCells.Shuffle();

		for (int i = 0; i < bladeCells.Count; i++) { // spawn the next three blades
			if (i >= 3) {
				break;
			}
			if (i < bladeCells.Count) {
				var blade = GameObject.Instantiate(StageObject.EffectPrefabs[1], bladeCells[i].transform.position, Quaternion.identity, bladeCells[i].transform).GetComponent<CullingBlades>();
				blade.OurCell = bladeCells[i];
				Blades.Add(blade);
			}
		}
	}

	public override void OnTeleport()
	{
		base.OnTeleport();

		FModSounds.Instance.PlayOneShot(FModEvents.SpectralReaperTeleport);
	}

	/// <summary>
	/// Every blade still present is destroyed and the list is emptied, since RemoveAt(i--) runs on
	/// each pass. The end-of-turn listener is removed before the base death handling runs.
	/// </summary>
	protected override void _OnDeath()
	{
		for (int i = 0; i < Blades.Count; i++) {
			if (Blades[i] != null && Blades[i].gameObject != null) {
				Blades[i].Obstacle.TakeDamage(100);
			}
			Blades.RemoveAt(i--);
		}
		EventManager.Instance.RemoveEndOfTurnCombatListener(_endOfTurn);

		base._OnDeath();
	}
    public override bool StartCombatTurn()
    {
		// Removing before adding keeps exactly one registration of _endOfTurn, however many turns
		// start.
		EventManager.Instance.RemoveEndOfTurnCombatListener(_endOfTurn);
		EventManager.Instance.AddEndOfTurnCombatListener(_endOfTurn);
		for (int i = 0; i < Blades.Count; i++) {
			if (Blades[i] == null || Blades[i].gameObject == null) {
				Blades.RemoveAt(i--);
			}
		}
		// Returns true whenever the VoidShroud buff is active, even if the base returns false.
		return base.StartCombatTurn() || HasBuff("VoidShroud");
    }

    public void OnShroud(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		AddBuff(new BuffVoidOfTheShroud(this, 1));
	}

	/// <summary>
	/// Scores how good a target is for each skill from a given cell. Channel scores 2 plus the
	/// distance only if blades exist and the target is marked, so a distance of 3 gives 5;
	/// otherwise it scores 0. Culling Blades scores 3.5 plus the distance for a marked target, or
	/// 0. Void Shroud scores 0.75 below 35% HP plus 0.25 per neighbouring opponent, so 30% HP with
	/// two opponents gives 1.25. Any other skill scores 1.
	/// </summary>
	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if (skill.IdName == "Channel") {
			if (Blades.Count > 0 && target.HasDebuff(ResistType.MARKED)) {
				return 2 + target.StageObject.Cell.GetDistance(cell);
			}
			return 0;
		}
		if (skill.IdName == "CullingBlades") {
			float bladeScore = 0;
			if (target.HasDebuff(ResistType.MARKED)) {
				bladeScore += 3.5f + target.StageObject.Cell.GetDistance(cell);
			}
			return bladeScore;
		}
		if (skill.IdName == "VoidShroud") {
			float shroudScore = 0;
			if (GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 0.35f) {
				shroudScore += 0.75f;
			}
			shroudScore += cell.GetNeighbourOpponents(true, StageObject.Cell).Count * 0.25f;

			return shroudScore;
		}

		return 1;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		for (int i = 0; i < Blades.Count; i++) {
			if (Blades[i] == null || Blades[i].gameObject == null) {
				Blades.RemoveAt(i--);
			}
		}

		var desires = new List<AiCombatDesire>();
		// While channeling, CullAttack is the only desire. Otherwise all four other skills are
		// offered at equal weight 1.0.
		if (IsChanneling()) {
			desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("CullAttack"), 1.0f));
		} else {
			desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Channel"), 1.0f));
			desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("VoidShroud"), 1.0f));
			desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("CullingBlades"), 1.0f));
			desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("MarkedForDeath"), 1.0f));
		}

		return desires;
	}
}
