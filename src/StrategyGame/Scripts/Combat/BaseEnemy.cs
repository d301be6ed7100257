/*
 * Builds enemy combat behaviour on top of the shared character base class. Stats come from a
 * per-class config entry, scaled by variant and difficulty. Each turn start moves the enemy off an
 * invalid cell, runs its passives, clears hex warnings, resets damage taken, and refills a
 * per-round skill pool that skill selection draws from without replacement. Init subscribes to
 * cell-enter events and ShutdownStageObjects unsubscribes, so the two calls must be paired. Bosses
 * die through a coroutine that freezes animators, dims the screen and plays slash and blood
 * effects, holding a static flag while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseEnemy : BaseClass
{
	/// <summary>
	/// Read at every turn start; for Volatile entries VarNum is the running turn counter and
	/// VarNum2 its trigger threshold.
	/// </summary>
	protected List<CharacterPassiveDetails> Passives = new List<CharacterPassiveDetails>();

	public EnemyVariantType Variant;

	public bool IsBoss;

	public List<EnemyGroupClassification> GroupClassifications = new List<EnemyGroupClassification>();

	protected int VolatileStacks;

	/// <summary>
	/// Refilled from mSkills at each turn start; GetSkillToUseByType removes whatever it picks, so
	/// a skill is offered at most once per round.
	/// </summary>
	private List<BaseSkill> mSkillsToConsiderForCurrentRound = new List<BaseSkill>();

	/// <summary>
	/// Each entry owns an instantiated warning graphic, which the removal methods destroy along
	/// with the entry.
	/// </summary>
	public List<HexTileAttackWarning> HexTileAttackWarnings = new List<HexTileAttackWarning>();

	public CellToConsider ForceMoveToThisCell;

	public bool SkipNextMovementPhase;

	public string DataSubCategory = "";

	public List<string> ItemIdToDrop = new List<string>();

	/// <summary>
	/// Static, so it is shared by all enemies; true only while PlayDramaticDeath is running.
	/// </summary>
	public static bool DRAMATIC_DEATH_PLAYING;

	public EnemyType Type { get; protected set; }

	public override string ClassNameDisplay
	{
		get
		{
			if (IsBoss)
			{
				return Utility.EliteIcon + mClassNameDisplay;
			}
			return mClassNameDisplay;
		}
		set
		{
			mClassNameDisplay = value;
		}
	}

	public HexTileAttackWarning AddHexAttackWarning(MyHexagon hex)
	{
		HexTileAttackWarning hexTileAttackWarning = new HexTileAttackWarning();
		hexTileAttackWarning.Hex = hex;
		// The graphic is parented to the hex and given a zero local position, so it sits on the
		// hex and moves with it.
		hexTileAttackWarning.Animation = UnityEngine.Object.Instantiate(GlobalPrefabs.Instance.HexWarningGraphic, hex.transform);
		hexTileAttackWarning.Animation.transform.localPosition = Vector3.zero;
		HexTileAttackWarnings.Add(hexTileAttackWarning);
		return hexTileAttackWarning;
	}

	public virtual string GetChannelingText()
	{
		return "";
	}

	public override void InterruptCasting(List<ResistType> conditionsToRemove)
	{
		RemoveAllHexAttackWarnings();
		base.InterruptCasting(conditionsToRemove);
	}

	public void RemoveHexAttackWarning(MyHexagon hex)
	{
		for (int i = 0; i < HexTileAttackWarnings.Count; i++)
		{
			if (HexTileAttackWarnings[i].Hex == hex)
			{
				UnityEngine.Object.Destroy(HexTileAttackWarnings[i].Animation);
				// The post-decrement keeps i on the element that slid into the removed slot, so
				// consecutive warnings on the same hex are all removed.
				HexTileAttackWarnings.RemoveAt(i--);
			}
		}
	}

	public void RemoveAllHexAttackWarnings()
	{
		for (int i = 0; i < HexTileAttackWarnings.Count; i++)
		{
			// Entries whose graphic is already gone are skipped, then the whole list is replaced.
			if (HexTileAttackWarnings[i].Animation != null)
			{
				UnityEngine.Object.Destroy(HexTileAttackWarnings[i].Animation);
			}
		}
		HexTileAttackWarnings = new List<HexTileAttackWarning>();
	}

	public override int[] CombatPos
	{
		get
		{
			return CombatEngineTIO.Instance.GetEnemyCombatPos(UNIQUE_ID);
		}
	}

	public virtual bool IsCellViableToAttack(Cell c, BaseSkill skill)
	{
		return true;
	}

	/// <summary>
	/// DataSubCategory is joined with no separator, so a non-empty value must end in its own slash;
	/// with "" the path is folder + ClassName/ClassName.prefab.
	/// </summary>
	public override string ResourceObject => SystemsManager.Instance.ENEMY_PREFAB_FOLDER + DataSubCategory + ClassName + "/" + ClassName + ".prefab";

	public override string PortraitObject => SystemsManager.Instance.DATA_ENEMY_FOLDER + ClassName + "/" + ClassName;

	public override string TurnOrderPotrait => SystemsManager.Instance.DATA_ENEMY_FOLDER + ClassName + "/" + ClassName;

	public CombatPositionCol PreferredCol { get; set; }

	protected override void _OnDeath()
	{
		RemoveAllHexAttackWarnings();
		base._OnDeath();
	}

	protected override bool CanShowViolentDeath => false;

	public BaseEnemy()
	{
		PreferredCol = CombatPositionCol.FRONT;
	}

	public override float GetSubStatValBasedOn(CharacterEnums.CharacterSubStats subStat, float value)
	{
		// Fetched before the switch even though ACCURACY, SPD and the default case never use it.
		CharacterConfigJson charConfigToUse = DynamicDataManager.Instance.CharacterConfig[ClassName];
		switch (subStat)
		{
		case CharacterEnums.CharacterSubStats.ACCURACY:
			return 100f;
		case CharacterEnums.CharacterSubStats.ATK:
		{
			float num2 = ((Variant == EnemyVariantType.Elite) ? 1.25f : 1f);
			// Example: config ATK 20 on an Elite with EnemyAttackPower 1.5 gives 20 × 1.25 × 1.5 =
			// 37.5.
			return charConfigToUse.ATK * num2 * SystemsManager.Instance.DifficultyOptions.EnemyAttackPower;
		}
		case CharacterEnums.CharacterSubStats.CRIT_CHANCE:
			return charConfigToUse.CRIT_CHANCE;
		case CharacterEnums.CharacterSubStats.CRIT_DAMAGE:
		{
			float num3 = ((Variant == EnemyVariantType.Elite) ? 1.25f : 1f);
			return charConfigToUse.CRIT_DAMAGE * num3;
		}
		case CharacterEnums.CharacterSubStats.DEF:
		{
			float num4 = ((Variant == EnemyVariantType.Elite) ? 1.25f : 1f);
			return charConfigToUse.DEF * num4;
		}
		case CharacterEnums.CharacterSubStats.EVA:
			return charConfigToUse.EVA;
		case CharacterEnums.CharacterSubStats.PER:
			return charConfigToUse.PER;
		case CharacterEnums.CharacterSubStats.HP:
		{
			// Elites get double HP rather than the 1.25 used for other stats; config HP 100,
			// Elite, EnemyHealth 1 gives 200.
			float num = ((Variant == EnemyVariantType.Elite) ? 2 : 1);
			return charConfigToUse.HP * num * SystemsManager.Instance.DifficultyOptions.EnemyHealth;
		}
		case CharacterEnums.CharacterSubStats.SPD:
			// Speed ignores the config and returns the caller's value unchanged.
			return value;
		default:
			return 0f;
		}
	}

	public override void Init(bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1)
	{
		base.Init(isLoadedFromFile, firstName, lastName, age);
		// A copy, so drops removed from this enemy leave the config list intact.
		ItemIdToDrop = new List<string>(DynamicDataManager.Instance.CharacterConfig[ClassName].ResourceDrop);
		IsBoss = DynamicDataManager.Instance.CharacterConfig[ClassName].IsBoss;
		// Runs after IsBoss is set, so a boss's first name includes the elite icon prefix.
		CharacterInfo.FirstName = ClassNameDisplay;
		HasAlternativePalettes = false;
		// Must be undone by ShutdownStageObjects, or the handler keeps this enemy referenced and
		// reacting to events.
		EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEventBaseEnemy;
	}

	public override void ShutdownStageObjects()
	{
		EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEventBaseEnemy;
		base.ShutdownStageObjects();
	}

	public void ForceNextMovementToCell(CellToConsider cell)
	{
		ForceMoveToThisCell = cell;
	}

	public int GetXpWorth()
	{
		// Example: max HP 200 gives 10 + ceil(2.5) = 13; Elite adds 25 for 38, a boss adds 50 for
		// 88, and DungeonDifficulty 3 adds 0.5 before rounding.
		int num = 10 + Mathf.CeilToInt(GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat / 80f);
		switch (Variant)
		{
		case EnemyVariantType.Normal:
			num += 0;
			break;
		case EnemyVariantType.Elite:
			num += 25;
			break;
		}
		if (IsBoss)
		{
			num += 50;
		}
		// At DungeonDifficulty 1 the difficulty term adds nothing.
		return Utility.RoundToInt(num + (TioDungeons.Instance.DungeonDifficulty - 1) * 0.25f);
	}

	public override void StartNewCombatEncounter()
	{
		base.StartNewCombatEncounter();
	}

	public virtual BaseSkill GetSkillToUseByType(SkillTypeClassification skillType)
	{
		// Only skills of the requested type with no remaining cooldown qualify; an empty match
		// returns null.
		List<BaseSkill> list = mSkillsToConsiderForCurrentRound.FindAll((BaseSkill c) => c.CurrentSkillTypeClassification == skillType && c.RoundsTillUsable == 0);
		if (list.Count == 0)
		{
			return null;
		}
		BaseSkill baseSkill = list[UnityEngine.Random.Range(0, list.Count)];
		// The pick leaves the pool before the range check, so a skill rejected below is not
		// offered again this round.
		mSkillsToConsiderForCurrentRound.Remove(baseSkill);
		if (!TioAiPlayer.IsPotentialAbilityInRangeAndPreventingMovement(baseSkill))
		{
			baseSkill = null;
		}
		return baseSkill;
	}

	public virtual AiCombatDesire GetAiQuerks(AiCombatDesire ai, BaseSkill skill)
	{
		return ai;
	}

	public virtual BaseSkill FinalizeAbilitySelection(BaseSkill skillToUse, AiCombatDesire aiActionChosen, List<BaseClass> potentialTargets)
	{
		return skillToUse;
	}

	protected override void DoFinalDeathAnimAndSounds()
	{
		if (IsBoss)
		{
			// Boss deaths replace the base animation with the dramatic sequence and add 10 to this
			// shared timer.
			TioAiPlayer.HACK_ABORT_WALK_TIME += 10f;
			FModSounds.Instance.PlayOneShot(FModEvents.DramaticDeath);
			SystemsManager.Instance.StartCoroutine(PlayDramaticDeath());
		}
		else
		{
			base.DoFinalDeathAnimAndSounds();
		}
	}

	private void Instance_OnEnterCombatCellEventBaseEnemy(Cell cell, BaseClass obj)
	{
		// Re-aims a channeled skill whenever this enemy enters a new cell mid-channel.
		if (obj == this && IsChanneling())
		{
			SetChanneledTargets();
		}
	}

	private IEnumerator PlayDramaticDeath()
	{
		DRAMATIC_DEATH_PLAYING = true;
		// Snapshot taken once; animators created later are neither frozen here nor resumed at the
		// end.
		Animator[] allAnimators = UnityEngine.Object.FindObjectsOfType<Animator>();
		Animator[] array = allAnimators;
		foreach (Animator animator in array)
		{
			// Animators carrying AnimCallbackHelper or named with the "_noPause" suffix keep
			// running during the freeze.
			if (animator != null && animator.GetComponent<AnimCallbackHelper>() == null && !animator.gameObject.name.EndsWith("_noPause"))
			{
				animator.speed = 0f;
			}
		}
		FModSounds.Instance.StopMusic();
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.SMALL_AMOUNT, StageObject.GetCenterOfCharacterWorldPos());
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, StageObject.GetCenterOfCharacterWorldPos());
		SpriteRenderer fader = CombatEngineTIO.Instance.ScreenCover;
		fader.transform.localScale = new Vector3(Screen.width, Screen.height, 1f);
		// A full-screen white flash for 0.1 s, then the cover turns transparent.
		fader.color = new Color(1f, 1f, 1f, 1f);
		fader.enabled = true;
		yield return new WaitForSeconds(0.1f);
		fader.color = new Color(0f, 0f, 0f, 0f);
		yield return new WaitForSeconds(1f);
		CameraAnimManager.Instance.Effects.ZoomIn(0.5f, TinyTween.ScaleFuncs.SineEaseInOut, base.StageObject.transform.position + new Vector3(0f, 60f, 0f), true);
		CameraAnimManager.Instance.Effects.TiltShiftOn(CameraEffects.TiltShiftType.Combat);
		// The dying enemy moves onto the cover's sorting layer, so it stays visible above the
		// dimming; a player-side caster of the queued skill is lifted too.
		int oldLayer = StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID;
		StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = fader.sortingLayerID;
		BaseSkill curSkillUsed = CombatEngineTIO.Instance.QueuedAbility;
		if (curSkillUsed != null && curSkillUsed.Caster.IsGoodGuy)
		{
			curSkillUsed.Caster.StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = fader.sortingLayerID;
		}
		fader.color = new Color(0f, 0f, 0f, 0f);
		fader.enabled = true;
		TinyTween.FloatTween alphaFader = new TinyTween.FloatTween();
		// Fades the cover from 0 to 0.95 alpha over 0.25 s, advancing one frame at a time.
		alphaFader.Start(0f, 0.95f, 0.25f, TinyTween.ScaleFuncs.Linear);
		while (alphaFader.State == TinyTween.TweenState.Running)
		{
			fader.color = new Color(0f, 0f, 0f, alphaFader.CurrentValue);
			alphaFader.Update(Time.deltaTime);
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		SpriteRenderer rend = GetAnimator().GetComponent<SpriteRenderer>();
		// Ten slashes, each using a random prefab 1–24 (the int Range max is exclusive) within 15
		// units of centre; the sprite swaps to a flat text shader for 0.05 s as a hit flash.
		for (int iter = 0; iter < 10; iter++)
		{
			int randNum = UnityEngine.Random.Range(1, 25);
			Vector3 randOffset = UnityEngine.Random.insideUnitCircle * 15f;
			UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/DramaticDeath/DramaticDeathSlash" + randNum + "/DramaticDeathSlash" + randNum + ".prefab"), StageObject.GetCenterOfCharacterWorldPos() + randOffset + new Vector3(0f, 0f, -100f), Quaternion.identity);
			yield return new WaitForSeconds(0.09f);
			Shader oldShader = rend.material.shader;
			rend.material.shader = Shader.Find("GUI/Text Shader");
			GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, StageObject.GetCenterOfCharacterWorldPos() + randOffset, fader.sortingLayerID);
			yield return new WaitForSeconds(0.05f);
			rend.material.shader = oldShader;
		}
		yield return new WaitForSeconds(0.7f);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		yield return new WaitForSeconds(0.03f);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.MEDIUM_AMOUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		yield return new WaitForSeconds(0.02f);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.SMALL_AMOUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.SMALL_AMOUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
		yield return new WaitForSeconds(0.5f);
		alphaFader = new TinyTween.FloatTween();
		// Fades from whatever alpha was reached back to 0 over 0.5 s.
		alphaFader.Start(fader.color.a, 0f, 0.5f, TinyTween.ScaleFuncs.Linear);
		while (alphaFader.State == TinyTween.TweenState.Running)
		{
			fader.color = new Color(0f, 0f, 0f, alphaFader.CurrentValue);
			alphaFader.Update(Time.deltaTime);
			yield return null;
		}
		fader.enabled = false;
		// Both sprites go back to the enemy's saved layer value.
		StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = oldLayer;
		if (curSkillUsed != null && curSkillUsed.Caster.IsGoodGuy)
		{
			curSkillUsed.Caster.StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = oldLayer;
		}
		// Every animator in the snapshot is set to speed 1, including any that were skipped by the
		// freeze.
		Animator[] array2 = allAnimators;
		foreach (Animator animator2 in array2)
		{
			if (animator2 != null)
			{
				animator2.speed = 1f;
			}
		}
		PlayDeathSound();
		yield return new WaitForSeconds(1f);
		CameraAnimManager.Instance.Effects.ZoomOut(0.7f);
		CameraAnimManager.Instance.Effects.TiltShiftOff();
		FModSounds.Instance.PlayMusic(FModSounds.Instance.PrevMusicEvent);
		// Cleared only after music and camera are restored, so the flag covers the whole sequence.
		DRAMATIC_DEATH_PLAYING = false;
	}

	protected virtual int GetHealingSporePassiveAmount()
	{
		// Truncates toward zero: max HP 150 heals 30.
		return (int)((float)GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * 0.2f);
	}

	public override bool StartCombatTurn()
	{
		return StartCombatTurn(endTurn: false);
	}

	public virtual void SetChanneledTargets()
	{
		RemoveAllHexAttackWarnings();
	}

	public override bool StartCombatTurn(bool endTurn)
	{
		// Unless OverrideCannotMiss is set, an enemy on an invalid or untargettable cell is
		// relocated to the nearest cell before acting.
		if (!CombatEngineTIO.Instance.OverrideCannotMiss && StageObject != null && StageObject.Cell != null && (!StageObject.Cell.ValidHexInCombat || StageObject.Cell.ForceUntargettable))
		{
			StageObject.MoveToNewLocationGradually(CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(StageObject.Cell.transform.position, getForceUntargettable: true), 0f, false, false, 0f);
		}
		foreach (CharacterPassiveDetails passive in Passives)
		{
			CharacterPassiveEnum character = passive.Passive;
			if (character != CharacterPassiveEnum.HealingSpores)
			{
				// Volatile counts turns: with VarNum2 3, the third turn start fires the callback
				// and resets the count to 0.
				if (character == CharacterPassiveEnum.Volatile)
				{
					CharacterPassiveDetails characterPassiveDetails = passive;
					int varNum = characterPassiveDetails.VarNum + 1;
					characterPassiveDetails.VarNum = varNum;
					if (varNum >= passive.VarNum2)
					{
						passive.VarNum = 0;
						HandlePassiveCallback(passive);
					}
				}
			}
			else if (DamageReceivedSinceLastTurn == 0 && GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 1f)
			{
				UnityEngine.Object.Instantiate(GlobalPrefabs.Instance.PassiveHealingSpores).transform.position = StageObject.transform.position;
				HealSelf(GetHealingSporePassiveAmount());
			}
		}
		// Runs after the passives so they still see last turn's damage total before it is reset.
		RemoveAllHexAttackWarnings();
		DamageReceivedSinceLastTurn = 0;
		// A fresh copy, so removing picks from the pool never changes mSkills.
		mSkillsToConsiderForCurrentRound = new List<BaseSkill>(mSkills);
		return base.StartCombatTurn(endTurn);
	}

	public virtual int GetPreferredDistance(BaseSkill skill)
	{
		// Returns the skill's range in both branches; subclasses override this to keep other
		// distances.
		if (skill.Range == 1)
		{
			return 1;
		}
		return skill.Range;
	}

	public virtual List<AiCombatDesire> DoCombatAi()
	{
		return null;
	}

	public virtual void HandlePassiveCallback(CharacterPassiveDetails passive)
	{
	}

	public void CarefullyRemoveSkillWARNING(int indexToRemove)
	{
		// Changes only mSkills; the current round's pool is a copy and keeps the removed skill
		// until the next turn start.
		mSkills.RemoveAt(indexToRemove);
	}
}
