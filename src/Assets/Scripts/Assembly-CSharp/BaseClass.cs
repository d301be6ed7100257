/*
 * Models one combat character, ally or enemy depending on IsGoodGuy, and owns its stats,
 * conditions, injuries, traits, relationships, gear and skills. The constructor builds six core
 * stats and thirteen sub stats in enum order. Init then rolls starting values from the class
 * config and adds the shared skills, and LoadData, run after Init, restores a saved character over
 * that state. In combat the turn flows from StartCombatTurn through DoAbility and AbilityFinished
 * to EndOfTurn, while every hit goes from TakeDamage into DealDamage and then into knockdown,
 * bleed-out pips or _OnDeath. Between missions AdvanceDay heals or worsens injuries, expires
 * traits, burns off fatigue and rolls for retirement or death by age. Most side effects go through
 * shared singletons, and the static mitigation fields are scratch values that damage-event
 * listeners write during a single DealDamage call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvHelper;
using I2.Loc;
using UnityEngine;

public class BaseClass
{
	/// <summary>
	/// A column and row pair the character would like to stand on; GetDesiredCombatPos reads these
	/// by index.
	/// </summary>
	public class DesiredCombatPos
	{
		public CombatPositionCol Col;

		public CombatPositionRow Row;

		public DesiredCombatPos(CombatPositionCol c, CombatPositionRow r)
		{
			Col = c;
			Row = r;
		}
	}

	/// <summary>
	/// Bundles every input of one hit so DealDamage gets a single object; the overloads of
	/// TakeDamage fill it and showTakeDamageAnim defaults to true.
	/// </summary>
	public class TakeDamageObject
	{
		public ResistType damageType;

		public float number;

		public BaseClass attacker;

		public bool didWeCrit;

		public BaseSkill attackAbility;

		public DebuffBase debuffThatHurtUs;

		public bool damageFromStartOfTurn;

		public bool ignoresDefense;

		public bool showTakeDamageAnim = true;
	}

	/// <summary>
	/// Shared scratch value for the overshield step: DealDamage sets it to 0, raises the overshield
	/// event so listeners can write the absorbed amount, clamps it at 0 and subtracts it. It only
	/// means something during that call and is shared by every character.
	/// </summary>
	public static float OvershieldMitigated = 0f;

	/// <summary>
	/// Shared scratch value for the general damage event: DealDamage zeroes it, raises the damage
	/// event, then subtracts whatever listeners stored before the defense and injury steps run.
	/// </summary>
	public static float DmgMitigation = 0f;

	/// <summary>
	/// Ability upgrade points granted on reaching a level, indexed by the new level. Reaching level
	/// 2 gives 2 and reaching level 3 gives 1. Levels past 19 give nothing because TriggerLevelUp
	/// skips out-of-range indexes. LoadData also sums entries 2 through the current level to
	/// rebuild unspent points.
	/// </summary>
	public static int[] upgradePointsGivenPerLevel = new int[20] { 0, 1, 2, 1, 2, 1, 2, 1, 1, 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };

	/// <summary>
	/// Attribute points granted on reaching a level, indexed the same way as the upgrade table; it
	/// has ten entries, so only levels up to 9 grant any.
	/// </summary>
	public static int[] attPointsGivenPerLevel = new int[10] { 0, 1, 2, 1, 2, 1, 2, 1, 1, 2 };

	public int LastDayOfMission;

	public StoryPerson CharacterInfo;

	public int NextCheckForRetirementDay;

	/// <summary>
	/// World day on or after which AdvanceDay next rolls for death by old age; it is rescheduled
	/// each time the roll is made.
	/// </summary>
	private int NextCheckForDeathDay;

	public bool ShowViolentDeath;

	/// <summary>
	/// Running total of rounded damage received, added to on every hit that deals more than zero.
	/// </summary>
	protected int DamageReceivedSinceLastTurn;

	private BaseUnitStageObject mStageObject;

	public bool BattlePositionSet;

	/// <summary>
	/// Raw bleed-out capacity; TotalBleedOutPips subtracts injury reductions from it before use.
	/// </summary>
	private int mTotalBleedOut;

	public BaseSkill AttackOfOpportunitySkill;

	/// <summary>
	/// Remaining bleed-out pips; the CurrentBleedOutPips setter keeps it between 0 and the reduced
	/// total, though LoadData writes it directly.
	/// </summary>
	private int mCurrentBleedPips;

	public bool PreventSprintThisTurn;

	public BaseSkill LastSkillWeUsed;

	public BaseSkill SkillUsedLastRound;

	/// <summary>
	/// Cached answer of AreWeRested, returned unchanged while the world state is 0 and recomputed
	/// in any other state or when the check is forced.
	/// </summary>
	private bool IsInRestedState;

	public bool TeleportOnMove;

	/// <summary>
	/// Unrounded loyalty; AdjustLoyalty keeps it within 0..100, and Loyalty exposes it rounded.
	/// </summary>
	protected float mLoyalty;

	public EvasionSkill EvasionSkill;

	public float BonusDodgeValFor1Time;

	public CharacterEnums.CharacterStats SecondaryStat;

	public int TotalDamageDealt;

	public int TotalKills;

	public int DayJoinedGuild;

	public int NumMissions;

	public int AttributePointsAvailable;

	public int AbilityUpgradePoints;

	/// <summary>
	/// Cumulative XP over the whole career rather than progress within the current level; the level
	/// maths subtract the summed per-level costs from it.
	/// </summary>
	protected int mXP;

	/// <summary>
	/// While above zero, AddDebuff rejects every debuff that is allowed to be resisted and shows a
	/// "resisted" status text.
	/// </summary>
	public int ResistAllDebuffsLock;

	public int HexesTraversedOnTurn;

	protected WeaponType mWeaponType;

	public bool AutoDeathOnZeroHp;

	private bool mResistKnockback;

	public bool IsDead;

	/// <summary>
	/// Kept separately from mSkills so StartNewCombatRound can re-enable turn delay without
	/// searching the list.
	/// </summary>
	private PassTurn PassTurnSkill;

	public int CurrentHairPaletteIndex;

	public int CurrentSkinPaletteIndex;

	protected Sprite mPortraitImage;

	protected Sprite mPortraitTurnImage;

	protected Vector2 mCharacterIdlePosOffset;

	protected Vector2 mCharacterIdleSize;

	protected string mCharacterIdleResourceName;

	public bool doEndOfRoundChannelingLogic;

	/// <summary>
	/// Set at the start of each turn when any current debuff uses the "charmed" icon, and cleared
	/// at the start of the next.
	/// </summary>
	private bool _isCharmed;

	public bool CharacterTurnIsFullyInitialized;

	private int DEBUG_FORCE_INJURY;

	/// <summary>
	/// Name of the last animator trigger fired; _setTriggerAnim resets it before setting a new one
	/// so an unconsumed trigger cannot fire later.
	/// </summary>
	private string mHackLastTrigger;

	/// <summary>
	/// Set by LoadData so LoadImages does not overwrite saved portrait choices with a random
	/// default.
	/// </summary>
	private bool _portraitDataSet;

	/// <summary>
	/// Starts empty; the constructor assigns a fresh id through UNIQUE_ID so the character is
	/// registered with the realm simulation.
	/// </summary>
	private ShortGuid uniqueId = ShortGuid.Empty;

	public ClassArchetype Archetype = ClassArchetype.NONE;

	protected bool mCanBeHitWithAttackOfOpportunity = true;

	public List<string> SpecialId = new List<string>();

	protected string mClassNameDisplay = "";

	public string DefaultWeapon = "";

	public bool AllowDeathAnim = true;

	public int LastDayKnockedDown = -1;

	public CharacterContract Contract = new CharacterContract();

	public LastDungeonStats LastDungeonStats = new LastDungeonStats();

	public CharacterVoicePack VoicePack = new CharacterVoicePack();

	public List<GameObject> DestroyWhenStageObjDestroyed = new List<GameObject>();

	/// <summary>
	/// Redirect entries: while another character is the focus for a damage source, DoAbility sends
	/// matching hostile skills aimed at this character to that focus instead.
	/// </summary>
	private List<DamageFocus> mDamageFocuses = new List<DamageFocus>();

	private List<CharacterTraitObject> mTraits = new List<CharacterTraitObject>();

	public string RestingAtInfirmary = "";

	protected CharacterEnums.CharacterStats mDefenseStat = CharacterEnums.CharacterStats.DEX;

	public bool SkipAwakeningSound = true;

	protected FModEvents AwakeningSound = FModEvents.Count;

	public FModEvents BlockDodgeSoundEffect = FModEvents.BlockThud;

	protected FModEvents DeathCry = FModEvents.Count;

	protected FModEvents ChannelingAudio0 = FModEvents.Count;

	protected FModEvents ChannelingAudio1 = FModEvents.Count;

	public bool DoInjuryMovementChecks = true;

	public List<TauntedData> TauntedBy = new List<TauntedData>();

	private List<BuffBase> mBuffs = new List<BuffBase>();

	private List<DebuffBase> mDebuffs = new List<DebuffBase>();

	/// <summary>
	/// Types of every debuff actually stored this combat, duplicates included; reset by
	/// StartNewCombatEncounter.
	/// </summary>
	private List<ResistType> mAllDebuffsThisCombat = new List<ResistType>();

	private List<DamageBooster> mDamageBoosters = new List<DamageBooster>();

	private List<OnDamageMod> mOnDamageMods = new List<OnDamageMod>();

	public List<EnemyHateObject> mEnemyHateList = new List<EnemyHateObject>();

	/// <summary>
	/// Keyed by the other character's unique id; at most one relationship per partner.
	/// </summary>
	private Dictionary<ShortGuid, PlayerRelationship> mRelationships = new Dictionary<ShortGuid, PlayerRelationship>();

	public CharacterEnums.CharacterStats PrimaryStat = CharacterEnums.CharacterStats.WIS;

	public List<int> DatesUsedOnMissions = new List<int>();

	public int DeathDay = -1;

	public EquippedGear Gear = new EquippedGear();

	private int mCurrentLevel = 1;

	protected Vector3 mCharacterSheetPosition = new Vector3(35f, -50f, 0f);

	public bool NextAbilityCostsCharge = true;

	protected List<DesiredCombatPos> mDesiredCombatPositions = new List<DesiredCombatPos>();

	protected List<BaseClass> mSummonedAllies = new List<BaseClass>();

	protected List<CoreStatObject> mCoreStats = new List<CoreStatObject>();

	protected List<SubStatObject> mSubStats = new List<SubStatObject>();

	protected List<BaseSkill> mSkills = new List<BaseSkill>();

	protected Dictionary<string, BaseSkill> SkillsByName = new Dictionary<string, BaseSkill>();

	/// <summary>
	/// Class resists; _RecalculateResists replaces this list and the class vulnerability and
	/// immunity lists from config at every turn start, so direct edits last only until then.
	/// </summary>
	public List<ResistType> mResists = new List<ResistType>();

	/// <summary>
	/// Temporary resist, immunity and vulnerability entries; EndCombat replaces all three lists,
	/// and SaveData writes them with their round counters.
	/// </summary>
	public List<TempResist> mTempResists = new List<TempResist>();

	public List<ResistType> mVulnerabilities = new List<ResistType>();

	public List<ResistType> mImmunities = new List<ResistType>();

	public List<TempResist> mTempImmunity = new List<TempResist>();

	public List<TempResist> mTempVulnerability = new List<TempResist>();

	protected bool mIsGoodGuy = true;

	/// <summary>
	/// Chosen portrait piece id per layer. SaveData writes layers 0..10 by enum value, so every one
	/// of those keys must be present before saving.
	/// </summary>
	public Dictionary<PortraitLayerEnum, string> PortraitCustomizations = new Dictionary<PortraitLayerEnum, string>();

	public string PortraitFaceTypeId = "";

	public bool HasAlternativePalettes = true;

	public int CurrentOutfitPaletteIndex = -1;

	/// <summary>
	/// Current injury per body part. mInjuryList below holds the same objects for iteration and
	/// saving, and ApplyInjuryToBodyPart, RemoveInjury and LoadData update both together.
	/// </summary>
	private Dictionary<BodyPartLocationEnum, BodyPartInjuryTier> mInjuries = new Dictionary<BodyPartLocationEnum, BodyPartInjuryTier>();

	private List<BodyPartInjuryTier> mInjuryList = new List<BodyPartInjuryTier>();

	/// <summary>
	/// Colour word taken from the chosen hair image; it filters the coloured eyebrow and facial
	/// hair variants so they match the hair.
	/// </summary>
	private string defaultHairColor = "black";

	/// <summary>
	/// Characters this one has landed a killing blow on; DidWeKill checks it.
	/// </summary>
	private List<BaseClass> tempKillList = new List<BaseClass>();

	/// <summary>
	/// Changing the id re-registers the character: it is removed while the old id is still set and
	/// added back after the new one is stored, so the registry never holds a stale key.
	/// </summary>
	public ShortGuid UNIQUE_ID
	{
		get
		{
			return uniqueId;
		}
		set
		{
			RealmSimManager.Instance.RemoveCharacter(this);
			uniqueId = value;
			RealmSimManager.Instance.AddCharacter(this);
		}
	}

	/// <summary>
	/// False when the flag has been switched off or when any buff with the id "IgnoreAOO" is
	/// active.
	/// </summary>
	public bool CanBeHitWithAttackOfOpportunity
	{
		get
		{
			if (mCanBeHitWithAttackOfOpportunity)
			{
				return !HasBuff("IgnoreAOO");
			}
			return false;
		}
	}

	public virtual string ShadowCasterPrefabLoc => "Prefabs/CharacterClasses/CharacterShadowCaster.prefab";

	/// <summary>
	/// Restrained or frozen characters stay put when another unit tries to swap places with them.
	/// </summary>
	public bool CanBeSwappedOutOfPosition
	{
		get
		{
			if (!HasDebuff(ResistType.RESTRAIN))
			{
				return !HasDebuff(ResistType.FREEZE);
			}
			return false;
		}
	}

	public virtual string ClassNameDisplay
	{
		get
		{
			return mClassNameDisplay;
		}
		set
		{
			mClassNameDisplay = value;
		}
	}

	protected virtual bool CanShowViolentDeath => true;

	public EvasionType EvasionType { get; set; }

	public ResistType MainDamageType { get; protected set; }

	public BaseUnitStageObject StageObject => mStageObject;

	/// <summary>
	/// Either a restrain or a taunt debuff pins the character in combat.
	/// </summary>
	public bool PreventMovingInCombat
	{
		get
		{
			if (!HasDebuff(ResistType.RESTRAIN))
			{
				return HasDebuff(ResistType.TAUNT);
			}
			return true;
		}
	}

	public bool IsBandaged { get; set; }

	public virtual bool CanBeFeared => true;

	public RetiredState RetiredState { get; protected set; }

	public int RetireDate { get; protected set; }

	/// <summary>
	/// Effective bleed-out capacity: the raw total minus the summed MaxBleedOutReduced injury
	/// amounts, truncated to int and floored at 1. With a raw 6 and reductions of 2.5 and 1, the
	/// sum 3.5 truncates to 3, giving 3. Reductions of 7 would give max(1, -1) = 1.
	/// </summary>
	public int TotalBleedOutPips
	{
		get
		{
			List<InjuryEffectReasonObject> list = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[1] { InjuryEffectEnum.MaxBleedOutReduced }, this);
			int num = 0;
			if (list.Count > 0)
			{
				num += (int)list.Sum((InjuryEffectReasonObject d) => d.InjuryEffect.Amount);
			}
			return Mathf.Max(1, mTotalBleedOut - num);
		}
		set
		{
			mTotalBleedOut = value;
		}
	}

	/// <summary>
	/// The setter clamps into 0..TotalBleedOutPips: with a total of 4, assigning 7 stores 4 and
	/// assigning -1 stores 0. Lowering the total through new injuries does not re-clamp a value
	/// already stored.
	/// </summary>
	public int CurrentBleedOutPips
	{
		get
		{
			return mCurrentBleedPips;
		}
		set
		{
			mCurrentBleedPips = Mathf.Min(TotalBleedOutPips, Mathf.Max(0, value));
		}
	}

	/// <summary>
	/// An empty infirmary name means the character is not resting anywhere, so null is returned
	/// instead of looking up a city.
	/// </summary>
	public CityInfirmaryDetails RestingAtInfirmaryDetails
	{
		get
		{
			if (!(RestingAtInfirmary == ""))
			{
				return RealmSimManager.Instance.GetCityDetails(RestingAtInfirmary).Infirmary;
			}
			return null;
		}
	}

	/// <summary>
	/// Pinned characters report zero; otherwise the stage object's remaining movement points, so
	/// this needs a stage object.
	/// </summary>
	public virtual int MovementPoints
	{
		get
		{
			if (!PreventMovingInCombat && !HasDebuff(ResistType.RESTRAIN))
			{
				return StageObject.MovPointsRemaining;
			}
			return 0;
		}
	}

	public int InjuryPoints { get; set; }

	/// <summary>
	/// Attacking needs the turn not to be skipped, base HP above zero, and no current debuff or
	/// buff with AttackDisabled set.
	/// </summary>
	public virtual bool CanAttack
	{
		get
		{
			if (!SkipNextCombatTurn && GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue > 0f && CurrentDebuffs.Find((DebuffBase d) => d.AttackDisabled) == null)
			{
				return CurrentBuffs.Find((BuffBase d) => d.AttackDisabled) == null;
			}
			return false;
		}
	}

	public virtual bool CanEvade => !HasDebuff(ResistType.STUN);

	public virtual bool CanUseFocus => !HasDebuff(ResistType.SILENCE);

	public bool EndCurrentTurnAsap { get; set; }

	public bool RemoveFromTurnOrderOnDeath { get; protected set; }

	public virtual FModEvents BasicWeaponSfx => FModEvents.GenericSwing;

	public virtual Color ClassTextColor => Color.white;

	public virtual string DialoguePortrait => "";

	public bool CanUndoMovement { get; set; }

	/// <summary>
	/// Any injury whose status is IS_BEING_TREATED makes the character unavailable.
	/// </summary>
	public bool IsAvailableForDuty()
	{
		return mInjuryList.FirstOrDefault((BodyPartInjuryTier d) => d.Status == InjuryStatus.IS_BEING_TREATED) == null;
	}

	public PlayerLocation CurrentLocation { get; set; }

	/// <summary>
	/// Rounded to the nearest whole number for display and checks, so 10.4 reads as 10 and 10.6 as
	/// 11.
	/// </summary>
	public float Loyalty
	{
		get
		{
			return Mathf.Round(mLoyalty);
		}
	}

	public Temperment CurrentTemperment { get; set; }

	/// <summary>
	/// Channeling, read from the animator's channel bools, or blindness blocks attacks of
	/// opportunity.
	/// </summary>
	public virtual bool CanDoAttackOfOpportunity
	{
		get
		{
			if (!IsChanneling())
			{
				return !HasDebuff(ResistType.BLIND);
			}
			return false;
		}
	}

	/// <summary>
	/// Must not already be in any mentorship, as teacher or student, and must be older than 28 and
	/// at least level 5.
	/// </summary>
	public bool AvailableToBeMentor
	{
		get
		{
			if (!GuildManager.Instance.ActiveMentorshipsStudent.ContainsKey(UNIQUE_ID) && !GuildManager.Instance.ActiveMentorshipsTeacher.ContainsKey(UNIQUE_ID) && CharacterInfo.GetAge() > 28 && CurrentCharacterLevel >= 5)
			{
				return true;
			}
			return false;
		}
	}

	public bool HasMentor
	{
		get
		{
			return GuildManager.Instance.ActiveMentorshipsStudent.ContainsKey(UNIQUE_ID);
		}
	}

	/// <summary>
	/// Returns a reason key, or "true" when allowed; the checks run in order, so a teacher who also
	/// had a mentor reports "IsTeacherAlready".
	/// </summary>
	public string CanHaveMentor
	{
		get
		{
			if (GuildManager.Instance.ActiveMentorshipsTeacher.ContainsKey(UNIQUE_ID))
			{
				return "IsTeacherAlready";
			}
			if (HasMentor)
			{
				return "AlreadyHasMentor";
			}
			if (Rank == CharacterRankEnum.Master)
			{
				return "IsMaster";
			}
			return "true";
		}
	}

	public bool CanBleed { get; protected set; }

	public List<DamageBooster> CurrentDamageBoosters => mDamageBoosters;

	public List<DebuffBase> CurrentDebuffs => mDebuffs;

	public List<BuffBase> CurrentBuffs => mBuffs;

	public List<OnDamageMod> CurrentDamageMods => mOnDamageMods;

	public List<PlayerRelationship> Relationships => mRelationships.Values.ToList();

	public int XP => mXP;

	/// <summary>
	/// XP still missing for the next level. mXP is cumulative, so the XP already spent on levels
	/// 1..L is summed and removed first. If GetXpForLevel gave 0, 100 and 200 for levels 1 to 3, a
	/// level 2 character with 150 XP has 50 in-level progress and needs 200 - 50 = 150.
	/// </summary>
	public int GetXpNeededToLevel()
	{
		int num = GuildManager.GetXpForLevel(mCurrentLevel + 1);
		int num2 = 0;
		for (int i = 1; i <= mCurrentLevel; i++)
		{
			num2 += GuildManager.GetXpForLevel(i);
		}
		return num - (XP - num2);
	}

	public float GetXpToLevelPercent()
	{
		return GetXpToLevelPercent(0);
	}

	/// <summary>
	/// Fraction of the current level completed, with XpOffset treated as extra XP not yet added.
	/// The denominator works out to the next level's cost plus the offset. With the numbers above,
	/// 150 XP and offset 0 give 50/200 = 0.25, and offset 50 gives 100/250 = 0.4.
	/// </summary>
	public float GetXpToLevelPercent(int XpOffset)
	{
		int num = 0;
		for (int i = 1; i <= mCurrentLevel; i++)
		{
			num += GuildManager.GetXpForLevel(i);
		}
		int xpNeededToLevel = GetXpNeededToLevel();
		int num2 = XP + XpOffset - num;
		return (float)num2 / (float)(xpNeededToLevel + num2);
	}

	/// <summary>
	/// Reads from mDesiredCombatPositions, which this class leaves empty; the error log names the
	/// class when the list is too short for the requested index.
	/// </summary>
	public DesiredCombatPos GetDesiredCombatPos(int index)
	{
		if (index > mDesiredCombatPositions.Count)
		{
			Debug.LogError(ClassName + " needs their desired combat positions filled out");
		}
		return mDesiredCombatPositions[index];
	}

	public int NumAllowedSummons { get; protected set; }

	/// <summary>
	/// Only summons that are still alive use up a slot: with NumAllowedSummons 2 and three summons
	/// of which one lives, 1 &lt; 2 allows another.
	/// </summary>
	public bool CanWeSummonUnits
	{
		get
		{
			int num = 0;
			foreach (BaseClass mSummonedAlly in mSummonedAllies)
			{
				if (mSummonedAlly.IsAlive)
				{
					num++;
				}
			}
			return num < NumAllowedSummons;
		}
	}

	/// <summary>
	/// Without a length the resist lasts 999 rounds; EndCombat discards it regardless.
	/// </summary>
	public void AddTempResist(ResistType r)
	{
		AddTempResist(r, 999);
	}

	public void AddTempResist(ResistType r, int length)
	{
		mTempResists.Add(new TempResist(r, length));
	}

	public void AddTempImmunity(ResistType r)
	{
		AddTempImmunity(r, 999);
	}

	public void AddTempImmunity(ResistType r, int length)
	{
		mTempImmunity.Add(new TempResist(r, length));
	}

	public void AddTempVulnerability(ResistType r, int length)
	{
		mTempVulnerability.Add(new TempResist(r, length));
	}

	public int CurrentCharacterLevel => mCurrentLevel;

	/// <summary>
	/// Stamps the join day from the world clock and lets the gear react to the character joining.
	/// </summary>
	public void OnJoinGuild()
	{
		DayJoinedGuild = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		Gear.OnJoinGuild();
	}

	/// <summary>
	/// Stores the stage object and has it record its own GameObject; AreWeInADungeon and DoAbility
	/// later test that GameObject.
	/// </summary>
	public void SetStageObject(BaseUnitStageObject so)
	{
		mStageObject = so;
		mStageObject.SetStageObject(so.gameObject);
	}

	/// <summary>
	/// A summon beyond the limit only logs a warning and is still added.
	/// </summary>
	public void AddSummon(BaseClass summon)
	{
		if (mSummonedAllies.Count >= NumAllowedSummons)
		{
			Debug.LogWarning("We are summoning a new unit even though we shouldn't be able to");
		}
		mSummonedAllies.Add(summon);
	}

	public virtual SexEnum PreferredSex => SexEnum.MALE;

	public string GetTempermentString()
	{
		switch (CurrentTemperment)
		{
		case Temperment.ENERGIZED:
			return "Energized";
		case Temperment.HAPPY:
			return "Happy";
		case Temperment.HEROIC:
			return "Heroic";
		case Temperment.NORMAL:
			return "Normal";
		case Temperment.SAD:
			return "Sad";
		case Temperment.SCARED:
			return "Scared";
		default:
			return "undefined";
		}
	}

	public void UnequpItem(Item item)
	{
		Gear.UnequipItem(item);
	}

	public bool EquipItem(Equipment item)
	{
		return Gear.EquipItem(item);
	}

	/// <summary>
	/// A weapon is usable when one of its attribute names equals the text of this character's
	/// weapon type; any other item type logs and returns false.
	/// </summary>
	public bool CanWeEquipWeapon(Item item)
	{
		if (item.itemType == ItemType.Weapon)
		{
			return item.itemAttributes.Find((ItemAttribute x) => x.attributeName == mWeaponType.ToString()) != null;
		}
		Debug.Log("Hmmm, we just tried to check if we could equip something that wasn't a weapon");
		return false;
	}

	public Item GetEquippedItem(ItemType itemType)
	{
		return Gear.GetEquippedItem(itemType);
	}

	public List<Item> GetEquippedItems()
	{
		return Gear.GetEquippedItems();
	}

	public Vector3 GetCharacterSheetPosition()
	{
		return mCharacterSheetPosition;
	}

	public bool IsTargettable { get; set; }

	/// <summary>
	/// FortifiedGuard gives knockback resistance only when the last skill used was a GuardSkill;
	/// otherwise the stored flag applies.
	/// </summary>
	public bool ResistKnockback
	{
		get
		{
			if (HasTrait(CharacterTrait.FortifiedGuard) && LastSkillWeUsed != null && LastSkillWeUsed is GuardSkill)
			{
				return true;
			}
			return mResistKnockback;
		}
		set
		{
			mResistKnockback = value;
		}
	}

	/// <summary>
	/// Two life rules. Allies, when player knockdowns are allowed and AutoDeathOnZeroHp is off,
	/// stay alive at 0 HP while any bleed-out pip is left. Everyone else is alive only while
	/// current HP is above zero.
	/// </summary>
	public bool IsAlive
	{
		get
		{
			float num = (float)TotalBleedOutPips;
			if (IsGoodGuy && ConsoleInitializer.AllowPlayerKnockdowns && !AutoDeathOnZeroHp)
			{
				return CurrentBleedOutPips > 0;
			}
			return GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) > 0f;
		}
	}

	public IList<BaseSkill> GetSkills()
	{
		return mSkills.AsReadOnly();
	}

	/// <summary>
	/// Scales raw XP by the guild rate, then by mentorship, traits, rest and fatigue, rounds, and
	/// adds it to the cumulative total. Teacher and student bonuses are exclusive because of the
	/// else. With rate 1, 100 XP for a student whose mentor is in the party gives 100 × 1.25 × 1.1
	/// = 137.5; a Dullard rounds 123.75 to 124; rested makes that 155.
	/// </summary>
	public void AddXp(int xp, bool triggerLevelUp)
	{
		float num = (float)xp * GuildManager.Instance.GetXpRate();
		if (GuildManager.Instance.ActiveMentorshipsTeacher.TryGetValue(UNIQUE_ID, out var value))
		{
			// A teacher gives up a tenth of the XP only while the student is in the current party,
			// temporary members included.
			if (PartyManager.Instance.GetCurrentAliveParty(getAll: true, alsoGetTempMembers: true).Contains(value.Student))
			{
				num *= 0.9f;
			}
		}
		else if (GuildManager.Instance.ActiveMentorshipsStudent.TryGetValue(UNIQUE_ID, out value))
		{
			if (PartyManager.Instance.GetCurrentAliveParty(getAll: true, alsoGetTempMembers: true).Contains(value.Mentor))
			{
				num *= 1.25f;
			}
			// Students get the 10% bonus even when the mentor is absent; the mentor's presence
			// stacks 25% on top of it.
			num *= 1.1f;
		}
		if (HasTrait(CharacterTrait.Dullard))
		{
			// Dullard rounds to a whole number here, before the rested and fatigue multipliers are
			// applied.
			num = (int)Utility.RoundToInt((float)num * 0.9f);
		}
		if (AreWeRested())
		{
			num *= 1.25f;
		}
		if (FatigueDays > 0)
		{
			num *= 0.75f;
		}
		mXP += Utility.RoundToInt(num);
		Debug.Log(CharacterInfo.FirstLastName + " Current XP = " + XP);
		if (!triggerLevelUp)
		{
			return;
		}
		// Looping allows one large award to grant several levels in a row.
		while (GuildManager.CheckForLevelUp(mXP, mCurrentLevel))
		{
			TriggerLevelUp();
		}
	}

	/// <summary>
	/// Sum of the six current core stat values, modifiers included; GetMentorSkill scales it.
	/// </summary>
	public float AddCoreSkills()
	{
		float currentCoreStat = GetCurrentCoreStat(CharacterEnums.CharacterStats.CHA);
		float currentCoreStat2 = GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS);
		float currentCoreStat3 = GetCurrentCoreStat(CharacterEnums.CharacterStats.STR);
		float currentCoreStat4 = GetCurrentCoreStat(CharacterEnums.CharacterStats.INT);
		float currentCoreStat5 = GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX);
		float currentCoreStat6 = GetCurrentCoreStat(CharacterEnums.CharacterStats.CON);
		return currentCoreStat + currentCoreStat2 + currentCoreStat3 + currentCoreStat4 + currentCoreStat5 + currentCoreStat6;
	}

	/// <summary>
	/// Core stat total capped at 100 and expressed as a fraction with two decimals: a total of 63
	/// gives 0.63 and 130 gives 1.0.
	/// </summary>
	public float GetMentorSkill()
	{
		return (float)Math.Round(Mathf.Min(100f, AddCoreSkills()) / 100f, 2);
	}

	/// <summary>
	/// The level is raised first and the tables are indexed by the new level, so going from 1 to 2
	/// grants upgradePointsGivenPerLevel[2] = 2 and attPointsGivenPerLevel[2] = 2.
	/// </summary>
	public void TriggerLevelUp(bool triggerLevelUpEvents = true)
	{
		mCurrentLevel++;
		if (mCurrentLevel < upgradePointsGivenPerLevel.Length)
		{
			AbilityUpgradePoints += upgradePointsGivenPerLevel[mCurrentLevel];
		}
		if (mCurrentLevel < attPointsGivenPerLevel.Length)
		{
			AttributePointsAvailable += attPointsGivenPerLevel[mCurrentLevel];
		}
		DebugPrintCharacterCoreStats();
		// Passing false grants the points without firing the level-up event or the campaign tier
		// check.
		if (triggerLevelUpEvents)
		{
			EventManager.Instance.TriggerCharacterLevelUp(this);
			GuildManager.Instance.CheckForCampaignProgressTier();
		}
	}

	public void DebugPrintCharacterCoreStats()
	{
		Debug.Log("LEVEL " + CurrentCharacterLevel);
		for (int i = 0; i < mCoreStats.Count; i++)
		{
			Debug.Log(mCoreStats[i].Name + " : " + mCoreStats[i].CalculatedValue);
		}
	}

	/// <summary>
	/// Indexed by enum value, which works because the constructor adds the stats in enum order.
	/// </summary>
	public CharacterStatObject GetCoreStat(CharacterEnums.CharacterStats statId)
	{
		return mCoreStats[(int)statId];
	}

	public void LevelUpStat(CharacterEnums.CharacterStats stat, int num)
	{
		mCoreStats[(int)stat].BaseValue = num;
	}

	public CharacterStatObject GetSubStat(CharacterEnums.CharacterSubStats statId)
	{
		return mSubStats[(int)statId];
	}

	/// <summary>
	/// Current base value over the maximum; a MaxStat of 0 gives infinity or NaN from the float
	/// division rather than an exception.
	/// </summary>
	public float GetCurStatPercent(CharacterEnums.CharacterSubStats statId)
	{
		return (float)mSubStats[(int)statId].BaseValue / (float)mSubStats[(int)statId].MaxStat;
	}

	public string ClassName { get; set; }

	public virtual string ClassIcon => GetClassIcon(ClassName);

	/// <summary>
	/// Builds a rich-text sprite tag from the class name, for example a class named Knight yields
	/// the sprite "classIconKnight".
	/// </summary>
	protected string GetClassIcon(string className)
	{
		return "<sprite name=\"classIcon" + className + "\">";
	}

	public string PassiveDescription { get; set; }

	public virtual bool HasLevelUpPointsToSpend => AbilityUpgradePoints > 0 || AttributePointsAvailable > 0;

	/// <summary>
	/// Levels 1–2 are Novice, 3–4 Journeyman, 5–6 Veteran, 7–9 Adept, and 10 and above Master.
	/// </summary>
	public CharacterRankEnum Rank
	{
		get
		{
			if (CurrentCharacterLevel <= 2)
			{
				return CharacterRankEnum.Novice;
			}
			if (CurrentCharacterLevel <= 4)
			{
				return CharacterRankEnum.Journeyman;
			}
			if (CurrentCharacterLevel <= 6)
			{
				return CharacterRankEnum.Veteran;
			}
			if (CurrentCharacterLevel <= 9)
			{
				return CharacterRankEnum.Adept;
			}
			return CharacterRankEnum.Master;
		}
	}

	public string RankLabel
	{
		get
		{
			switch (Rank)
			{
			case CharacterRankEnum.Novice:
				return "Novice";
			case CharacterRankEnum.Journeyman:
				return "Journeyman";
			case CharacterRankEnum.Veteran:
				return "Veteran";
			case CharacterRankEnum.Adept:
				return "Adept";
			case CharacterRankEnum.Master:
				return "Master";
			default:
				return "Unknown";
			}
		}
	}

	public string ClassDescription { get; set; }

	public bool SkipNextCombatTurn { get; set; }

	public virtual int[] CombatPos => PartyManager.Instance.GetCombatPos(UNIQUE_ID);

	/// <summary>
	/// Only base HP above zero counts here, unlike IsAlive, so a downed ally who still has
	/// bleed-out pips is alive but not conscious.
	/// </summary>
	public bool IsConscious => GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue > 0f;

	/// <summary>
	/// Distinct injury categories in the order they first appear in mInjuryList.
	/// </summary>
	public IList<InjuryLocationCategory> GetInjuryCategories()
	{
		List<InjuryLocationCategory> list = new List<InjuryLocationCategory>();
		foreach (BodyPartInjuryTier mInjury in mInjuryList)
		{
			if (!list.Contains(mInjury.InjuryCategory))
			{
				list.Add(mInjury.InjuryCategory);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns the live list, so callers see later changes and must not modify it while injuries
	/// are being applied or removed.
	/// </summary>
	public IList<BodyPartInjuryTier> GetInjuries()
	{
		return mInjuryList;
	}

	/// <summary>
	/// Builds a string with one icon per injury category and a matching tooltip entry per icon, in
	/// the same order. The tooltip list is reset first. Bandaged characters get the bandaged
	/// variant of each icon.
	/// </summary>
	public string GetInjuryIconString(LinkText toolTipContainer, bool showRecoveryTime = false)
	{
		string text = "";
		toolTipContainer.OverrideLinkedText = new List<string>();
		toolTipContainer.SetTooltipWidth(450);
		foreach (BodyPartInjuryTier injury in GetInjuries())
		{
			switch (injury.InjuryCategory)
			{
			case InjuryLocationCategory.arm:
				if (!text.Contains(Utility.ArmInjuryIcon))
				{
					if (IsBandaged)
					{
						text += Utility.AddLinkTextTagsToText(Utility.ArmInjuryBandagedIcon);
					}
					else
					{
						text += Utility.AddLinkTextTagsToText(Utility.ArmInjuryIcon);
					}
					Utility.GetInjuryTooltipText(this, injury.InjuryCategory, showRecoveryTime, out var _, out var toolTip);
					toolTipContainer.OverrideLinkedText.Add(toolTip);
				}
				break;
			case InjuryLocationCategory.head:
				if (!text.Contains(Utility.HeadInjuryIcon))
				{
					if (IsBandaged)
					{
						text += Utility.AddLinkTextTagsToText(Utility.HeadInjuryBandagedIcon);
					}
					else
					{
						text += Utility.AddLinkTextTagsToText(Utility.HeadInjuryIcon);
					}
					Utility.GetInjuryTooltipText(this, injury.InjuryCategory, showRecoveryTime, out var _, out var toolTip2);
					toolTipContainer.OverrideLinkedText.Add(toolTip2);
				}
				break;
			case InjuryLocationCategory.leg:
				if (!text.Contains(Utility.LegInjuryIcon))
				{
					if (IsBandaged)
					{
						text += Utility.AddLinkTextTagsToText(Utility.LegInjuryBandagedIcon);
					}
					else
					{
						text += Utility.AddLinkTextTagsToText(Utility.LegInjuryIcon);
					}
					Utility.GetInjuryTooltipText(this, injury.InjuryCategory, showRecoveryTime, out var _, out var toolTip3);
					toolTipContainer.OverrideLinkedText.Add(toolTip3);
				}
				break;
			case InjuryLocationCategory.torso:
				if (!text.Contains(Utility.TorsoInjuryIcon))
				{
					if (IsBandaged)
					{
						text += Utility.AddLinkTextTagsToText(Utility.TorsoInjuryBandagedIcon);
					}
					else
					{
						text += Utility.AddLinkTextTagsToText(Utility.TorsoInjuryIcon);
					}
					Utility.GetInjuryTooltipText(this, injury.InjuryCategory, showRecoveryTime, out var _, out var toolTip4);
					toolTipContainer.OverrideLinkedText.Add(toolTip4);
				}
				break;
			}
		}
		return text;
	}

	/// <summary>
	/// Copies the configured list, so later edits to mResists cannot change the shared class
	/// config.
	/// </summary>
	protected virtual List<ResistType> _GetClassResists()
	{
		return new List<ResistType>(DynamicDataManager.Instance.CharacterConfig[ClassName].ResistEnums);
	}

	protected virtual List<ResistType> _GetClassVulnerabilities()
	{
		return new List<ResistType>(DynamicDataManager.Instance.CharacterConfig[ClassName].VulnerabilitiesEnums);
	}

	protected virtual List<ResistType> _GetClassImmunities()
	{
		return new List<ResistType>(DynamicDataManager.Instance.CharacterConfig[ClassName].ImmunitieEnums);
	}

	/// <summary>
	/// Replaces all three lists, dropping anything added to them directly since the last call.
	/// </summary>
	private void _RecalculateResists()
	{
		mResists = _GetClassResists();
		mVulnerabilities = _GetClassVulnerabilities();
		mImmunities = _GetClassImmunities();
	}

	public bool IsGoodGuy => mIsGoodGuy;

	/// <summary>
	/// Asset paths are built from ClassName, so ClassName must be set before any image or prefab is
	/// loaded.
	/// </summary>
	public virtual string ResourceObject => SystemsManager.Instance.CHARACTER_PREFAB_FOLDER + ClassName + "/" + ClassName + ".prefab";

	public virtual string PortraitObject => SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/" + ClassName;

	public virtual string TurnOrderPotrait => SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/" + ClassName;

	public virtual string PaletteLocationSkin => SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/palette/skintone";

	public virtual string PaletteLocationOutfit => SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/palette/outfit";

	public virtual string PaletteLocationHair => SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/palette/hair";

	public Sprite PortraitImage => mPortraitImage;

	public Sprite PortraitTurnImage => mPortraitTurnImage;

	public Vector2 CharacterIdlePosOffset => mCharacterIdlePosOffset;

	public Vector2 CharacterIdleSize => mCharacterIdleSize;

	public string CharacterIdleResourceName => mCharacterIdleResourceName;

	public float CurrentCombatRound { get; private set; }

	public int FatigueDays { get; protected set; }

	/// <summary>
	/// Switches the base eligibility that CanBeHitWithAttackOfOpportunity starts from.
	/// </summary>
	public void SetCanWeBeWithWithAOO(bool v)
	{
		mCanBeHitWithAttackOfOpportunity = v;
	}

	public virtual int GetBonusRange(BaseSkill skill)
	{
		return 0;
	}

	public BaseUnitStageObject GetStageObjectChangesForClasses(BaseUnitStageObject stageObject)
	{
		return stageObject;
	}

	/// <summary>
	/// Sets defaults and creates the stat objects. UNIQUE_ID is assigned through its property so
	/// the new character is registered at once.
	/// </summary>
	public BaseClass()
	{
		UNIQUE_ID = (ShortGuid)Guid.NewGuid();
		CurrentLocation = PlayerLocation.PARTY;
		CanBleed = true;
		NumAllowedSummons = 0;
		RemoveFromTurnOrderOnDeath = true;
		EvasionType = EvasionType.DODGE;
		LastSkillWeUsed = null;
		IsBandaged = false;
		IsTargettable = true;
		ClassName = "";
		ClassDescription = "";
		InjuryPoints = 0;
		// The total must be set before the current value because the current setter clamps to it;
		// with the raw total still 0, the current value would be clamped to the floor of 1.
		TotalBleedOutPips = 6;
		CurrentBleedOutPips = TotalBleedOutPips;
		// Six core stats and thirteen sub stats are created in enum order with localized names;
		// every index-based lookup in this class relies on that order.
		for (int i = 0; i < 6; i++)
		{
			mCoreStats.Add(new CoreStatObject(0f, LocalizationManager.GetTranslation(CharacterStatObject.CoreStatName[i]), LocalizationManager.GetTranslation(CharacterStatObject.CoreStatNameShort[i]), this, (CharacterEnums.CharacterStats)i));
		}
		for (int j = 0; j < 13; j++)
		{
			mSubStats.Add(new SubStatObject(0f, LocalizationManager.GetTranslation(CharacterStatObject.SubStatName[j]), LocalizationManager.GetTranslation(CharacterStatObject.SubStatNameShort[j]), this, (CharacterEnums.CharacterSubStats)j));
		}
		CurrentTemperment = Temperment.NORMAL;
		mLoyalty = 10f;
	}

	/// <summary>
	/// Sets loyalty directly, with no clamping and no modifiers; the event argument is not used.
	/// </summary>
	public void SetLoyalty(LoyaltyEvents e, float value)
	{
		mLoyalty = value;
	}

	/// <summary>
	/// Gains are scaled by the guild loyalty upgrade and by traits, while losses are applied as
	/// given. With a modifier of 1.2, a Dutiful character gaining 10 gets 13.2; if the event is
	/// ContractUpdated only 6.6 is added. The result is clamped to 0..100.
	/// </summary>
	public void AdjustLoyalty(LoyaltyEvents e, float value)
	{
		if (value > 0f)
		{
			value *= GuildManager.Instance.Upgrades.GetLoyaltyModifier();
			if (HasTrait(CharacterTrait.Dutiful))
			{
				value *= 1.1f;
			}
			if (HasTrait(CharacterTrait.Disloyal))
			{
				value *= 0.9f;
			}
		}
		if (e == LoyaltyEvents.ContractUpdated)
		{
			mLoyalty += value * 0.5f;
		}
		else
		{
			mLoyalty += value;
		}
		mLoyalty = Mathf.Min(100f, Mathf.Max(0f, mLoyalty));
	}

	/// <summary>
	/// When stat mods are disabled globally the mod is not attached but is still returned, so
	/// callers keep a handle they can later pass to RemoveSubStatMod.
	/// </summary>
	public StatMod AddSubStatMod(CharacterEnums.CharacterSubStats stat, StatMod mod)
	{
		if (!CombatEngineTIO.Instance.OverrideDisableStatMods)
		{
			SubStatObject subStat = mSubStats.Find((SubStatObject s) => s.StatEnum == stat);
			if (subStat != null)
			{
				subStat.StatMods.Add(mod);
			}
		}
		return mod;
	}

	/// <summary>
	/// Removes every mod on that sub stat whose id matches, not just the same instance.
	/// </summary>
	public void RemoveSubStatMod(CharacterEnums.CharacterSubStats stat, StatMod mod)
	{
		SubStatObject subStat = mSubStats.Find((SubStatObject s) => s.StatEnum == stat);
		if (subStat != null)
		{
			subStat.StatMods.RemoveAll((StatMod d) => d.id == mod.id);
		}
	}

	/// <summary>
	/// Moves a body part to its next injury tier as chosen by the injuries manager, from the
	/// current injury or none, and keeps the dictionary and list in step. It then applies the new
	/// tier's effects, adds tier + 1 to InjuryPoints, and in a dungeon shows feedback.
	/// </summary>
	public void ApplyInjuryToBodyPart(BodyPartLocationEnum part, bool force1TierIncrement)
	{
		BodyPartInjuryTier injury = mInjuries.ContainsKey(part) ? mInjuries[part] : null;
		mInjuries[part] = InjuriesManager.Instance.GetNewInjury(injury, part, force1TierIncrement);
		// From here injury holds the new tier, not the one the part had before.
		injury = mInjuries[part];
		// Drops any list entry with the new injury's name before adding it, so the list holds at
		// most one entry per injury name.
		mInjuryList.RemoveAll((BodyPartInjuryTier inj) => inj.Name == mInjuries[part].Name);
		if (mInjuries[part] != null)
		{
			mInjuryList.Add(mInjuries[part]);
		}
		if (injury != null)
		{
			foreach (string effectId in injury.InjuryEffects)
			{
				if (!InjuriesManager.Instance.InjuryEffectsDictionary.TryGetValue(effectId, out var effect))
				{
					Debug.Log(effectId + " not found");
					continue;
				}
				switch (effect.TypeEnum)
				{
				// A Dead effect kills the character on the spot. If the world state is 0 and no
				// combat is running, the combat engine is also told and the stage object is
				// hidden.
				case InjuryEffectEnum.Dead:
				{
					GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop("Death", CharacterInfo.FirstLastName + " has succumbed to " + CharacterInfo.pronounPossessive + " injuries.\n\n" + injury.InjuryLabel + "\n" + injury.Description, true);
					genPop.AddOkButton();
					genPop.Show(true);
					_OnDeath();
					if ((int)GameSceneManager.Instance.CurrentWorldState == 0 && !CombatEngineTIO.Instance.IsCombatActive)
					{
						CombatEngineTIO.Instance.OnCharacterDeath(this, null);
						DestroyStageObject();
					}
					break;
				}
				case InjuryEffectEnum.AddTrait:
					AddTrait(Utility.GetEnumFromString<CharacterTrait>(effect.Attribute));
					break;
				}
			}
			// A tier 2 injury adds 3 points; these points later shorten retirement and death check
			// intervals and raise their odds.
			InjuryPoints += injury.InjuryTier + 1;
		}
		if (AreWeInADungeon())
		{
			// A fresh injury removes the bandage, and the icon and dialogue feedback is started as
			// a coroutine.
			IsBandaged = false;
			SystemsManager.Instance.StartChildCoroutine(_showInjuryIconsAndText(mInjuries[part]));
			CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
			TIO.Quests.QuestAndDialogueLoader.Instance.InsertTextIntoScriptedEvent(CharacterInfo.FirstLastName + " has been injured! (" + injury.InjuryLabel + ")");
		}
	}

	/// <summary>
	/// After a 0.8 s pause, a living character triggers minor-injury dialogue for tiers up to 2 and
	/// major-injury dialogue above that, then shows the injury as status text. Every living party
	/// member, temporary ones included, gets an injury spirit change.
	/// </summary>
	private IEnumerator _showInjuryIconsAndText(BodyPartInjuryTier injury)
	{
		yield return new WaitForSeconds(0.8f);
		if (IsAlive)
		{
			if (injury.InjuryTier <= 2)
			{
				EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.MINOR_INJURY, this);
			}
			else
			{
				EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.MAJOR_INJURY, this);
			}
			AddStatusText(Utility.GetInjuryIconBasedOnCategory(injury.InjuryCategory) + injury.InjuryLabel);
		}
		IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty(getAll: false, alsoGetTempMembers: true);
		for (int i = 0; i < party.Count; i++)
		{
			CombatEngineTIO.Instance.GenerateSpirit(party[i], SpiritChangeAction.INJURY_RECEIVED);
		}
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
	}

	/// <summary>
	/// The dictionary key is kept with a null value, so mInjuries.Count does not drop; list entries
	/// are matched by body part type.
	/// </summary>
	public void RemoveInjury(BodyPartLocationEnum part)
	{
		mInjuries[part] = null;
		mInjuryList.RemoveAll((BodyPartInjuryTier p) => p.TypeEnum == part);
	}

	/// <summary>
	/// Clears both injury collections by replacing them and also ends fatigue, without calling
	/// OnFatigueEnded.
	/// </summary>
	public void RemoveAllInjuries()
	{
		mInjuries = new Dictionary<BodyPartLocationEnum, BodyPartInjuryTier>();
		mInjuryList = new List<BodyPartInjuryTier>();
		FatigueDays = 0;
	}

	/// <summary>
	/// Loads portrait and turn-order PNGs from disk when present, using point filtering for crisp
	/// pixels. It then waits one frame at a time until dynamic data has finished loading, and rolls
	/// a default portrait only if LoadData has not supplied one.
	/// </summary>
	private IEnumerator LoadImages()
	{
		if (File.Exists(PortraitObject + ".png"))
		{
			byte[] data = File.ReadAllBytes(PortraitObject + ".png");
			Texture2D texture2D = new Texture2D(2, 2);
			texture2D.LoadImage(data);
			if (texture2D != null)
			{
				texture2D.filterMode = FilterMode.Point;
				mPortraitImage = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), Vector2.zero);
			}
		}
		if (File.Exists(TurnOrderPotrait + ".png"))
		{
			byte[] data2 = File.ReadAllBytes(TurnOrderPotrait + ".png");
			Texture2D texture2D2 = new Texture2D(2, 2);
			texture2D2.LoadImage(data2);
			if (texture2D2 != null)
			{
				texture2D2.filterMode = FilterMode.Point;
				mPortraitTurnImage = Sprite.Create(texture2D2, new Rect(0f, 0f, texture2D2.width, texture2D2.height), Vector2.zero);
			}
		}
		while (true)
		{
			if (DynamicDataManager.Instance.FinishedLoading)
			{
				if (!_portraitDataSet)
				{
					SetDefaultPortrait();
				}
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Rolls a random portrait: a face type allowed by the class config, or any face type when the
	/// config lists none that exist, followed by one piece per layer.
	/// </summary>
	protected virtual void SetDefaultPortrait()
	{
		CharacterConfigJson characterConfigJson = DynamicDataManager.Instance.CharacterConfig[ClassName];
		List<PortraitDataObject> list = new List<PortraitDataObject>();
		foreach (PortraitDataObject value in DynamicDataManager.Instance.PortraitCustomizationImages.Values)
		{
			if (characterConfigJson.PortraitHead.Contains(value.Id))
			{
				list.Add(value);
			}
		}
		if (list.Count == 0)
		{
			list = DynamicDataManager.Instance.PortraitCustomizationImages.Values.ToList();
		}
		PortraitFaceTypeId = list[UnityEngine.Random.Range(0, list.Count)].Id;
		PortraitCustomizations[PortraitLayerEnum.Aging] = "";
		PortraitCustomizations[PortraitLayerEnum.Apparel] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Apparel, characterConfigJson.PortraitApparel).Id;
		// The top apparel layer reuses the apparel piece so the two always match.
		PortraitCustomizations[PortraitLayerEnum.ApparelTop] = PortraitCustomizations[PortraitLayerEnum.Apparel];
		PortraitCustomizations[PortraitLayerEnum.Hair] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Hair, new string[0]).Id;
		// Hair is chosen before the hair colour is read, and eyebrows and facial hair after it, so
		// their colour filter uses this character's hair.
		defaultHairColor = _hairColorFromString(DynamicDataManager.Instance.PortraitCustomizationImages[PortraitFaceTypeId].Images[PortraitLayerEnum.Hair][PortraitCustomizations[PortraitLayerEnum.Hair]].Img);
		PortraitCustomizations[PortraitLayerEnum.Face] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Face, characterConfigJson.PortraitFace).Id;
		PortraitCustomizations[PortraitLayerEnum.Eyebrows] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Eyebrows, new string[0]).Id;
		PortraitCustomizations[PortraitLayerEnum.Eyes] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Eyes, new string[0]).Id;
		PortraitCustomizations[PortraitLayerEnum.FacialHair] = _GetDefaultPortraitForLayer(PortraitLayerEnum.FacialHair, new string[0]).Id;
		PortraitCustomizations[PortraitLayerEnum.Backgrounds] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Backgrounds, new string[0]).Id;
		PortraitCustomizations[PortraitLayerEnum.Scars] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Scars, new string[0]).Id;
		PortraitCustomizations[PortraitLayerEnum.Tattoos] = _GetDefaultPortraitForLayer(PortraitLayerEnum.Tattoos, new string[0]).Id;
		// Characters who start at 40 or older get the old-age hair swaps, and at 50 or older the
		// elderly face layer too, as if those birthdays had already passed.
		if (CharacterInfo.GetAge() >= 40)
		{
			_EnterOldAge();
		}
		if (CharacterInfo.GetAge() >= 50)
		{
			_EnterElderlyAge();
		}
	}

	/// <summary>
	/// The aging layer takes the same id as the face layer; the face type lookup throws if the id
	/// is unknown.
	/// </summary>
	private void _EnterElderlyAge()
	{
		_ = DynamicDataManager.Instance.PortraitCustomizationImages[PortraitFaceTypeId];
		PortraitCustomizations[PortraitLayerEnum.Aging] = PortraitCustomizations[PortraitLayerEnum.Face];
	}

	/// <summary>
	/// Swaps hair and facial hair for their old-age versions. It uses the text before the first
	/// underscore of the image name, for example "long" from "long_brown", and takes the first
	/// OldAge image that contains it. Names without an underscore, or with no old-age match, are
	/// left unchanged.
	/// </summary>
	private void _EnterOldAge()
	{
		PortraitDataObject portraitDataObject = DynamicDataManager.Instance.PortraitCustomizationImages[PortraitFaceTypeId];
		XmlPortraitContent value = portraitDataObject.Images[PortraitLayerEnum.Hair][PortraitCustomizations[PortraitLayerEnum.Hair]];
		string[] array = value.Img.Split('_');
		if (array.Length > 1)
		{
			XmlPortraitContent value2 = portraitDataObject.Images[PortraitLayerEnum.Hair].FirstOrDefault((KeyValuePair<string, XmlPortraitContent> d) => d.Value.Img.Contains(array[0]) && d.Value.OldAge).Value;
			if (value2 != null)
			{
				PortraitCustomizations[PortraitLayerEnum.Hair] = value2.Id;
			}
		}
		if (portraitDataObject.Images[PortraitLayerEnum.FacialHair].TryGetValue(PortraitCustomizations[PortraitLayerEnum.FacialHair], out value))
		{
			array = value.Img.Split('_');
			if (array.Length > 1)
			{
				XmlPortraitContent value3 = portraitDataObject.Images[PortraitLayerEnum.FacialHair].FirstOrDefault((KeyValuePair<string, XmlPortraitContent> d) => d.Value.Img.Contains(array[0]) && d.Value.OldAge).Value;
				if (value3 != null)
				{
					PortraitCustomizations[PortraitLayerEnum.FacialHair] = value3.Id;
				}
			}
		}
	}

	/// <summary>
	/// Picks one piece for a layer: the listed ids when any are given, or every piece of the face
	/// type otherwise. Old-age pieces are removed under 40, pieces tied to a different face are
	/// removed, and for eyebrows and facial hair the coloured variants that do not match the hair
	/// are removed. An empty final list makes the random index throw.
	/// </summary>
	private XmlPortraitContent _GetDefaultPortraitForLayer(PortraitLayerEnum layer, string[] defaultId)
	{
		PortraitDataObject portraitDataObject = DynamicDataManager.Instance.PortraitCustomizationImages[PortraitFaceTypeId];
		List<XmlPortraitContent> list = new List<XmlPortraitContent>();
		if (defaultId.Length != 0)
		{
			foreach (XmlPortraitContent value in portraitDataObject.Images[layer].Values)
			{
				if (defaultId.Contains(value.Id))
				{
					list.Add(value);
				}
			}
		}
		else
		{
			list = portraitDataObject.Images[layer].Values.ToList();
		}
		if (CharacterInfo.GetAge() < 40)
		{
			list.RemoveAll((XmlPortraitContent d) => d.OldAge);
		}
		bool flag = false;
		switch (layer)
		{
		case PortraitLayerEnum.Eyebrows:
		case PortraitLayerEnum.FacialHair:
			flag = true;
			break;
		case PortraitLayerEnum.Scars:
			// Range(0, 100) yields 0..99, so "≤ 30" gives scars an "empty" result in 31 cases out
			// of 100; tattoos below use 51 out of 100.
			if (UnityEngine.Random.Range(0, 100) <= 30)
			{
				return portraitDataObject.Images[layer]["empty"];
			}
			break;
		case PortraitLayerEnum.Tattoos:
			if (UnityEngine.Random.Range(0, 100) <= 50)
			{
				return portraitDataObject.Images[layer]["empty"];
			}
			break;
		}
		// Stepping the index back after RemoveAt keeps the scan from skipping the element that
		// slides into the freed slot.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Face != null && list[i].Face != "" && list[i].Face != PortraitCustomizations[PortraitLayerEnum.Face])
			{
				list.RemoveAt(i--);
			}
		}
		if (flag)
		{
			for (int j = 0; j < list.Count; j++)
			{
				// Only coloured variants, whose image names contain an underscore, are filtered;
				// plain ones stay whatever the hair colour.
				if (list[j].Img.Contains("_") && !list[j].Img.Contains(defaultHairColor))
				{
					list.RemoveAt(j--);
				}
			}
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Returns the first colour word found, in the order the checks run, so an image name
	/// containing both "red" and "brown" gives "red". A name without any of them gets a random
	/// colour.
	/// </summary>
	private string _hairColorFromString(string imgName)
	{
		if (imgName.Contains("red"))
		{
			return "red";
		}
		if (imgName.Contains("grey"))
		{
			return "grey";
		}
		if (imgName.Contains("brown"))
		{
			return "brown";
		}
		if (imgName.Contains("blonde"))
		{
			return "blonde";
		}
		if (imgName.Contains("grey"))
		{
			return "grey";
		}
		if (imgName.Contains("black"))
		{
			return "black";
		}
		return new string[5] { "red", "grey", "brown", "blonde", "black" }[UnityEngine.Random.Range(0, 5)];
	}

	public virtual void InitImages()
	{
		SystemsManager.Instance.StartChildCoroutine(LoadImages());
	}

	/// <summary>
	/// Runs once per character; a second call returns at once because CharacterInfo is already set.
	/// ClassName must be set first since every config lookup uses it, and config names need at
	/// least four characters for the prefix check.
	/// </summary>
	public virtual void Init(bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1)
	{
		if (CharacterInfo != null)
		{
			return;
		}
		CharacterConfigJson characterConfigJson = DynamicDataManager.Instance.CharacterConfig[ClassName];
		PrimaryStat = characterConfigJson.PrimaryStat;
		SecondaryStat = characterConfigJson.SecondaryStat;
		// Names beginning with "tio_" are localization keys and are translated; others are shown
		// as written.
		ClassNameDisplay = ((characterConfigJson.Name.Substring(0, 4) == "tio_") ? LocalizationManager.GetTranslation(characterConfigJson.Name) : characterConfigJson.Name);
		DefaultWeapon = characterConfigJson.DefaultWeapon;
		if (!isLoadedFromFile)
		{
			CharacterInfo = DynamicDataManager.Instance.CharacterStoryGenerator.CreateNewCharacter(this, firstName, lastName, age);
		}
		else
		{
			CharacterInfo = new StoryPerson();
		}
		// Each core stat starts at 5, fifteen random +1s are spread across the six stats, and the
		// primary and secondary stats get +3 each, for 51 points in total. If both point at the
		// same stat, it gets +6.
		mCoreStats[0].SetStartingValue(5f);
		mCoreStats[1].SetStartingValue(5f);
		mCoreStats[2].SetStartingValue(5f);
		mCoreStats[3].SetStartingValue(5f);
		mCoreStats[4].SetStartingValue(5f);
		mCoreStats[5].SetStartingValue(5f);
		for (int i = 0; i < 15; i++)
		{
			int num = UnityEngine.Random.Range(0, 6);
			mCoreStats[num].SetStartingValue(mCoreStats[num].BaseValue + 1f);
		}
		mCoreStats[(int)PrimaryStat].SetStartingValue(mCoreStats[(int)PrimaryStat].BaseValue + 3f);
		mCoreStats[(int)SecondaryStat].SetStartingValue(mCoreStats[(int)SecondaryStat].BaseValue + 3f);
		mSubStats[12].SetStartingValue(100f);
		mSubStats[5].SetStartingValue(100f);
		mSubStats[3].SetStartingValue(characterConfigJson.SPD);
		mSubStats[9].SetStartingValue(characterConfigJson.Move);
		GetSubStat(CharacterEnums.CharacterSubStats.SPRINT).SetStartingValue(2f);
		InitImages();
		// Every character gets these six common skills; class-specific skills are added elsewhere.
		mSkills.Add(new MoveSkill(this));
		mSkills.Add(new UndoMoveSkill(this));
		mSkills.Add(new UseItemSkill(this));
		mSkills.Add(new FleeFight(this));
		mSkills.Add(new GuardSkill(this));
		PassTurnSkill = new PassTurn(this);
		mSkills.Add(PassTurnSkill);
		// The name lookup is filled and PostInit run only after all six are in the list.
		foreach (BaseSkill mSkill in mSkills)
		{
			SkillsByName[mSkill.IdName] = mSkill;
			mSkill.PostInit();
		}
		_RecalculateResists();
		Gear.Init(this);
		// HP is set last because CalculateBaseHp reads the core stats rolled above.
		mSubStats[0].SetStartingValue(CalculateBaseHp());
	}

	/// <summary>
	/// Localized description of a core stat, with a note added when it is the primary or secondary
	/// stat.
	/// </summary>
	public string GetAttributeDescriptionText(CharacterEnums.CharacterStats stat)
	{
		string text = "";
		switch (stat)
		{
		case CharacterEnums.CharacterStats.STR:
			text = LocalizationManager.GetTranslation("tio_physiqueDescription");
			break;
		case CharacterEnums.CharacterStats.DEX:
			text = LocalizationManager.GetTranslation("tio_finesseDescription");
			break;
		case CharacterEnums.CharacterStats.CON:
			text = LocalizationManager.GetTranslation("tio_toughnessDescription");
			break;
		case CharacterEnums.CharacterStats.WIS:
			text = LocalizationManager.GetTranslation("tio_insightDescription");
			break;
		case CharacterEnums.CharacterStats.CHA:
			text = LocalizationManager.GetTranslation("tio_convictionDescription");
			break;
		case CharacterEnums.CharacterStats.INT:
			text = LocalizationManager.GetTranslation("tio_mindDescription");
			break;
		}
		if (PrimaryStat == stat || SecondaryStat == stat)
		{
			text = text + "\n\n" + Utility.StarIcon + "<color=#" + Globals.GlobalStyles.DarkElementColor.ToString("X") + ">Main Attribute:</color> Increases Power";
		}
		return text;
	}

	public string GetAttributeDescriptionText(CharacterEnums.CharacterSubStats stat)
	{
		switch (stat)
		{
		case CharacterEnums.CharacterSubStats.ACCURACY:
			return LocalizationManager.GetTranslation("tio_accDescription");
		case CharacterEnums.CharacterSubStats.ATK:
			return LocalizationManager.GetTranslation("tio_pwrDescription", GetCoreStat(PrimaryStat).Name, GetCoreStat(SecondaryStat).Name);
		case CharacterEnums.CharacterSubStats.CRIT_CHANCE:
			return LocalizationManager.GetTranslation("tio_critDescription");
		case CharacterEnums.CharacterSubStats.CRIT_DAMAGE:
			return LocalizationManager.GetTranslation("tio_critDmgDescription");
		case CharacterEnums.CharacterSubStats.DEF:
			return LocalizationManager.GetTranslation("tio_defDescription");
		case CharacterEnums.CharacterSubStats.EVA:
			return LocalizationManager.GetTranslation("tio_evaDescription");
		case CharacterEnums.CharacterSubStats.HP:
			return LocalizationManager.GetTranslation("tio_hpDescription");
		case CharacterEnums.CharacterSubStats.MOV:
			return LocalizationManager.GetTranslation("tio_movDescription");
		case CharacterEnums.CharacterSubStats.PER:
			return LocalizationManager.GetTranslation("tio_perDescription");
		case CharacterEnums.CharacterSubStats.SPD:
			return LocalizationManager.GetTranslation("tio_spdDescription");
		case CharacterEnums.CharacterSubStats.SPIRIT:
			return LocalizationManager.GetTranslation("tio_moraleDescription");
		case CharacterEnums.CharacterSubStats.SPRINT:
			return LocalizationManager.GetTranslation("tio_sprintDescription");
		default:
			return "";
		}
	}

	/// <summary>
	/// Derived value of a sub stat from core stats; sub stats without a formula return the value
	/// passed in. HP is CON × 35 + STR × 15, so CON 12 and STR 10 give 570. Power is twice the
	/// primary plus secondary stat.
	/// </summary>
	public virtual float GetSubStatValBasedOn(CharacterEnums.CharacterSubStats subStat, float value)
	{
		switch (subStat)
		{
		case CharacterEnums.CharacterSubStats.ACCURACY:
			return (GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX) + GetCurrentCoreStat(CharacterEnums.CharacterStats.INT)) * 1f;
		case CharacterEnums.CharacterSubStats.ATK:
			return (GetCurrentCoreStat(PrimaryStat) + GetCurrentCoreStat(SecondaryStat)) * 2f;
		case CharacterEnums.CharacterSubStats.CRIT_CHANCE:
			return (GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX) + GetCurrentCoreStat(CharacterEnums.CharacterStats.INT)) * 0.25f;
		case CharacterEnums.CharacterSubStats.CRIT_DAMAGE:
			return (GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS) + GetCurrentCoreStat(CharacterEnums.CharacterStats.STR)) * 1f;
		case CharacterEnums.CharacterSubStats.DEF:
			return (GetCurrentCoreStat(CharacterEnums.CharacterStats.CON) + GetCurrentCoreStat(CharacterEnums.CharacterStats.CHA)) * 0.25f;
		case CharacterEnums.CharacterSubStats.EVA:
			return (GetCurrentCoreStat(CharacterEnums.CharacterStats.STR) + GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX)) * 0.25f;
		case CharacterEnums.CharacterSubStats.PER:
			return GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS);
		case CharacterEnums.CharacterSubStats.HP:
			return GetCurrentCoreStat(CharacterEnums.CharacterStats.CON) * 35f + GetCurrentCoreStat(CharacterEnums.CharacterStats.STR) * 15f;
		default:
			return value;
		}
	}

	public virtual void OnStageObjectSet()
	{
	}

	/// <summary>
	/// Advances every debuff's round counter and removes the ones that reach their duration.
	/// Shutdown runs after removal, and the index steps back so the next debuff is not skipped.
	/// </summary>
	public void ReduceDebuffDuration(int numRounds)
	{
		for (int i = 0; i < mDebuffs.Count; i++)
		{
			mDebuffs[i].CurrentRound += numRounds;
			if (mDebuffs[i].CurrentRound >= mDebuffs[i].RoundsToLast)
			{
				DebuffBase debuffBase = mDebuffs[i];
				mDebuffs.Remove(debuffBase);
				i--;
				debuffBase.Shutdown();
			}
		}
	}

	/// <summary>
	/// Returns how many debuffs there were before clearing, even when only buffs are cleared.
	/// Exceptions are logged and swallowed, so a failure part way can leave some conditions in
	/// place.
	/// </summary>
	public int ClearConditions(bool buffs, bool debuffs, bool showCleanseEffect)
	{
		int result = 0;
		try
		{
			result = mDebuffs.Count;
			if (showCleanseEffect)
			{
				GameObject original = Loader.Instance.LoadAsset("Prefabs/UI/Combat/CleanseEffect.prefab");
				UnityEngine.Object.Instantiate(original, Vector3.zero, Quaternion.identity).transform.position = StageObject.GetCenterOfCharacterWorldPos();
			}
			// UI removal only happens when an HP overlay exists; FLANKED and DOWNED keep their
			// icons here but are still removed by the type loop below.
			if (GetHpBarOverlay() != null)
			{
				if (debuffs)
				{
					foreach (DebuffBase mDebuff in mDebuffs)
					{
						if (mDebuff.Type != ResistType.FLANKED && mDebuff.Type != ResistType.DOWNED)
						{
							CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mDebuff);
							CombatEngineTIO.Instance.GenerateSpirit(this, SpiritChangeAction.CONDITION_REMOVED);
						}
					}
				}
				if (buffs)
				{
					foreach (BuffBase mBuff in mBuffs)
					{
						CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mBuff);
					}
				}
			}
			if (debuffs)
			{
				// Removes by type for the first 34 ResistType values, each with its own shutdown,
				// and then clears whatever is left.
				for (int i = 0; i < 34; i++)
				{
					RemoveDebuffByType((ResistType)i);
				}
				mDebuffs.Clear();
			}
			if (buffs)
			{
				for (int j = 0; j < 34; j++)
				{
					RemoveBuffByType((ResistType)j);
				}
				mBuffs.Clear();
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Something went wrong with clearcondition : " + ex.Message);
		}
		return result;
	}

	/// <summary>
	/// The booster is stored whether or not an overlay exists; only its UI icon depends on one.
	/// </summary>
	public void AddDamageBooster(DamageBooster dmg)
	{
		mDamageBoosters.Add(dmg);
		if (GetHpBarOverlay() != null)
		{
			CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.AddBuff(dmg);
		}
	}

	public void AddDamageMod(OnDamageMod dmgMod)
	{
		mOnDamageMods.Add(dmgMod);
	}

	/// <summary>
	/// Removes the first entry that is the same instance, after clearing its UI icon and shutting
	/// it down.
	/// </summary>
	public void RemoveOnDamageMod(OnDamageMod dmgMod)
	{
		for (int i = 0; i < mOnDamageMods.Count; i++)
		{
			if (mOnDamageMods[i] == dmgMod)
			{
				CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mOnDamageMods[i]);
				mOnDamageMods[i].Shutdown();
				mOnDamageMods.RemoveAt(i--);
				break;
			}
		}
	}

	/// <summary>
	/// Searches every object tagged "HPOverlay" on each call and matches by id value, so it returns
	/// null when no overlay for this character is in the scene.
	/// </summary>
	public PlayerHealthbarOverlay GetHpBarOverlay()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("HPOverlay");
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].GetComponent<PlayerHealthbarOverlay>().GetCharacter().UNIQUE_ID.Value == UNIQUE_ID.Value)
			{
				return array[i].GetComponent<PlayerHealthbarOverlay>();
			}
		}
		return null;
	}

	/// <summary>
	/// Removes every debuff of the given type and returns how many there were. Shutdown is deferred
	/// until after the scan so that side effects touching mDebuffs cannot disturb the loop.
	/// </summary>
	public int RemoveDebuffByType(ResistType type)
	{
		int result = 0;
		List<DebuffBase> list = new List<DebuffBase>();
		for (int i = 0; i < mDebuffs.Count; i++)
		{
			if (mDebuffs[i].Type == type)
			{
				list.Add(mDebuffs[i]);
				CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mDebuffs[i]);
				mDebuffs.RemoveAt(i--);
				result++;
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			list[j].Shutdown();
		}
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
		return result;
	}

	/// <summary>
	/// Acts only on the exact debuff instance passed in; unlike RemoveDebuffByType this shuts the
	/// debuff down before removing it. The stats UI is refreshed even when nothing matched.
	/// </summary>
	public void RemoveDebuff(BuffBase buff)
	{
		for (int i = 0; i < mDebuffs.Count; i++)
		{
			if (mDebuffs[i] != buff || !(buff is DebuffBase))
			{
				continue;
			}
			DebuffBase debuffBase = buff as DebuffBase;
			CombatEngineTIO.Instance?.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mDebuffs[i]);
			mDebuffs[i]?.Shutdown();
			if (mDebuffs.Contains(debuffBase))
			{
				mDebuffs.Remove(debuffBase);
			}
			break;
		}
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
	}

	/// <summary>
	/// Removes the first buff whose UniqueNameId matches; an unknown id does nothing.
	/// </summary>
	public void RemoveBuff(string id)
	{
		BuffBase buffBase = mBuffs.Find((BuffBase d) => d.UniqueNameId == id);
		if (buffBase != null)
		{
			RemoveBuff(buffBase);
		}
	}

	public void RemoveBuff(BuffBase buff)
	{
		for (int i = 0; i < mBuffs.Count; i++)
		{
			if (mBuffs[i] == buff)
			{
				CombatEngineTIO.Instance?.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mBuffs[i]);
				mBuffs[i]?.Shutdown();
				mBuffs.RemoveAt(i--);
				break;
			}
		}
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
	}

	/// <summary>
	/// Removes every buff of the type, shutting each down in place, and steps the index back after
	/// each removal.
	/// </summary>
	public void RemoveBuffByType(ResistType type)
	{
		for (int i = 0; i < mBuffs.Count; i++)
		{
			if (mBuffs[i].Type == type)
			{
				CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mBuffs[i]);
				mBuffs[i]?.Shutdown();
				mBuffs.RemoveAt(i--);
			}
		}
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
	}

	public bool HasBuff(string id)
	{
		for (int i = 0; i < mBuffs.Count; i++)
		{
			if (mBuffs[i].UniqueNameId == id)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasBuff(ResistType type)
	{
		for (int i = 0; i < mBuffs.Count; i++)
		{
			if (mBuffs[i].Type == type)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasDebuff(ResistType type)
	{
		for (int i = 0; i < mDebuffs.Count; i++)
		{
			if (mDebuffs[i].Type == type)
			{
				return true;
			}
		}
		return false;
	}

	public void AddDebuff(DebuffBase debuff)
	{
		AddDebuff(debuff, IsGoodGuy);
	}

	/// <summary>
	/// Rejections come first: a null debuff, a frozen or dead character, or IronWill against charm,
	/// taunt or fear; DOWNED can never be resisted. DoInitialEffects runs before the duplicate
	/// check, so a debuff that gets merged still applies its initial effect. The debuff is stored
	/// only when this character has an HP overlay.
	/// </summary>
	public virtual void AddDebuff(DebuffBase debuff, bool canResist)
	{
		if (debuff == null)
		{
			Debug.LogWarning("Tried adding a debuff that was null so ignoring it.");
			return;
		}
		if (debuff.Type == ResistType.DOWNED)
		{
			canResist = false;
		}
		if (HasDebuff(ResistType.FREEZE) || (HasTrait(CharacterTrait.IronWill) && (debuff.Type == ResistType.CHARM || debuff.Type == ResistType.TAUNT || debuff.Type == ResistType.FEAR)) || !IsAlive)
		{
			debuff.Shutdown();
			return;
		}
		if (canResist && ResistAllDebuffsLock > 0)
		{
			AddStatusText("<sprite name=\"" + debuff.ResourceIcon + "\"> resisted");
			debuff.Shutdown();
			return;
		}
		debuff.DoInitialEffects();
		for (int i = 0; i < mDebuffs.Count; i++)
		{
			DebuffBase debuffBase = mDebuffs[i];
			// A debuff with the same Name refreshes the old one, except RESTRAIN, which cannot be
			// stacked. The one with more rounds left survives and the other is shut down. With the
			// old at round 3 of 5 (2 left) and the new at 0 of 3 (3 left) the new one is kept; a
			// tie keeps the old one.
			if (!(debuffBase.Name != debuff.Name))
			{
				if (debuff.Type == ResistType.RESTRAIN)
				{
					debuff.Shutdown();
					return;
				}
				debuff.Replace(debuffBase);
				mDebuffs.Remove(debuffBase);
				if (debuffBase.RoundsToLast - debuffBase.CurrentRound < debuff.RoundsToLast - debuff.CurrentRound)
				{
					debuffBase.Shutdown();
					break;
				}
				debuff.Shutdown();
				debuff = debuffBase;
				break;
			}
		}
		if (GetHpBarOverlay() != null)
		{
			CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.AddDebuff(debuff);
			mDebuffs.Add(debuff);
			mAllDebuffsThisCombat.Add(debuff.Type);
		}
	}

	/// <summary>
	/// Same merge rule as debuffs, by Name, with no rejection checks; the foreach removes from
	/// mBuffs but breaks straight away, so the enumeration does not continue over the changed list.
	/// </summary>
	public void AddBuff(BuffBase buff)
	{
		foreach (BuffBase mBuff in mBuffs)
		{
			if (mBuff.Name == buff.Name)
			{
				buff.Replace(mBuff);
				mBuffs.Remove(mBuff);
				if (mBuff.RoundsToLast - mBuff.CurrentRound < buff.RoundsToLast - buff.CurrentRound)
				{
					mBuff.Shutdown();
					break;
				}
				buff.Shutdown();
				buff = mBuff;
				break;
			}
		}
		if (GetHpBarOverlay() != null)
		{
			CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.AddBuff(buff);
			mBuffs.Add(buff);
		}
	}

	/// <summary>
	/// Frozen, charmed or sleeping characters are skipped by the AI as targets.
	/// </summary>
	public bool ShouldAiIgnoreThisTarget()
	{
		if (!HasDebuff(ResistType.FREEZE) && !HasDebuff(ResistType.CHARM))
		{
			return HasDebuff(ResistType.SLEEP);
		}
		return true;
	}

	/// <summary>
	/// Counts down 60 days from the most recent mission date. With the last mission on day 100 it
	/// gives 30 on day 130 and -10 on day 170; with no missions it gives 0.
	/// </summary>
	public int DaysUntilRested
	{
		get
		{
			if (DatesUsedOnMissions.Count > 0)
			{
				return 60 - (WorldInfo.Instance.CurrentDaySinceStartOfTime - DatesUsedOnMissions[DatesUsedOnMissions.Count - 1]);
			}
			return 0;
		}
	}

	/// <summary>
	/// Rested means no injuries and DaysUntilRested at or below zero. While the world state is 0
	/// the cached answer is returned unless forced, so it does not change mid-mission.
	/// </summary>
	public bool AreWeRested(bool forceTheCheck = false)
	{
		if ((int)GameSceneManager.Instance.CurrentWorldState != 0 || forceTheCheck)
		{
			if (GetInjuries().Count == 0 && DaysUntilRested <= 0)
			{
				IsInRestedState = true;
				return true;
			}
			IsInRestedState = false;
			return false;
		}
		return IsInRestedState;
	}

	public string GetFatiguedDebuffText()
	{
		return "-25% XP\n-10% DMG\n-10 Morale";
	}

	public void ResetAllAbilityUses()
	{
		foreach (BaseSkill mSkill in mSkills)
		{
			if (mSkill is PlayerSkill)
			{
				(mSkill as PlayerSkill).UpgradeData.ResetUses();
			}
		}
	}

	/// <summary>
	/// Prepares the character for a mission: relationship counts, heal, bleed-out reset, fresh
	/// stats, rested check and starting spirit.
	/// </summary>
	public void EnterDungeon()
	{
		foreach (BaseClass item in PartyManager.Instance.GetCurrentAliveParty(getAll: false, alsoGetTempMembers: false))
		{
			if (item != this)
			{
				GetRelationShip(item.uniqueId).NumMissionsTogether++;
			}
		}
		// Heals by a large fixed amount with canDie false.
		ModifyHP(99999, canDie: false);
		ResetAllAbilityUses();
		if (mInjuries.Count == 0)
		{
			IsBandaged = false;
		}
		CurrentBleedOutPips = TotalBleedOutPips;
		LastDungeonStats = new LastDungeonStats(this);
		// The rested check must run before today's date is added below; otherwise DaysUntilRested
		// would read 60 and the character would never count as rested on entry.
		IsInRestedState = AreWeRested(forceTheCheck: true);
		DatesUsedOnMissions.Add(WorldInfo.Instance.CurrentDaySinceStartOfTime);
		// Starting spirit is 50 plus CHA minus 10, then trait and fatigue adjustments. CHA 14 with
		// Headstrong and fatigue gives 54 + 15 - 10 = 59.
		GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue = 50f + (GetCurrentCoreStat(CharacterEnums.CharacterStats.CHA) - 10f);
		if (HasTrait(CharacterTrait.Overconfidence))
		{
			GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue -= 10f;
		}
		if (HasTrait(CharacterTrait.Faithless))
		{
			GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue -= 10f;
		}
		if (HasTrait(CharacterTrait.Headstrong))
		{
			GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue += 15f;
		}
		if (FatigueDays > 0)
		{
			GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue -= 10f;
		}
		CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.UpdateBleedOutPips();
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
	}

	/// <summary>
	/// Every character leaves bandaged; only living ones get their pips, skill uses and HP
	/// restored.
	/// </summary>
	public void ExitDungeon()
	{
		IsBandaged = true;
		if (IsAlive)
		{
			CurrentBleedOutPips = TotalBleedOutPips;
			foreach (BaseSkill mSkill in mSkills)
			{
				if (mSkill is PlayerSkill)
				{
					(mSkill as PlayerSkill).UpgradeData.ResetUses();
				}
			}
			ModifyHP(99999, canDie: false);
		}
	}

	/// <summary>
	/// Keeps only traits listed as personality traits, in the order the character gained them.
	/// </summary>
	public List<CharacterTrait> GetPersonalityTraits()
	{
		List<CharacterTrait> list = new List<CharacterTrait>();
		foreach (CharacterTraitObject mTrait in mTraits)
		{
			if (CharacterTraitObject.PersonalityTraits.Contains(mTrait.TraitEnum))
			{
				list.Add(mTrait.TraitEnum);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns a copy, so callers can change the result without touching mTraits.
	/// </summary>
	public List<CharacterTraitObject> GetTraits()
	{
		return new List<CharacterTraitObject>(mTraits);
	}

	/// <summary>
	/// Adds a relationship only when none exists for that id; an existing one is left as it is.
	/// </summary>
	public void AddRelationship(BaseClass b)
	{
		if (!mRelationships.ContainsKey(b.UNIQUE_ID))
		{
			PlayerRelationship value = new PlayerRelationship(this, b);
			mRelationships[b.UNIQUE_ID] = value;
		}
	}

	/// <summary>
	/// Never returns null: an unknown id yields a new neutral relationship of this character with
	/// itself, which is not stored, so changes made to it are lost.
	/// </summary>
	public PlayerRelationship GetRelationShip(ShortGuid id)
	{
		PlayerRelationship value = null;
		mRelationships.TryGetValue(id, out value);
		if (value == null)
		{
			value = new PlayerRelationship(this, this, 0f);
		}
		return value;
	}

	public void AlterRelationship(ShortGuid id, RelationshipAlteringEvent relationshipEvent)
	{
		PlayerRelationship relationShip = GetRelationShip(id);
		if (relationShip != null)
		{
			relationShip.ChangeRelationship(relationshipEvent);
		}
	}

	public virtual void OnSuccessfulBlockOrDodge(BaseClass bc)
	{
	}

	/// <summary>
	/// Subscribes a one-shot end-of-turn listener; the counter happens when that turn ends, not
	/// now.
	/// </summary>
	public void DoCounterAttack(BaseClass character)
	{
		EventManager.Instance.AddEndOfTurnCombatListener(CounterOnEndOfTurnCallback);
	}

	/// <summary>
	/// Counters only when an attack of opportunity skill is set and the character ending its turn
	/// stands in a neighbouring cell. The listener removes itself either way.
	/// </summary>
	private void CounterOnEndOfTurnCallback(BaseClass bc)
	{
		if (AttackOfOpportunitySkill != null && StageObject.Cell.GetValidCellNeighboursWithUnits().Find((Cell d) => d.Unit.CharacterClass == bc) != null)
		{
			AddStatusText("Lightning Reflexes");
			BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS = true;
			CombatEngineTIO.Instance.SetQueuedAbility(AttackOfOpportunitySkill);
			DoAbility(AttackOfOpportunitySkill.IdName, bc.StageObject.CharacterUnit.Cell, costsSpirit: false);
		}
		EventManager.Instance.RemoveEndOfTurnCombatListener(CounterOnEndOfTurnCallback);
	}

	public void AddStatusText(string text)
	{
		AddStatusText(text, StatusEffectType.NORMAL, ResistType.NONE);
	}

	/// <summary>
	/// Shows floating text on this character's HP overlay; with no overlay in the scene nothing
	/// happens.
	/// </summary>
	public void AddStatusText(string text, StatusEffectType type, ResistType resistType)
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("HPOverlay");
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].GetComponent<PlayerHealthbarOverlay>().GetCharacter().UNIQUE_ID.Value == UNIQUE_ID.Value)
			{
				array[i].GetComponent<PlayerHealthbarOverlay>().AddStatusText(text, type, resistType);
				break;
			}
		}
	}

	public virtual float AugmentDamageEstimationBasedOnRange(BaseSkill skill, float dmg, int range)
	{
		return dmg;
	}

	/// <summary>
	/// Sends a predicted damage amount to this character's overlay, if one exists.
	/// </summary>
	public void UpdateDamagePreview(float dmgAmount)
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("HPOverlay");
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].GetComponent<PlayerHealthbarOverlay>().GetCharacter().UNIQUE_ID.Value == UNIQUE_ID.Value)
			{
				array[i].GetComponent<PlayerHealthbarOverlay>().UpdateDamagePreviews(dmgAmount);
				break;
			}
		}
	}

	public void SetDamageFocusCharacter(BaseClass character, int totalRounds)
	{
		SetDamageFocusCharacter(character, totalRounds, SourceOfDamage.BOTH, canOverrideFocusCharacter: true);
	}

	/// <summary>
	/// Keeps at most one focus per damage source. An existing focus for that source is replaced
	/// only when it allows overriding; otherwise the new one is dropped with a log.
	/// </summary>
	public void SetDamageFocusCharacter(BaseClass character, int totalRounds, SourceOfDamage type, bool canOverrideFocusCharacter)
	{
		bool flag = true;
		for (int i = 0; i < mDamageFocuses.Count; i++)
		{
			if (mDamageFocuses[i].Type == type)
			{
				if (mDamageFocuses[i].CanOverrideFocusCharacter)
				{
					mDamageFocuses.RemoveAt(i--);
					break;
				}
				flag = false;
				break;
			}
		}
		if (flag)
		{
			DamageFocus damageFocus = new DamageFocus();
			damageFocus.Character = character;
			damageFocus.TotalRounds = totalRounds;
			damageFocus.CanOverrideFocusCharacter = canOverrideFocusCharacter;
			damageFocus.Type = type;
			mDamageFocuses.Add(damageFocus);
		}
		else
		{
			Debug.Log("We tried to override a damage focus character but were told not too. This is ok for situations like using the Conduit ability");
		}
	}

	/// <summary>
	/// True when any of this character's focus entries, of any source type, names the given
	/// character.
	/// </summary>
	public bool GetIsDamageFocuseOfCharacter(BaseClass character)
	{
		foreach (DamageFocus mDamageFocus in mDamageFocuses)
		{
			if (mDamageFocus.Character.UNIQUE_ID.Value == character.UNIQUE_ID.Value)
			{
				return true;
			}
		}
		return false;
	}

	public float GetMaxCoreStat(CharacterEnums.CharacterStats stat)
	{
		return mCoreStats[(int)stat].MaxStat;
	}

	public float GetCurrentCoreStat(CharacterEnums.CharacterStats stat)
	{
		return mCoreStats[(int)stat].CalculatedValue;
	}

	/// <summary>
	/// HP's maximum is recomputed from the core stats before it is read, so stat changes show up
	/// immediately.
	/// </summary>
	public float GetMaxSubStat(CharacterEnums.CharacterSubStats stat)
	{
		if (stat == CharacterEnums.CharacterSubStats.HP)
		{
			RecalculateMaxHP();
		}
		return mSubStats[(int)stat].MaxStat;
	}

	public float GetCurrentSubStat(CharacterEnums.CharacterSubStats stat)
	{
		return mSubStats[(int)stat].CalculatedValue;
	}

	/// <summary>
	/// While the world state is 0 this shows "current/max"; in any other state only the maximum.
	/// </summary>
	public string GetSubStatDisplayValueOverMax(CharacterEnums.CharacterSubStats stat)
	{
		if ((int)GameSceneManager.Instance.CurrentWorldState == 0)
		{
			return mSubStats[(int)stat].CalculatedValue + "/" + mSubStats[(int)stat].MaxStat;
		}
		return mSubStats[(int)stat].MaxStat.ToString();
	}

	/// <summary>
	/// First skill in list order that is a WeaponAttack, an AbilityArrowShot or has the id
	/// "QuickShot". Failing that, the attack of opportunity skill, or the first skill, which after
	/// Init is the move skill.
	/// </summary>
	public BaseSkill GetDefaultAttack()
	{
		for (int i = 0; i < mSkills.Count; i++)
		{
			if (mSkills[i] is WeaponAttack)
			{
				return mSkills[i];
			}
			if (mSkills[i] is AbilityArrowShot)
			{
				return mSkills[i];
			}
			if (mSkills[i].IdName == "QuickShot")
			{
				return mSkills[i];
			}
		}
		if (AttackOfOpportunitySkill == null)
		{
			return mSkills[0];
		}
		return AttackOfOpportunitySkill;
	}

	/// <summary>
	/// The equipped weapon's power, or the primary stat's value when nothing is equipped.
	/// </summary>
	public virtual float GetWeaponDamage()
	{
		if (Gear.WeaponItem != null)
		{
			return (Gear.WeaponItem as WeaponEquipment).AtkPower;
		}
		return GetCurrentCoreStat(PrimaryStat);
	}

	/// <summary>
	/// Matches the display Name, not IdName, and returns null when nothing matches.
	/// </summary>
	public virtual BaseSkill SelectAbility(string abilityName)
	{
		foreach (BaseSkill mSkill in mSkills)
		{
			if (abilityName == mSkill.Name)
			{
				return mSkill;
			}
		}
		return null;
	}

	public void NextAbilityAtNoCost()
	{
		NextAbilityCostsCharge = false;
	}

	/// <summary>
	/// Only gains are scaled by the guild spirit upgrade, so +4 with a 1.5 modifier becomes +6
	/// while -4 stays -4. A change of zero shows the down icon.
	/// </summary>
	public void ModifySpirit(int spiritChange, bool showChangeIcon = true)
	{
		if (spiritChange > 0)
		{
			spiritChange = Utility.RoundToInt((float)spiritChange * GuildManager.Instance.Upgrades.GetSpiritModifier());
		}
		if (showChangeIcon && IsGoodGuy && IsAlive)
		{
			AddStatusText((spiritChange > 0) ? Utility.SpiritUpIcon : Utility.SpiritDownIcon);
		}
		mSubStats[5].BaseValue += spiritChange;
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
	}

	public float GetSpirit()
	{
		return mSubStats[5].CalculatedValue;
	}

	/// <summary>
	/// Turns spirit into a multiplier around 1: with a maximum of 100, spirit 50 gives 1.0, spirit
	/// 0 gives 0.5 and spirit 100 gives 1.5.
	/// </summary>
	public float GetSpiritModifier()
    {
        float result = (GetSpirit() + mSubStats[5].MaxStat * 0.5f) * 0.01f;
        return result;
    }

	/// <summary>
	/// Applies an HP change, floored at 0, or at 1 when canDie is false, and returns the HP lost
	/// (negative for a heal). Gear wears by 2.5% of the HP lost. From 30 HP, -50 with canDie false
	/// leaves 1 and returns 29.
	/// </summary>
	public float ModifyHP(int hpChange, bool canDie = false)
	{
		float baseValue = mSubStats[0].BaseValue;
		mSubStats[0].BaseValue += hpChange;
		if (mSubStats[0].BaseValue < 0f)
		{
			mSubStats[0].BaseValue = 0f;
		}
		if (!canDie)
		{
			mSubStats[0].BaseValue = Mathf.Max(1f, mSubStats[0].BaseValue);
		}
		EventManager.Instance.TriggerBaseClassHpChanged(this, mSubStats[0].Percent);
		float num = baseValue - mSubStats[0].BaseValue;
		if (num > 0f)
		{
			Gear.OnDamageGear(num * 0.025f, true, true);
		}
		return Mathf.Round(baseValue - mSubStats[0].BaseValue);
	}

	/// <summary>
	/// Clears everything combat-only: stat mods, temporary resists, all conditions and damage
	/// focuses. It resets animator flags and re-enables delay on "Wait". COMBAT_WON dialogue plays
	/// if anyone in the party is still alive, COMBAT_LOST otherwise.
	/// </summary>
	public void EndCombat()
	{
		CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.OnOff(false);
		for (int i = 0; i < 13; i++)
		{
			mSubStats[i].StatMods = new List<StatMod>();
		}
		for (int j = 0; j < 6; j++)
		{
			mCoreStats[j].StatMods = new List<StatMod>();
		}
		mTempVulnerability = new List<TempResist>();
		mTempImmunity = new List<TempResist>();
		mTempResists = new List<TempResist>();
		BattlePositionSet = false;
		if (StageObject != null)
		{
			SetAnimBool("Channel0", val: false, ignoreCurCharacterCheck: true);
			SetAnimBool("Channel1", val: false, ignoreCurCharacterCheck: true);
			SetAnimBool("IsKnockedDown", val: false, ignoreCurCharacterCheck: true);
			StageObject.StageShadow.color = new Color(1f, 1f, 1f, BaseUnitStageObject.SHADOW_ALPHA);
			StageObject.HideTurnIndicator();
		}
		// Conditions are shut down first, then replaced with new lists rather than cleared.
		for (int k = 0; k < mDebuffs.Count; k++)
		{
			mDebuffs[k].Shutdown();
		}
		for (int l = 0; l < mBuffs.Count; l++)
		{
			mBuffs[l].Shutdown();
		}
		foreach (OnDamageMod mOnDamageMod in mOnDamageMods)
		{
			mOnDamageMod.Shutdown();
		}
		foreach (DamageBooster mDamageBooster in mDamageBoosters)
		{
			mDamageBooster.Shutdown();
		}
		mBuffs = new List<BuffBase>();
		mDebuffs = new List<DebuffBase>();
		mOnDamageMods = new List<OnDamageMod>();
		mDamageBoosters = new List<DamageBooster>();
		mDamageFocuses = new List<DamageFocus>();
		for (int m = 0; m < mSkills.Count; m++)
		{
			if (mSkills[m].IdName == "Wait")
			{
				(mSkills[m] as PassTurn).CanDelayTurn = true;
			}
		}
		if (PartyManager.Instance.GetCurrentAliveParty(getAll: true, alsoGetTempMembers: true).Count > 0)
		{
			EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.COMBAT_WON, this);
		}
		else
		{
			EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.COMBAT_LOST, this);
		}
		DynamicDialogueManager.Instance.PlayDialogue();
	}

	public virtual void LastThingBeforeStartOfCombat()
	{
	}

	/// <summary>
	/// Resets per-combat lists and seeds the hate list. Allies start at zero hate towards every
	/// enemy. Enemies list the party from nearest to farthest by squared distance, each with a
	/// random starting hate of 0 to 3.
	/// </summary>
	public virtual void StartNewCombatEncounter()
	{
		EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.COMBAT_START, this);
		mAllDebuffsThisCombat = new List<ResistType>();
		CurrentCombatRound = 0f;
		mEnemyHateList = new List<EnemyHateObject>();
		TauntedBy = new List<TauntedData>();
		if (IsGoodGuy)
		{
			foreach (BaseClass characters in CombatEngineTIO.Instance.GetCharacters())
			{
				if (!characters.IsGoodGuy)
				{
					mEnemyHateList.Add(new EnemyHateObject
					{
						CurrentHate = 0f,
						Character = characters
					});
				}
			}
		}
		else
		{
			List<BaseClass> list = PartyManager.Instance.GetCurrentAliveParty(getAll: false, alsoGetTempMembers: true).OrderBy(delegate(BaseClass c)
			{
				Vector3 vector = c.StageObject.transform.position - StageObject.transform.position;
				return vector.sqrMagnitude;
			}).ToList();
			for (int i = 0; i < list.Count; i++)
			{
				BaseClass character = list[i];
				EnemyHateObject item = new EnemyHateObject
				{
					CurrentHate = UnityEngine.Random.Range(0, 4),
					Character = character
				};
				mEnemyHateList.Add(item);
			}
			StageObject.SetFacing(!CombatEngineTIO.Instance.StartCombatOnLeft);
		}
		// The awakening sound plays only once SkipAwakeningSound has been set to false, since it
		// defaults to true, and only when a sound is assigned.
		if (!SkipAwakeningSound && AwakeningSound != FModEvents.Count)
		{
			SkipAwakeningSound = false;
			FModSounds.Instance.PlayOneShot(AwakeningSound);
		}
		LastDungeonStats.OnCombatStart();
	}

	/// <summary>
	/// Each new round re-enables turn delay and drains one spirit point without showing an icon.
	/// </summary>
	public virtual void StartNewCombatRound()
	{
		PassTurnSkill.CanDelayTurn = true;
		CurrentCombatRound += 1f;
		ModifySpirit(-1, showChangeIcon: false);
	}

	/// <summary>
	/// Moves the unit off an invalid or untargetable cell, ticks conditions and sub stats, applies
	/// injury damage from the action just taken, and updates stage visuals.
	/// </summary>
	public virtual void EndOfTurn()
	{
		Debug.Log(ClassName + " ending turn");
		if (!CombatEngineTIO.Instance.OverrideCannotMiss && StageObject != null && StageObject.Cell != null && (!StageObject.Cell.ValidHexInCombat || StageObject.Cell.ForceUntargettable))
		{
			StageObject.MoveToNewLocationGradually(CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(StageObject.Cell.transform.position, true), 0f, false, false, 0f);
		}
		// Expired conditions are collected first and removed afterwards so the lists are not
		// changed while they are scanned.
		List<BuffBase> list = new List<BuffBase>();
		for (int i = 0; i < mDebuffs.Count; i++)
		{
			DebuffBase debuffBase = mDebuffs[i];
			if (mDebuffs[i].ProcessEndOfTurn() && debuffBase != null)
			{
				list.Add(debuffBase);
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			RemoveDebuff(list[j]);
		}
		List<BuffBase> list2 = new List<BuffBase>();
		for (int k = 0; k < mBuffs.Count; k++)
		{
			BuffBase buffBase = mBuffs[k];
			if (mBuffs[k].ProcessEndOfTurn() && buffBase != null)
			{
				list2.Add(buffBase);
			}
		}
		for (int l = 0; l < list2.Count; l++)
		{
			RemoveBuff(list2[l]);
		}
		for (int m = 0; m < mSubStats.Count; m++)
		{
			mSubStats[m].ProcessEndOfTurn();
		}
		// Waiting and guarding cost nothing. Any other action can trigger injury damage, and only
		// damage-dealing skills also check the attack-specific effect. Bandaged characters skip
		// the damage.
		if (LastSkillWeUsed != null && !(LastSkillWeUsed.IdName == "Wait") && !(LastSkillWeUsed.IdName == "Guard"))
		{
			InjuryEffectEnum[] enums = ((LastSkillWeUsed.CurrentSkillTypeClassification == SkillTypeClassification.MELEE_DMG || LastSkillWeUsed.CurrentSkillTypeClassification == SkillTypeClassification.RANGE_DMG || LastSkillWeUsed.CurrentSkillTypeClassification == SkillTypeClassification.SPELL_DMG) ? new InjuryEffectEnum[3]
			{
				InjuryEffectEnum.ChanceToWorsenInjuryInCombat,
				InjuryEffectEnum.TakeDmgWhenAttacking,
				InjuryEffectEnum.EveryActionButWaitingTakesDmg
			} : new InjuryEffectEnum[2]
			{
				InjuryEffectEnum.ChanceToWorsenInjuryInCombat,
				InjuryEffectEnum.EveryActionButWaitingTakesDmg
			});
			List<InjuryEffectReasonObject> list3 = InjuriesManager.Instance.HandleLogic(enums, this);
			if (!IsBandaged)
			{
				for (int n = 0; n < list3.Count; n++)
				{
					switch (list3[n].InjuryEffect.TypeEnum)
					{
					case InjuryEffectEnum.TakeDmgWhenAttacking:
						AddStatusText(Utility.GetInjuryIconBasedOnCategory(list3[n].Location.InjuryCategory));
						TakeDamage(null, ResistType.NONE, list3[n].InjuryEffect.Amount, null, didWeCrit: false, damageFromStartOfTurn: true, showTakeDamageAnim: true, ignoresDefense: false);
						break;
					case InjuryEffectEnum.EveryActionButWaitingTakesDmg:
						AddStatusText(Utility.GetInjuryIconBasedOnCategory(list3[n].Location.InjuryCategory));
						TakeDamage(null, ResistType.NONE, list3[n].InjuryEffect.Amount, null, didWeCrit: false, damageFromStartOfTurn: true, showTakeDamageAnim: true, ignoresDefense: false);
						break;
					}
				}
			}
		}
		if (StageObject != null)
		{
			StageObject.StageShadow.color = new Color(1f, 1f, 1f, BaseUnitStageObject.SHADOW_ALPHA);
			StageObject.HideTurnIndicator();
			StageObject.SetAnimFloat("Speed", 0f);
			if (HasDebuff(ResistType.DOWNED) && !StageObject.GetAnimator().GetCurrentAnimatorStateInfo(0).IsName("KnockedDown"))
			{
				SetTriggerAnim("TriggerKnockDown", ignoreCurCharacterCheck: true);
			}
			// A channeler who has not acted yet this round is moved to the front of the turn
			// order; the flag is reset every turn end.
			if (doEndOfRoundChannelingLogic && !CombatEngineTIO.Instance.ActedThisRound.Contains(this))
			{
				CombatEngineTIO.Instance.AddToFrontOfTurnOrder(this);
			}
			doEndOfRoundChannelingLogic = false;
		}
	}

	public virtual bool StartCombatTurn()
	{
		return StartCombatTurn(endTurnEarly: false);
	}

	/// <summary>
	/// Prepares a turn and returns whether it should end at once. It resets per-turn flags, handles
	/// knockdown and bleed-out, ticks taunts, focuses, boosters, mods and debuffs, sets which
	/// skills are usable, and starts the turn-ready coroutine.
	/// </summary>
	public virtual bool StartCombatTurn(bool endTurnEarly)
	{
		CameraAnimManager.Instance.Effects.ZoomOut();
		LastSkillWeUsed = null;
		EndCurrentTurnAsap = false;
		_isCharmed = false;
		CharacterTurnIsFullyInitialized = false;
		PreventSprintThisTurn = false;
		DoInjuryMovementChecks = true;
		List<InjuryEffectReasonObject> list = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[2]
		{
			InjuryEffectEnum.AlwaysInDownedState,
			InjuryEffectEnum.DisableMovementAbilities
		}, this);
		if (list.Find((InjuryEffectReasonObject e) => e.InjuryEffect.TypeEnum == InjuryEffectEnum.AlwaysInDownedState) != null)
		{
			endTurnEarly = true;
			EventManager.Instance.TriggerCharacterKnockedOutEvent(this);
		}
		// Each turn spent knocked down interrupts casting and, for allies, costs one bleed-out
		// pip, or two with Hemopheliac; at zero pips the character dies.
		if (IsKnockedDown)
		{
			InterruptCasting(null);
			if (!StageObject.GetAnimator().GetBool("IsKnockedDown"))
			{
				FModSounds.Instance.PlayOneShot(FModEvents.ChracterKnockedDown);
				SetAnimBool("IsKnockedDown", val: true, ignoreCurCharacterCheck: true);
			}
			if (IsGoodGuy)
			{
				CurrentBleedOutPips--;
				if (HasTrait(CharacterTrait.Hemopheliac))
				{
					CurrentBleedOutPips--;
					AddStatusText("Hemopheliac");
					AddStatusText("-2 Bleedout points");
				}
				else
				{
					AddStatusText("-1 Bleedout point");
				}
				if (CurrentBleedOutPips > 0)
				{
					FModSounds.Instance.PlayOneShot(FModEvents.Heartbeat);
				}
			}
			CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
		}
		if (CurrentBleedOutPips <= 0)
		{
			_OnDeath();
		}
		for (int i = 0; i < mEnemyHateList.Count; i++)
		{
			mEnemyHateList[i].TempHate = 0f;
		}
		for (int j = 0; j < TauntedBy.Count; j++)
		{
			if (TauntedBy[j].AddTauntRoundCounter())
			{
				TauntedBy.RemoveAt(j--);
			}
		}
		CanUndoMovement = true;
		_RecalculateResists();
		// Damage focuses held by any character that point at this character count down on this
		// character's turn and are dropped when their rounds run out.
		foreach (BaseClass characters in CombatEngineTIO.Instance.GetCharacters())
		{
			List<DamageFocus> list2 = characters.GetDamageFocuses();
			for (int k = 0; k < list2.Count; k++)
			{
				if (list2[k].Character.UNIQUE_ID == UNIQUE_ID)
				{
					list2[k].CurrentRounds++;
					if (list2[k].CurrentRounds >= list2[k].TotalRounds)
					{
						list2.RemoveAt(k--);
					}
				}
			}
		}
		for (int l = 0; l < mDamageBoosters.Count; l++)
		{
			if (mDamageBoosters[l].ProcessNextTurn(this))
			{
				CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mDamageBoosters[l]);
				mDamageBoosters[l].Shutdown();
				mDamageBoosters.RemoveAt(l--);
			}
		}
		for (int m = 0; m < mOnDamageMods.Count; m++)
		{
			if (mOnDamageMods[m].ProcessNextTurn(this))
			{
				CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(mOnDamageMods[m]);
				mOnDamageMods[m].Shutdown();
				mOnDamageMods.RemoveAt(m--);
			}
		}
		bool flag = list.Find((InjuryEffectReasonObject ef) => ef.InjuryEffect.TypeEnum == InjuryEffectEnum.DisableMovementAbilities) != null;
		List<InjuryEffectReasonObject> list3 = list.FindAll((InjuryEffectReasonObject ef) => ef.InjuryEffect.TypeEnum == InjuryEffectEnum.DisableMovementChance);
		for (int n = 0; n < list3.Count; n++)
		{
			// Each DisableMovementChance entry is a roll: Range(0, 100) ≤ AmountInt, so an amount
			// of 30 succeeds 31 times in 100, and one success turns the movement block off.
			if (UnityEngine.Random.Range(0, 100) <= list3[n].InjuryEffect.AmountInt)
			{
				flag = false;
				break;
			}
		}
		foreach (BaseSkill mSkill in mSkills)
		{
			if (mSkill.StartOfTurn(this))
			{
				endTurnEarly = true;
			}
			string text = "";
			bool usable = true;
			if (flag && mSkill.IsMovementTypeAbility)
			{
				usable = false;
			}
			bool flag2 = true;
			// For allies only skills with unlimited uses (MaxUses == -1) stay available under
			// silence; the rest are disabled with a red reason text.
			if (IsGoodGuy && mSkill is PlayerSkill)
			{
				flag2 = (mSkill as PlayerSkill).UpgradeData.MaxUses == -1;
			}
			if (!flag2 && !CanUseFocus)
			{
				usable = false;
				text = Globals.GlobalStyles.ColoredTextWithTags(mSkill.Name + " is disabled from Silence.", Globals.GlobalStyles.ColorRed);
			}
			mSkill.SetUsable(usable, text);
		}
		List<ResistType> list4 = new List<ResistType>();
		for (int num = 0; num < mDebuffs.Count; num++)
		{
			if (mDebuffs[num].ProcessNextTurn(this))
			{
				list4.Add(mDebuffs[num].Type);
			}
		}
		// Removal is by type, so one expiring debuff also removes any other debuff of the same
		// type.
		for (int num2 = 0; num2 < list4.Count; num2++)
		{
			RemoveDebuffByType(list4[num2]);
		}
		if (mDebuffs.Count > 0 && mDebuffs.FirstOrDefault((DebuffBase c) => c.ResourceIcon == "charmed") != null)
		{
			_isCharmed = true;
		}
		// Subclasses get the last say on ending the turn early; the shadow is faded only for a
		// turn that goes ahead.
		endTurnEarly = DoFinalStartOfTurnCheck(endTurnEarly);
		if (!endTurnEarly)
		{
			StageObject.StageShadow.color = new Color(1f, 1f, 1f, 0.25f);
		}
		for (int num3 = 0; num3 < mSubStats.Count; num3++)
		{
			mSubStats[num3].ProcessStartOfTurn();
		}
		EventManager.Instance.TriggerOnStartCombatTurnEvent(this);
		SystemsManager.Instance.StartChildCoroutine(TurnIsReadyToGo());
		return endTurnEarly;
	}

	protected virtual bool DoFinalStartOfTurnCheck(bool endTurnEarly)
	{
		return endTurnEarly;
	}

	/// <summary>
	/// Records a taunt on this character; StartCombatTurn counts its rounds and drops it when
	/// AddTauntRoundCounter reports it finished.
	/// </summary>
	public void AddTaunted(int range, int numRoundsToLast, TauntType type, BaseClass characterDoingTheTaunting)
	{
		TauntedData tauntedData = new TauntedData();
		tauntedData.Range = range;
		tauntedData.NumRoundsToLast = numRoundsToLast;
		tauntedData.Type = type;
		tauntedData.TauntedBy = characterDoingTheTaunting;
		tauntedData.Taunted = this;
		TauntedBy.Add(tauntedData);
	}

	/// <summary>
	/// After a short delay, pans the camera when the options allow it. A PanToOnTurn of 3 blocks
	/// every pan, 2 blocks allies and 1 blocks enemies, and the unit must not be left of the
	/// current tile. Then, unless the turn is skipped or the character is charmed, it flashes the
	/// sprite, waits for the camera, plays turn dialogue and marks the turn as fully initialized.
	/// </summary>
	private IEnumerator TurnIsReadyToGo()
	{
		yield return new WaitForSeconds(0.1f);
		if (ConsoleInitializer.CameraPanFocusEnabled && (!ConsoleInitializer.CameraPanFocusJustOnEnemy || (ConsoleInitializer.CameraPanFocusJustOnEnemy && !IsGoodGuy)) && !(StageObject.transform.position.x < TioDungeons.Instance.CurrentTile.transform.position.x) && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 3 && ((IsGoodGuy && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 2) || (!IsGoodGuy && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 1)))
		{
			CameraAnimManager.Instance.AddCameraFocus(StageObject.GetCameraFocusPosition(), 0.5f, 0.5f);
		}
		if (!SkipNextCombatTurn && !HasDebuff(ResistType.CHARM))
		{
			StageObject.ShowTurnIndicator();
			Material prevMat = StageObject.CharacterSprite.material;
			CombatEngineTIO.Instance.OverlayMaterial.color = Color.white;
			StageObject.CharacterSprite.material = CombatEngineTIO.Instance.OverlayMaterial;
			yield return new WaitForSeconds(0.1f);
			StageObject.CharacterSprite.material = prevMat;
			yield return new WaitForSeconds(0.1f);
			while (CameraAnimManager.Instance.IsCombatCameraAnimating)
			{
				yield return null;
			}
			if (IsGoodGuy)
			{
				EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_TURN, this);
			}
			else
			{
				EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENEMY_TURN, this);
			}
			DynamicDialogueManager.Instance.PlayDialogue();
			CharacterTurnIsFullyInitialized = true;
		}
	}

	/// <summary>
	/// Spends one point to unlock the chosen upgrade; with no points left nothing happens.
	/// </summary>
	public void UpgradeAbility(PlayerSkill ability, int tier, int index)
	{
		if (AbilityUpgradePoints > 0)
		{
			ability.UpgradeData.GetUpgrade(tier, index).IsUnlocked = true;
			AbilityUpgradePoints--;
		}
	}

	/// <summary>
	/// Relocks the upgrade and refunds a point without checking that it was unlocked.
	/// </summary>
	public void RevertUpgradeAbility(PlayerSkill ability, int tier, int index)
	{
		ability.UpgradeData.GetUpgrade(tier, index).IsUnlocked = false;
		AbilityUpgradePoints++;
	}

	public List<DamageFocus> GetDamageFocuses()
	{
		return mDamageFocuses;
	}

	public virtual void DoAbility(string idName, Cell cell, bool costsSpirit)
	{
		DoAbility(idName, cell, costsSpirit, 1f);
	}

	/// <summary>
	/// Runs the skill whose IdName matches, only while the stage object has a GameObject. A
	/// redirectable skill aimed at an opposing unit is sent to that unit's damage focus for the
	/// skill's damage source. The skill is recorded as last used, and AbilityIsAnimating makes
	/// queued animation calls wait.
	/// </summary>
	public virtual void DoAbility(string idName, Cell cell, bool costsSpirit, float attackStrength)
	{
		Debug.Log("Using ability " + idName + " | costsSpirit = " + (costsSpirit ? "true" : "false") + " | attackStrength = " + attackStrength);
		CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
		if (StageObject != null)
		{
			StageObject.HideTurnIndicator();
		}
		foreach (BaseSkill mSkill in mSkills)
		{
			if (idName != mSkill.IdName || !(mStageObject.GetStageObject() != null))
			{
				continue;
			}
			Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
			if (!IsGoodGuy)
			{
				CombatEngineTIO.Instance.SetExtraInfoText(mSkill.Name);
			}
			if (mSkill.CanBeRedirected && unitOfCell != null && unitOfCell.CharacterClass != null && unitOfCell.CharacterClass.IsGoodGuy != IsGoodGuy)
			{
				List<DamageFocus> damageFocuses = unitOfCell.CharacterClass.GetDamageFocuses();
				if (damageFocuses.Count > 0)
				{
					foreach (DamageFocus item in damageFocuses)
					{
						if (mSkill.DamageSource == item.Type)
						{
							cell = item.Character.StageObject.CharacterUnit.Cell;
							break;
						}
					}
				}
			}
			mSkill.DoSkill(this, cell, costsSpirit, attackStrength);
			CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
			LastSkillWeUsed = mSkill;
			SkillUsedLastRound = mSkill;
			CombatEngineTIO.Instance.AbilityIsAnimating = true;
			break;
		}
	}

	/// <summary>
	/// Outside combat this only logs; in combat it hands the turn on.
	/// </summary>
	public virtual void AbilityFinished(BaseSkill skill = null)
	{
		Debug.Log(CharacterInfo.FirstLastName + " - AbilityFinished " + ((skill == null) ? "" : skill.IdName));
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			CombatEngineTIO.Instance.GoToNextTurn(this, 0);
		}
	}

	public virtual void TakeDamage(DebuffBase debuff, ResistType damageType, float number, BaseClass attacker, bool didWeCrit, bool damageFromStartOfTurn)
	{
		TakeDamage(null, debuff, damageType, number, attacker, didWeCrit, damageFromStartOfTurn, showTakeDamageAnim: true);
	}

	public virtual void TakeDamage(DebuffBase debuff, ResistType damageType, float number, BaseClass attacker, bool didWeCrit, bool damageFromStartOfTurn, bool showTakeDamageAnim, bool ignoresDefense = false)
	{
		TakeDamage(null, debuff, damageType, number, attacker, didWeCrit, damageFromStartOfTurn, showTakeDamageAnim, ignoresDefense);
	}

	public virtual void TakeDamage(BaseSkill attack, ResistType damageType, float number, BaseClass attacker, bool didWeCrit = false)
	{
		TakeDamage(attack, null, damageType, number, attacker, didWeCrit, damageFromStartOfTurn: false, showTakeDamageAnim: true);
	}

	/// <summary>
	/// Frozen characters take nothing at all. Flanking scales damage by the flanked percentages
	/// (Clausterphobic uses the increased one), and the attacking skill's
	/// NextDamageReducedByPercent scales it again before DealDamage.
	/// </summary>
	public virtual void TakeDamage(BaseSkill attack, DebuffBase debuff, ResistType damageType, float number, BaseClass attacker, bool didWeCrit, bool damageFromStartOfTurn = false, bool showTakeDamageAnim = true, bool ignoresDefense = false, bool ignoreCurCharacterCheck = false)
	{
		if (HasDebuff(ResistType.FREEZE))
		{
			return;
		}
		if (attacker != null && StageObject != null && StageObject.IsFlanked)
		{
			if (HasTrait(CharacterTrait.Clausterphobic))
			{
				number *= DebuffFlanked.PercentChangeIncreased;
			}
			else
			{
				number *= DebuffFlanked.PercentChange;
			}
		}
		TakeDamageObject takeDamageObject = new TakeDamageObject();
		if (attack != null)
		{
			takeDamageObject.number = number * attack.NextDamageReducedByPercent;
		}
		else
		{
			takeDamageObject.number = number;
		}
		takeDamageObject.attackAbility = attack;
		takeDamageObject.damageType = damageType;
		takeDamageObject.attacker = attacker;
		takeDamageObject.didWeCrit = didWeCrit;
		takeDamageObject.debuffThatHurtUs = debuff;
		takeDamageObject.showTakeDamageAnim = showTakeDamageAnim;
		takeDamageObject.ignoresDefense = ignoresDefense;
		takeDamageObject.damageFromStartOfTurn = damageFromStartOfTurn;
		DealDamage(takeDamageObject, ignoreCurCharacterCheck);
		// The attacker's on-damage mods trigger and its gear wears by 1 even when the hit was
		// reduced to zero.
		if (attacker != null)
		{
			foreach (OnDamageMod mDamageMod in attacker.CurrentDamageMods)
			{
				mDamageMod.TriggerDamageMod(this, didWeCrit);
			}
			attacker.Gear.OnDamageGear(1f, false, true);
		}
	}

	public float ChanceToCrit()
	{
		return GetCurrentSubStat(CharacterEnums.CharacterSubStats.CRIT_CHANCE);
	}

	public float GetBonusCritDamage()
	{
		return GetCurrentSubStat(CharacterEnums.CharacterSubStats.CRIT_DAMAGE);
	}

	/// <summary>
	/// Hook for subclasses; the base version changes nothing.
	/// </summary>
	public virtual float DamageReductionCalculation(float dmg, bool currentlyAttacking)
	{
		return dmg;
	}

	public bool DidWeKill(BaseClass bc)
	{
		return tempKillList.Contains(bc);
	}

	public void AddToKillCount(BaseClass character)
	{
		tempKillList.Add(character);
		TotalKills++;
	}

	/// <summary>
	/// Gear is checked first, then temporary entries, then the class list; any one of them is
	/// enough.
	/// </summary>
	public bool AreWeResistant(ResistType resist)
	{
		if (Gear.AreWeResistant(resist))
		{
			return true;
		}
		if (mTempResists.FirstOrDefault((TempResist d) => d.Type == resist) != null)
		{
			return true;
		}
		return mResists.Contains(resist);
	}

	public bool AreWeVulnerable(ResistType resist)
	{
		if (Gear.AreWeVulnerable(resist))
		{
			return true;
		}
		if (mTempVulnerability.FirstOrDefault((TempResist d) => d.Type == resist) != null)
		{
			return true;
		}
		return mVulnerabilities.Contains(resist);
	}

	public bool AreWeImmune(ResistType resist)
	{
		if (Gear.AreWeImmune(resist))
		{
			return true;
		}
		if (mTempImmunity.FirstOrDefault((TempResist d) => d.Type == resist) != null)
		{
			return true;
		}
		return mImmunities.Contains(resist);
	}

	public virtual void StoppedMoving()
	{
	}

	/// <summary>
	/// Resolves one hit: resist, vulnerability, immunity and debuff multipliers, attacker boosters,
	/// event mitigation, injury effects, cover, friendly-fire reduction, defense and overshield. It
	/// then applies HP or pip loss and handles knockdown, death, injuries, hate and feedback.
	/// Example: 100 fire against a resistant, marked target gives 90; 10% extra from injuries makes
	/// 99; partial cover with a line-of-sight skill 49.5; DEF 20 leaves 39.6; a 10 overshield
	/// leaves 29.6.
	/// </summary>
	private void DealDamage(TakeDamageObject dmgObject, bool ignoreCurCharacterCheck = false)
	{
		if (HasBuff("VoidShroud"))
		{
			dmgObject.number = 0f;
		}
		float num = 0f;
		float baseValue = GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
		float curStatPercent = GetCurStatPercent(CharacterEnums.CharacterSubStats.HP);
		bool flag = false;
		float num2 = 0f;
		bool flag2 = false;
		bool flag3 = false;
		BaseSkill baseSkill = null;
		List<ResistType> list = new List<ResistType>();
		// Debuffs that end when damaged are removed by type before the hit is applied.
		for (int i = 0; i < mDebuffs.Count; i++)
		{
			if (mDebuffs[i].OnDamageReceived())
			{
				list.Add(mDebuffs[i].Type);
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			RemoveDebuffByType(list[j]);
		}
		ResistType damageType = dmgObject.damageType;
		float num3 = dmgObject.number;
		BaseClass attacker = dmgObject.attacker;
		baseSkill = dmgObject.attackAbility;
		if (!flag2)
		{
			flag2 = dmgObject.damageFromStartOfTurn;
		}
		if (!flag)
		{
			flag = dmgObject.didWeCrit;
		}
		if (attacker != null && UNIQUE_ID == attacker.UNIQUE_ID)
		{
			Debug.LogWarning("An ability is potentially messed up. Check in the DoAbility function where it calls target.TakeDamage and make sure the 3rd parameter is the user not the target. This should only happen if they  are hitting themselves (like the anguished exploding)");
		}
		if (AreWeResistant(damageType))
		{
			num3 *= 0.75f;
		}
		if (AreWeVulnerable(damageType))
		{
			num3 *= 1.25f;
		}
		// Immunity comes after the other multipliers and sets damage to 0, so boosters, which are
		// a percentage of it, add nothing either.
		if (AreWeImmune(damageType))
		{
			num3 = 0f;
		}
		if (HasDebuff(ResistType.MARKED))
		{
			num3 *= 1.2f;
		}
		if (HasDebuff(ResistType.WET) && damageType == ResistType.LIGHTNING)
		{
			num3 *= 1.5f;
		}
		if (attacker != null)
		{
			float num4 = 0f;
			foreach (DamageBooster mDamageBooster in attacker.mDamageBoosters)
			{
				// Each attacker booster adds a share of the damage, adjusted for this target's
				// resistance or vulnerability to the booster's own type. A 20% fire booster on 90
				// damage adds 18, or 13.5 if the target resists fire.
				float num5 = num3 * mDamageBooster.DmgBoostPercent;
				if (AreWeResistant(mDamageBooster.DmgType))
				{
					num5 *= 0.75f;
				}
				if (AreWeVulnerable(mDamageBooster.DmgType))
				{
					num5 *= 1.25f;
				}
				num4 += num5;
			}
			num3 += num4;
		}
		BaseClass.DmgMitigation = 0f;
		EventManager.Instance.TriggerBaseClassDamageEvent(this, baseSkill, num3);
		num3 -= BaseClass.DmgMitigation;
		// The "mitigated" figure compares the incoming number, already scaled for flanking and the
		// skill, with the damage after multipliers, boosters and event mitigation; it can be
		// negative when damage went up.
		num2 += (float)Utility.RoundToInt(dmgObject.number - num3);
		num += num3;
		InjuryEffectEnum[] enums = new InjuryEffectEnum[5]
		{
			InjuryEffectEnum.ChanceToBleed,
			InjuryEffectEnum.ChanceToDieOnHit,
			InjuryEffectEnum.ChanceToLoseTurnOnHit,
			InjuryEffectEnum.TakeExtraDamageFromHit,
			InjuryEffectEnum.TakeExtraDamagePercentFromHit
		};
		foreach (InjuryEffectReasonObject item in InjuriesManager.Instance.HandleLogic(enums, this))
		{
			switch (item.InjuryEffect.TypeEnum)
			{
			case InjuryEffectEnum.ChanceToBleed:
				if (UnityEngine.Random.Range(0, 100) <= item.InjuryEffect.AmountInt)
				{
					AddDebuff(new DebuffBleed(this, null, 3));
				}
				break;
			case InjuryEffectEnum.ChanceToDieOnHit:
				if (UnityEngine.Random.Range(0, 100) <= item.InjuryEffect.AmountInt)
				{
					// A fatal injury roll adds 9999 damage rather than killing directly, so
					// defense and shields still apply afterwards.
					num += 9999f;
					AddStatusText("Death From Injury!");
				}
				break;
			case InjuryEffectEnum.ChanceToLoseTurnOnHit:
				if (UnityEngine.Random.Range(0, 100) <= item.InjuryEffect.AmountInt)
				{
					SkipNextCombatTurn = true;
				}
				break;
			case InjuryEffectEnum.TakeExtraDamageFromHit:
				Debug.Log("Injury caused extra dmg of " + item.InjuryEffect.Amount);
				num += item.InjuryEffect.Amount;
				break;
			case InjuryEffectEnum.TakeExtraDamagePercentFromHit:
				Debug.Log("Injury caused extra dmg percent of " + item.InjuryEffect.Amount);
				// The percentage applies to the damage accumulated so far, including any flat
				// extra already added by an earlier effect in the list.
				num += num * item.InjuryEffect.Amount;
				break;
			}
		}
		if (StageObject != null && StageObject.Cell != null && baseSkill != null && baseSkill.RequiresLineOfSight == LineOfSightType.LOS_REQUIRED && CombatEngineTIO.Instance.IsPartiallyBlockedCell(StageObject.Cell))
		{
			num *= 0.5f;
		}
		if (attacker != null && attacker.IsGoodGuy && IsGoodGuy && attacker.HasTrait(CharacterTrait.DamageControl))
		{
			num *= 0.5f;
		}
		num = DamageReductionCalculation(num, currentlyAttacking: true);
		if (!dmgObject.ignoresDefense)
		{
			num -= num * (GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF) / 100f);
		}
		OvershieldMitigated = 0f;
		EventManager.Instance.TriggerBaseClassCheckForOvershield(this, baseSkill, num);
		OvershieldMitigated = Mathf.Max(0f, OvershieldMitigated);
		num -= OvershieldMitigated;
		if (OvershieldMitigated > 0f)
		{
			AddStatusText(Utility.DamageShieldIcon + Utility.RoundToInt(OvershieldMitigated));
		}
		if (num > 0f)
		{
			PlayerStatsUI playerStatsUI = CombatEngineTIO.Instance.GetPlayerStatsUI(this);
			if (playerStatsUI != null)
			{
				playerStatsUI.OnTakeDamage();
			}
			if (flag)
			{
				CameraAnimManager.Instance.AddCameraShake(CameraAnimManager.GetCamera().transform.position, 12f, 0.5f);
			}
			else
			{
				CameraAnimManager.Instance.AddCameraShake(CameraAnimManager.GetCamera().transform.position, 12f, 0.5f);
			}
			int num6 = Utility.RoundToInt(num);
			DamageReceivedSinceLastTurn += num6;
			if (dmgObject.attacker != null)
			{
				CombatLog.Instance.Log(dmgObject.attacker.CharacterInfo.FirstLastName + " attacks " + CharacterInfo.FirstLastName + " for " + num6 + " [" + dmgObject.damageType.ToString() + "] damage");
			}
			if (num2 > 0f)
			{
				CombatLog.Instance.Log(CharacterInfo.FirstLastName + " mitigated " + num2 + " damage");
			}
			// An ally already at zero HP loses a bleed-out pip instead of HP. Otherwise HP drops
			// by the damage truncated to an int, while the log and floating text use the rounded
			// value.
			if (GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue <= 0f)
			{
				if (IsGoodGuy)
				{
					CurrentBleedOutPips--;
					AddStatusText("-1 Bleedout point");
					CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
				}
			}
			else
			{
				ModifyHP(-(int)num, canDie: true);
			}
			float maxStat = GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat;
			// Hate gained is the damage as a fraction of max HP: 30 damage against 300 max HP adds
			// 0.1 towards the attacker.
			float hatePercentageMod = num / maxStat;
			if (dmgObject.attacker != null)
			{
				dmgObject.attacker.OnDamageDealt(Utility.RoundToInt(num), this, baseSkill);
				AddHate(hatePercentageMod, dmgObject.attacker, isTempHate: false);
			}
			CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
			float baseValue2 = GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;
			if (!IsAlive)
			{
				// Damage taken at the start of this character's own turn that downs or kills it
				// also passes the turn on at the end.
				if (flag2 && CombatEngineTIO.Instance.GetCurrentCharactersTurn() == this)
				{
					flag3 = true;
				}
				_TookDamageAndDied(dmgObject.attacker);
			}
			else if (baseValue > 0f && baseValue2 <= 0f)
			{
				if (flag2 && CombatEngineTIO.Instance.GetCurrentCharactersTurn() == this)
				{
					flag3 = true;
				}
				bool num7 = IsGoodGuy && baseValue2 <= 0f;
				SetAnimBool("IsKnockedDown", num7, ignoreCurCharacterCheck: false);
				if (IsGoodGuy)
				{
					CurrentBleedOutPips--;
					AddStatusText("-1 Bleedout point");
					CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
				}
				if (CurrentBleedOutPips <= 0)
				{
					_TookDamageAndDied(dmgObject.attacker);
				}
				else if (num7 && IsGoodGuy)
				{
					FModSounds.Instance.PlayOneShot(FModEvents.ChracterKnockedDown);
					ApplyRandomInjuryToBodyPart(force1TierIncrement: false);
					PartyManager.Instance.AlterRelationshipForEntireParty(this, RelationshipAlteringEvent.PLAYER_KNOCKED_OUT);
					SystemsManager.Instance.StartChildCoroutine(_allyKnockedDownEvent());
					EventManager.Instance.TriggerCharacterKnockedOutEvent(this);
				}
			}
			else
			{
				SetAnimBool("IsKnockedDown", IsGoodGuy && baseValue2 <= 0f, ignoreCurCharacterCheck: false);
				if (IsGoodGuy)
				{
					if (baseValue2 > 0f && GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) < 0.5f)
					{
						EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.LOW_HEALTH, this);
						DynamicDialogueManager.Instance.PlayDialogue();
					}
					if (flag)
					{
						EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_IS_CRIT, this);
						DynamicDialogueManager.Instance.PlayDialogue();
					}
				}
				if (dmgObject.showTakeDamageAnim)
				{
					SetTriggerAnim("TakeDamage", ignoreCurCharacterCheck);
				}
				EventManager.Instance.TriggerOnTakeDamageAndSurvived(this);
			}
			if (baseSkill != null && !baseSkill.HandleTargetTakingDamageSoundOverride)
			{
				PlayTakeDamageSound();
			}
			if (IsGoodGuy)
			{
				// Injury chance in percent for allies, used only when HP was below half before the
				// hit. A crit starts at 60, Frail adds 10 and the INJURY_PRONE time mod adds 20.
				// Otherwise the base is 0 with smaller trait and mod additions, plus 1 or 2 for
				// existing injuries. A Frail crit scores 70, which passes Range(0, 100) ≤ 70 in 71
				// cases of 100.
				float num8 = (flag ? 60 : 0);
				if (HasTrait(CharacterTrait.Frail))
				{
					num8 += (flag ? 10f : 2.5f);
				}
				if (TioDungeons.Instance.MapManager.DungeonTime.HasTimeMod(TimePartyModEnum.INJURY_PRONE))
				{
					num8 += (flag ? 20 : 1);
				}
				if (GetInjuries().Count > 0)
				{
					num8 += (IsBandaged ? 1 : 2);
				}
				if (curStatPercent >= 0.5f)
				{
					num8 = 0f;
				}
				if (InjuriesManager.Instance.InjuriesEnabled && num8 > 0f && UnityEngine.Random.Range(0, 100) <= Utility.RoundToInt(num8))
				{
					// A successful injury roll becomes a laceration in LacerationChance of cases,
					// otherwise an injury at a random part that goes up at least one tier.
					if (UnityEngine.Random.Range(0, 100) <= Utility.RoundToInt(InjuriesManager.Instance.LacerationChance * 100f))
					{
						ApplyLacerationToRandomBodyPart();
					}
					else
					{
						ApplyRandomInjuryToBodyPart(force1TierIncrement: true);
					}
				}
				int num9 = Utility.RoundToInt(num);
				AddStatusText(num9.ToString(), StatusEffectType.DMG_TXT, damageType);
			}
			else
			{
				int num10 = Utility.RoundToInt(num);
				AddStatusText(num10.ToString(), StatusEffectType.DMG_TXT, damageType);
			}
			if (baseSkill != null)
			{
				baseSkill.InformFinalDamageAmountDealt(this, num);
			}
		}
		if (flag3)
		{
			CombatEngineTIO.Instance.GoToNextTurn(this, 0);
		}
		CombatEngineTIO.Instance.RefreshTargetUI();
	}

	/// <summary>
	/// Waits one frame so the dialogue only plays if the character is still alive after the
	/// knockdown has resolved.
	/// </summary>
	private IEnumerator _allyKnockedDownEvent()
	{
		yield return null;
		if (IsAlive)
		{
			EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_KNOCKED_OUT, this);
			DynamicDialogueManager.Instance.PlayDialogue();
		}
	}

	/// <summary>
	/// A death save cancels the death. Otherwise it decides whether the death is violent: Savage
	/// attackers always cause one, and others do when Range(0, 100) &lt; attacker STR plus a
	/// console bonus, so STR 15 gives 15%. It then runs _OnDeath and credits the kill.
	/// </summary>
	private void _TookDamageAndDied(BaseClass attacker)
	{
		if (CheckForDeathSave())
		{
			return;
		}
		if (!ShowViolentDeath && CanShowViolentDeath && attacker != null)
		{
			if (attacker.HasTrait(CharacterTrait.Savage))
			{
				ShowViolentDeath = true;
			}
			else
			{
				ShowViolentDeath = (float)UnityEngine.Random.Range(0, 100) < attacker.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR) + ConsoleInitializer.AdditionalViolentDeathChanceVar;
			}
		}
		if (CanBleed && !ShowViolentDeath)
		{
			CombatEngineTIO.Instance.ShowDeathBloodSpray(StageObject);
		}
		_OnDeath();
		if (attacker != null)
		{
			attacker.AddToKillCount(this);
			Debug.LogWarning("Made a killing blow but we need to reimplement spirit distribution for neighbor cells maybe?");
			CombatEngineTIO.Instance.GenerateSpirit(attacker, SpiritChangeAction.MADE_KILLING_BLOW);
		}
	}

	public virtual void OnDamageDealt(int totalDamageTaken, BaseClass target, BaseSkill abilityUsed)
	{
		// Adds to the lifetime damage total used for stats.
		TotalDamageDealt += Utility.RoundToInt(totalDamageTaken);
	}

	public virtual bool CheckForDeathSave()
	{
		return false;
	}

	/// <summary>
	/// Age bonus of 0–5 for a core stat based on distance from that stat's peak age: DEX 25, STR
	/// 30, CON 35, CHA 40, INT 45, WIS 50. Within the width (2, or 5 with a trait) gives 5, then 4
	/// within two more years, 3 within four, 1 within six, and 0 beyond. DEX at age 29 is 4 years
	/// off, giving 4.
	/// </summary>
	public int GetStatAgeOffset(CharacterEnums.CharacterStats stat)
	{
		float a = CharacterInfo.GetAge();
		int result = 0;
		float num = 0f;
		float num2 = 2f;
		switch (stat)
		{
		case CharacterEnums.CharacterStats.CHA:
			num = 40f;
			num2 = (HasTrait(CharacterTrait.SharpMinded) ? 5 : 2);
			break;
		case CharacterEnums.CharacterStats.CON:
			num = 35f;
			num2 = (HasTrait(CharacterTrait.FitnessFreak) ? 5 : 2);
			break;
		case CharacterEnums.CharacterStats.DEX:
			num = 25f;
			num2 = (HasTrait(CharacterTrait.FitnessFreak) ? 5 : 2);
			break;
		case CharacterEnums.CharacterStats.INT:
			num = 45f;
			num2 = (HasTrait(CharacterTrait.SharpMinded) ? 5 : 2);
			break;
		case CharacterEnums.CharacterStats.STR:
			num = 30f;
			num2 = (HasTrait(CharacterTrait.FitnessFreak) ? 5 : 2);
			break;
		case CharacterEnums.CharacterStats.WIS:
			num = 50f;
			num2 = (HasTrait(CharacterTrait.SharpMinded) ? 5 : 2);
			break;
		}
		float num3 = Mathf.Abs(num - a);
		// FlashInThePan treats every age at or past the peak as distance 0.
		if (HasTrait(CharacterTrait.FlashInThePan) && a >= num)
		{
			num3 = 0f;
		}
		if (HasTrait(CharacterTrait.UnhealthyLifestyle))
		{
			// UnhealthyLifestyle shrinks the width to -2 without other traits, so even distance 0
			// only reaches the second bracket and scores 4.
			num2 -= 4f;
		}
		if (num3 <= num2)
		{
			result = 5;
		}
		else if (num3 <= num2 + 2f)
		{
			result = 4;
		}
		else if (num3 <= num2 + 4f)
		{
			result = 3;
		}
		else if (num3 <= num2 + 6f)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// True whenever base HP is zero or below, which includes dead characters as well as downed
	/// ones.
	/// </summary>
	public bool IsKnockedDown
	{
		get
		{
			if (!(GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue > 0f))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Worsens an injury that is not yet at its maximum tier in Range(0, 100) ≤ 75, so 76 cases in
	/// 100, when not bandaged and one exists; otherwise it picks a random body part. The returned
	/// status records the character and the part.
	/// </summary>
	public RecentInjuryStatus ApplyRandomInjuryToBodyPart(bool force1TierIncrement = false)
	{
		IList<BodyPartInjuryTier> injuries = GetInjuries();
		IList<BodyPartInjuryTier> list = new List<BodyPartInjuryTier>(injuries);
		for (int i = 0; i < list.Count; i++)
		{
			if (InjuriesManager.Instance.IsThisAMaxTierInjury(list[i]))
			{
				list.RemoveAt(i--);
			}
		}
		RecentInjuryStatus recentInjuryStatus = new RecentInjuryStatus
		{
			Character = this
		};
		if (!IsBandaged && list.Count > 0 && UnityEngine.Random.Range(0, 100) <= 75)
		{
			BodyPartInjuryTier bodyPartInjuryTier = list[UnityEngine.Random.Range(0, list.Count)];
			recentInjuryStatus.Part = bodyPartInjuryTier.TypeEnum;
			Debug.Log(bodyPartInjuryTier.TypeEnum + " injury has been made worse!");
		}
		// The check treats TOTAL as "no part picked yet".
		if (recentInjuryStatus.Part == BodyPartLocationEnum.TOTAL)
		{
			recentInjuryStatus.Part = InjuriesManager.Instance.GetRandomLocation(this);
		}
		ApplyInjuryToBodyPart(recentInjuryStatus.Part, force1TierIncrement);
		return recentInjuryStatus;
	}

	/// <summary>
	/// Turns a random body category into the matching laceration part and applies it without
	/// forcing a tier step.
	/// </summary>
	public RecentInjuryStatus ApplyLacerationToRandomBodyPart()
	{
		RecentInjuryStatus recentInjuryStatus = new RecentInjuryStatus();
		recentInjuryStatus.Character = this;
		switch (InjuriesManager.Instance.GetRandomCategory(this))
		{
		case BodyPartCategoryEnum.Head:
			recentInjuryStatus.Part = BodyPartLocationEnum.HeadLaceration;
			break;
		case BodyPartCategoryEnum.MidSection:
			recentInjuryStatus.Part = BodyPartLocationEnum.MidSectionLaceration;
			break;
		case BodyPartCategoryEnum.LeftArm:
			recentInjuryStatus.Part = BodyPartLocationEnum.LeftArmLaceration;
			break;
		case BodyPartCategoryEnum.RightArm:
			recentInjuryStatus.Part = BodyPartLocationEnum.RightArmLaceration;
			break;
		case BodyPartCategoryEnum.LeftLeg:
			recentInjuryStatus.Part = BodyPartLocationEnum.LeftLegLaceration;
			break;
		case BodyPartCategoryEnum.RightLeg:
			recentInjuryStatus.Part = BodyPartLocationEnum.RightLegLaceration;
			break;
		}
		ApplyInjuryToBodyPart(recentInjuryStatus.Part, force1TierIncrement: false);
		return recentInjuryStatus;
	}

	public virtual void PlayTakeDamageSound()
	{
		if (VoicePack != null && VoicePack.OnTakeDamage != FModEvents.Count)
		{
			FModSounds.Instance.PlayOneShot(VoicePack.OnTakeDamage);
		}
	}

	/// <summary>
	/// FModEvents.Count marks an unassigned sound, so nothing plays for it.
	/// </summary>
	public virtual void PlayChannelingAbilityAudio(int channelAnimNum)
	{
		switch (channelAnimNum)
		{
		case 0:
			if (ChannelingAudio0 != FModEvents.Count)
			{
				FModSounds.Instance.PlayOneShot(ChannelingAudio0);
			}
			break;
		case 1:
			if (ChannelingAudio1 != FModEvents.Count)
			{
				FModSounds.Instance.PlayOneShot(ChannelingAudio1);
			}
			break;
		}
	}

	/// <summary>
	/// Null when there is no stage object, so every animation helper quietly does nothing outside
	/// the stage.
	/// </summary>
	protected Animator GetAnimator()
	{
		if (StageObject != null)
		{
			return StageObject.GetAnimator();
		}
		return null;
	}

	public void SetAnimBool(string anim, bool val, bool ignoreCurCharacterCheck = false)
	{
		SetAnimBool(anim, val, forceBool: false, ignoreCurCharacterCheck);
	}

	/// <summary>
	/// The animator change is deferred through a coroutine, while for allies the "IsKnockedDown"
	/// flag mirrors into the DOWNED debuff immediately, before the animation applies.
	/// </summary>
	public void SetAnimBool(string anim, bool val, bool forceBool, bool ignoreCurCharacterCheck)
	{
		SystemsManager.Instance.StartChildCoroutine(_setAnimBool(anim, val, forceBool, ignoreCurCharacterCheck));
		if (!(anim == "IsKnockedDown") || !IsGoodGuy)
		{
			return;
		}
		if (val)
		{
			if (!HasDebuff(ResistType.DOWNED))
			{
				AddDebuff(new DebuffDowned(this, null, 9999));
			}
		}
		else
		{
			RemoveDebuffByType(ResistType.DOWNED);
		}
	}

	/// <summary>
	/// Holds the change while it is this character's turn and an ability is still animating,
	/// polling every 0.1 s. Leaving the world state 0, an attack of opportunity in progress, death
	/// or the ignore flag all end the wait. The bool is set only on a living character unless
	/// forceBool is true.
	/// </summary>
	private IEnumerator _setAnimBool(string anim, bool val, bool forceBool, bool ignoreCurCharacterCheck)
	{
		for (BaseClass curCharactersTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurnIfInCombat(); curCharactersTurn == this && CombatEngineTIO.Instance.AbilityIsAnimating && !ignoreCurCharacterCheck && curCharactersTurn.IsAlive && !BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS; curCharactersTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurnIfInCombat())
		{
			if ((int)GameSceneManager.Instance.CurrentWorldState != 0)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		if (IsAlive || forceBool)
		{
			Animator animator = GetAnimator();
			if (animator != null)
			{
				animator.SetBool(anim, val);
			}
		}
	}

	public void SetAnimFloat(string anim, float val)
	{
		if (IsAlive)
		{
			Animator animator = GetAnimator();
			if (animator != null)
			{
				animator.SetFloat(anim, val);
			}
		}
	}

	public void PlayAnim(string anim)
	{
		SystemsManager.Instance.StartChildCoroutine(_playAnim(anim));
	}

	/// <summary>
	/// Same wait as _setAnimBool but without an ignore flag, then plays the state if an animator
	/// exists.
	/// </summary>
	private IEnumerator _playAnim(string anim)
	{
		for (BaseClass curCharactersTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurnIfInCombat(); curCharactersTurn == this && CombatEngineTIO.Instance.AbilityIsAnimating && curCharactersTurn.IsAlive && !BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS; curCharactersTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurnIfInCombat())
		{
			if ((int)GameSceneManager.Instance.CurrentWorldState != 0)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		Animator animator = GetAnimator();
		if (animator != null)
		{
			animator.Play(anim);
		}
	}

	/// <summary>
	/// Read from the animator, so a character without a stage object never counts as channeling.
	/// </summary>
	public bool IsChanneling()
	{
		Animator animator = GetAnimator();
		if (animator != null)
		{
			if (!animator.GetBool("Channel0"))
			{
				return animator.GetBool("Channel1");
			}
			return true;
		}
		return false;
	}

	public void SetTriggerAnim(string trigger)
	{
		SetTriggerAnim(trigger, ignoreCurCharacterCheck: false);
	}

	public void SetTriggerAnim(string trigger, bool ignoreCurCharacterCheck)
	{
		SystemsManager.Instance.StartChildCoroutine(_setTriggerAnim(trigger, ignoreCurCharacterCheck));
	}

	/// <summary>
	/// After the same wait, dead characters accept only death triggers. Enemies ignore turn-over
	/// and ready triggers, and channeling allies ignore the ready trigger. The previous trigger is
	/// reset before the new one fires.
	/// </summary>
	private IEnumerator _setTriggerAnim(string trigger, bool ignoreCurCharacterCheck)
	{
		for (BaseClass curCharactersTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurnIfInCombat(); curCharactersTurn == this && CombatEngineTIO.Instance.AbilityIsAnimating && !ignoreCurCharacterCheck && curCharactersTurn.IsAlive && !BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS; curCharactersTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurnIfInCombat())
		{
			if ((int)GameSceneManager.Instance.CurrentWorldState != 0)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		if (!IsAlive && !(trigger == "IsDead") && !trigger.StartsWith("ViolentDeath"))
		{
			yield break;
		}
		Animator animator = GetAnimator();
		if (!(animator != null))
		{
			yield break;
		}
		if (!IsGoodGuy && (trigger == "CombatTurnOver" || trigger == "CombatReady"))
		{
			yield break;
		}
		if (IsGoodGuy && trigger == "CombatReady" && (animator.GetBool("Channel0") || animator.GetBool("Channel1")))
		{
			yield break;
		}
		if (mHackLastTrigger != null)
		{
			animator.ResetTrigger(mHackLastTrigger);
		}
		animator.SetTrigger(trigger);
		mHackLastTrigger = trigger;
	}

	public virtual void OnTeleport()
	{
	}

	public virtual float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		return 1f;
	}

	/// <summary>
	/// Adds hate only to an existing entry for the attacker; an attacker not in the list is
	/// ignored.
	/// </summary>
	public void AddHate(float hateToAdd, BaseClass attacker, bool isTempHate = false)
	{
		foreach (EnemyHateObject mEnemyHate in mEnemyHateList)
		{
			if (mEnemyHate.Character.UNIQUE_ID == attacker.UNIQUE_ID)
			{
				if (isTempHate)
				{
					mEnemyHate.TempHate += hateToAdd;
				}
				else
				{
					mEnemyHate.CurrentHate += hateToAdd;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Debug death: forces HP negative, runs death handling and logs if the character still counts
	/// as alive.
	/// </summary>
	public void DEBUG_ON_DEATH()
	{
		GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -999f;
		_OnDeath();
		if (IsAlive)
		{
			Debug.Log("We died but arent dead what");
		}
	}

	public void ForceDeath()
	{
		_OnDeath();
	}

	public void ApplyBurnToTarget(int stacksToAdd)
	{
		ApplyBurnToTarget(2, stacksToAdd, null);
	}

	/// <summary>
	/// Wet targets and those with a class immunity to BURN resist. Otherwise a new burn carries the
	/// old stack count plus the new stacks (3 + 2 = 5), and AddDebuff's same-name merge decides
	/// which instance remains.
	/// </summary>
	public void ApplyBurnToTarget(int rounds, int stacksToAdd, BaseClass bc = null)
	{
		if (CurrentDebuffs.Find((DebuffBase d) => d.Type == ResistType.WET) != null || mImmunities.Contains(ResistType.BURN))
		{
			AddStatusText("<sprite name=\"burning\"> resisted");
			return;
		}
		DebuffBase debuffBase = CurrentDebuffs.Find((DebuffBase d) => d.Type == ResistType.BURN);
		int num = ((debuffBase == null) ? 0 : debuffBase.Value);
		DebuffBurn debuffBurn = new DebuffBurn(this, bc, rounds);
		debuffBurn.Value = num + stacksToAdd;
		AddDebuff(debuffBurn);
	}

	protected virtual void DoFinalDeathAnimAndSounds()
	{
		PlayDeathSound();
	}

	/// <summary>
	/// The knockdown path only sets the animation. The death path spreads fire from a burning
	/// corpse, applies the cannibal heal and violent or plain death animations, and plays the final
	/// sounds. Both paths then shut down conditions and remove every damage focus that points at
	/// this character.
	/// </summary>
	protected void _HpHitZero(bool justKnockedDown)
	{
		if (justKnockedDown)
		{
			SetAnimBool("IsKnockedDown", val: true, ignoreCurCharacterCheck: false);
		}
		else
		{
			bool flag = false;
			if (HasDebuff(ResistType.BURN) && StageObject != null && StageObject.Cell != null)
			{
				StageObject.Cell.ApplyFireToCell(HexDirection.LEFT, 8);
			}
			SetAnimBool("IsKnockedDown", val: false, forceBool: true, ignoreCurCharacterCheck: false);
			if (ShowViolentDeath)
			{
				// Living party members with Cannibal standing next to the body heal 50 when the
				// death is violent.
				foreach (BaseClass item in PartyManager.Instance.GetCurrentAliveParty(getAll: false, alsoGetTempMembers: true))
				{
					if (item.HasTrait(CharacterTrait.Cannibal) && item.StageObject.Cell.GetValidCellNeighbours().Contains(StageObject.Cell))
					{
						Debug.Log("Cannibal effect happened!");
						item.AddStatusText("Cannibal!");
						item.HealSelf(50, showHealEffect: true);
						IList<BaseClass> adjacentAllies = PartyManager.Instance.GetAdjacentAllies(item);
						foreach (BaseClass item2 in adjacentAllies)
						{
							item2.AlterRelationship(item2.uniqueId, RelationshipAlteringEvent.WITNESSED_CANNIBAL);
						}
					}
				}
				if (AllowDeathAnim)
				{
					if (GlobalPrefabs.Instance.SystemOptions.ViolentDeaths)
					{
						if (StageObject.Cell != null)
						{
							foreach (Cell validCellNeighboursWithUnit in StageObject.Cell.GetValidCellNeighboursWithUnits())
							{
								validCellNeighboursWithUnit.Unit.DoBloodSplatterEffects();
							}
						}
						SetTriggerAnim("ViolentDeath");
					}
					else
					{
						SetTriggerAnim("IsDead");
					}
				}
			}
			else if (AllowDeathAnim)
			{
				SetTriggerAnim("IsDead");
			}
			if (!flag)
			{
				DoFinalDeathAnimAndSounds();
			}
		}
		for (int i = 0; i < mSkills.Count; i++)
		{
			mSkills[i].OnCasterDeath();
		}
		// Shutdown runs over copies so that a shutdown which touches the original lists cannot
		// break the loops; the lists are cleared at the end.
		List<DebuffBase> list = new List<DebuffBase>(mDebuffs);
		for (int j = 0; j < list.Count; j++)
		{
			list[j].Shutdown();
		}
		List<DamageBooster> list2 = new List<DamageBooster>(mDamageBoosters);
		for (int k = 0; k < list2.Count; k++)
		{
			list2[k].Shutdown();
		}
		List<OnDamageMod> list3 = new List<OnDamageMod>(mOnDamageMods);
		for (int l = 0; l < list3.Count; l++)
		{
			list3[l].Shutdown();
		}
		foreach (BaseClass characters in CombatEngineTIO.Instance.GetCharacters())
		{
			List<DamageFocus> list4 = characters.GetDamageFocuses();
			for (int m = 0; m < list4.Count; m++)
			{
				if (list4[m].Character.UNIQUE_ID == UNIQUE_ID)
				{
					list4.RemoveAt(m--);
				}
			}
		}
		mDamageFocuses.Clear();
		mDebuffs.Clear();
		mDamageBoosters.Clear();
		mOnDamageMods.Clear();
	}

	public virtual void PlayDeathSound()
	{
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.DeathSplatter);
		}
		if (DeathCry != FModEvents.Count)
		{
			FModSounds.Instance.PlayOneShot(DeathCry);
		}
	}

	/// <summary>
	/// Removes gear from the five slots; with breakGear each item's durability is set to zero
	/// before it is taken off.
	/// </summary>
	public void UnequipItems(bool breakGear)
	{
		Item equippedItem = GetEquippedItem(ItemType.Accessory);
		if (equippedItem != null)
		{
			if (breakGear)
			{
				(equippedItem as Equipment).ForceZeroDurability();
			}
			UnequpItem(equippedItem);
		}
		equippedItem = GetEquippedItem(ItemType.Armor);
		if (equippedItem != null)
		{
			if (breakGear)
			{
				(equippedItem as Equipment).ForceZeroDurability();
			}
			UnequpItem(equippedItem);
		}
		equippedItem = GetEquippedItem(ItemType.Head);
		if (equippedItem != null)
		{
			if (breakGear)
			{
				(equippedItem as Equipment).ForceZeroDurability();
			}
			UnequpItem(equippedItem);
		}
		equippedItem = GetEquippedItem(ItemType.Weapon);
		if (equippedItem != null)
		{
			if (breakGear)
			{
				(equippedItem as Equipment).ForceZeroDurability();
			}
			UnequpItem(equippedItem);
		}
		equippedItem = GetEquippedItem(ItemType.OffHand);
		if (equippedItem != null)
		{
			if (breakGear)
			{
				(equippedItem as Equipment).ForceZeroDurability();
			}
			UnequpItem(equippedItem);
		}
	}

	/// <summary>
	/// Handles death once; a second call returns at once because IsDead is set. It breaks the gear,
	/// zeroes HP and pips, and on the stage plays the death, removes the unit and passes the turn
	/// if it was this character's. Allies are then killed in the guild records, and the died event
	/// is sent with the cell, which stays null off stage.
	/// </summary>
	protected virtual void _OnDeath()
	{
		if (IsDead)
		{
			return;
		}
		GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 0f;
		Cell cell = null;
		UnequipItems(breakGear: true);
		IsDead = true;
		CurrentBleedOutPips = 0;
		if (IsGoodGuy)
		{
			GuildManager.Instance.AddHistoricalEvent(CharacterInfo.FirstLastName + " died.");
		}
		if ((int)GameSceneManager.Instance.CurrentWorldState == 0 && mStageObject != null)
		{
			CombatEngineTIO.WaitingOnDeathAnim = true;
			cell = StageObject.Cell;
			_HpHitZero(justKnockedDown: false);
			RemoveSelfFromStage();
			if (CombatEngineTIO.Instance.GetCurrentCharactersTurn().UNIQUE_ID == UNIQUE_ID)
			{
				CombatEngineTIO.Instance.GoToNextTurn(this, 0);
			}
		}
		if (IsGoodGuy)
		{
			GuildManager.Instance.KillCharacter(this);
			if (!SystemsManager.Instance.JustHitGameOver && !GuildManager.Instance.AddToRecentlyMurdered(this))
			{
				EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_DIES, this);
			}
		}
		else
		{
			GetHpBarOverlay()?.OnDeath();
			EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENEMY_DIES, this);
		}
		Debug.Log("Character just died, fire event to let listeners know");
		if (!SystemsManager.Instance.JustHitGameOver)
		{
			EventManager.Instance.TriggerCharacterDiedEvent(this, cell);
		}
	}

	/// <summary>
	/// Destroys the unit, informs the combat engine, and gives spirit to the party for an ally's
	/// death or counts the enemy kill.
	/// </summary>
	private void RemoveSelfFromStage()
	{
		Debug.Log("BaseClass::RemoveSelfFromStage() - Removed " + ClassName + " from the stage");
		StageObject.HideTurnIndicator();
		if (CombatEngineTIO.Instance != null)
		{
			StageObject.CharacterUnit.OnDestroyed();
			CombatEngineTIO.Instance.OnCharactersDeath(this);
			if (IsGoodGuy)
			{
				PartyManager.Instance.AllGenerateSpirit(SpiritGenAmounts.Instance.GetSpiritFromAction(SpiritChangeAction.DEATH));
				DeathDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			}
			else
			{
				PartyManager.Instance.EnemyKilled(this as BaseEnemy);
			}
		}
	}

	/// <summary>
	/// In a dungeon means a stage object exists and still has its GameObject.
	/// </summary>
	public bool AreWeInADungeon()
	{
		if (StageObject != null)
		{
			return StageObject.GetStageObject() != null;
		}
		return false;
	}

	/// <summary>
	/// Bandaging stops every bleed; the effect prefab appears only in active combat.
	/// </summary>
	public void ApplyBandage(bool playAnim = true)
	{
		IsBandaged = true;
		RemoveDebuffByType(ResistType.BLEED);
		if (CombatEngineTIO.Instance.IsCombatActive && playAnim)
		{
			GameObject original = Loader.Instance.LoadAsset("Prefabs/Combat/GeneralEffects/Bandages/Bandages.prefab");
			UnityEngine.Object.Instantiate(original, Vector3.zero, Quaternion.identity).transform.position = StageObject.GetCenterOfCharacterWorldPos();
		}
	}

	/// <summary>
	/// Stops channeling, interrupts every skill and removes the listed conditions; with no list,
	/// taunt, stun, charm, sleep, freeze and fear are removed, and an empty list removes none.
	/// </summary>
	public virtual void InterruptCasting(List<ResistType> conditionsToRemove = null)
	{
		if (conditionsToRemove == null)
		{
			conditionsToRemove = new List<ResistType>
			{
				ResistType.TAUNT,
				ResistType.STUN,
				ResistType.CHARM,
				ResistType.SLEEP,
				ResistType.FREEZE,
				ResistType.FEAR
			};
		}
		SetAnimBool("Channel0", val: false, ignoreCurCharacterCheck: true);
		SetAnimBool("Channel1", val: false, ignoreCurCharacterCheck: true);
		foreach (BaseSkill mSkill in mSkills)
		{
			mSkill.InterruptCasting();
		}
		for (int i = 0; i < conditionsToRemove.Count; i++)
		{
			RemoveDebuffByType(conditionsToRemove[i]);
		}
		CombatEngineTIO.Instance.CharacterIsInterrupted(this);
	}

	/// <summary>
	/// Records the heal amount in mission stats as returned by HealSelf, after its reductions.
	/// </summary>
	public void CastHeal(BaseClass bc, int amount)
	{
		int num = bc.HealSelf(amount);
		LastDungeonStats.HealedCharacter(num, bc);
	}

	public int HealSelf(int hpAmount)
	{
		return HealSelf(hpAmount, showHealEffect: true);
	}

	/// <summary>
	/// Each IncomingHealsReduced injury removes its share in turn, then the result is scaled by
	/// FOCUS/100. A heal of 100 with two 0.25 reductions gives 75 then 57; FOCUS 80 makes it 46.
	/// Healing a downed ally above zero revives them. The scaled amount is returned even if HP was
	/// capped.
	/// </summary>
	public virtual int HealSelf(int hpAmount, bool showHealEffect)
	{
		foreach (InjuryEffectReasonObject item in InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[1] { InjuryEffectEnum.IncomingHealsReduced }, this))
		{
			int num = (int)((float)hpAmount * item.InjuryEffect.Amount);
			hpAmount = Mathf.Max(0, hpAmount - num);
		}
		hpAmount = Utility.RoundToInt((float)hpAmount * (float)GetCurrentSubStat(CharacterEnums.CharacterSubStats.FOCUS) * 0.01f);
		float baseValue = GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;
		if (baseValue <= 0f && baseValue + (float)hpAmount > 0f)
		{
			CombatEngineTIO.Instance.GenerateSpirit(this, SpiritChangeAction.REGAIN_CONSCIOUSNESS);
			SetAnimBool("IsKnockedDown", val: false, ignoreCurCharacterCheck: true);
		}
		ModifyHP(hpAmount, canDie: false);
		if (CombatEngineTIO.Instance.IsCombatActive && showHealEffect)
		{
			AddStatusText(Utility.HealIcon + hpAmount + " hp");
			GameObject original = Loader.Instance.LoadAsset("Prefabs/UI/Combat/HealEffect.prefab");
			UnityEngine.Object.Instantiate(original, Vector3.zero, Quaternion.identity).transform.position = StageObject.GetCenterOfCharacterWorldPos();
		}
		CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
		return hpAmount;
	}

	/// <summary>
	/// The stage object is deactivated, not destroyed; the linked extra objects are destroyed and
	/// the list replaced.
	/// </summary>
	public void DestroyStageObject()
	{
		if (StageObject != null)
		{
			StageObject.gameObject.SetActive(value: false);
		}
		for (int num = 0; num < DestroyWhenStageObjDestroyed.Count; num++)
		{
			UnityEngine.Object.Destroy(DestroyWhenStageObjDestroyed[num].gameObject);
		}
		DestroyWhenStageObjDestroyed = new List<GameObject>();
	}

	public virtual void ShutdownStageObjects()
	{
	}

	/// <summary>
	/// Starts treatment on every injury; the part argument is not used.
	/// </summary>
	public void BeginInjuryTreatment(BodyPartLocationEnum part = default)
	{
		for (int i = 0; i < mInjuryList.Count; i++)
		{
			mInjuryList[i].BeginTreatment();
		}
	}

	public float CostToTreatInjuries()
	{
		return CostToTreatInjuries(0f);
	}

	/// <summary>
	/// Two gold per day still to heal, less the discount, times the regional infirmary modifier:
	/// injuries of 5 and 3 days with a 0.25 discount give 16 × 0.75 = 12 before that modifier.
	/// </summary>
	public int CostToTreatInjuries(float discount)
	{
		float num = 0f;
		for (int i = 0; i < mInjuryList.Count; i++)
		{
			num += (float)(mInjuryList[i].DaysToHeal * 2);
		}
		return Utility.RoundToInt(num * (1f - discount) * GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum.InfirmaryCostChange));
	}

	public int GetTotalInjuryRecoveryTime(InjuryStatus statusOfInjuriesToCount)
	{
		int num = 0;
		for (int i = 0; i < mInjuryList.Count; i++)
		{
			if (mInjuryList[i].Status == statusOfInjuriesToCount)
			{
				num += mInjuryList[i].DaysToHeal;
			}
		}
		return num;
	}

	/// <summary>
	/// Pays the sign-on bonus from guild gold before the new contract takes effect.
	/// </summary>
	public void AcceptNewContract(CharacterContract contract)
	{
		GuildManager.Instance.ModifyGold(-contract.SignOnBonus, GuildManager.GoldOriginType.SalaryBonusCosts);
		Contract = contract;
	}

	/// <summary>
	/// Takes all gear off without breaking it and stamps the retirement state and date.
	/// </summary>
	public void LeaveGuild(RetiredState state)
	{
		UnequipItems(breakGear: false);
		RetiredState = state;
		RetireDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		WorldInfo.Instance.RefreshUiInfo();
	}

	/// <summary>
	/// Runs one day: heals or worsens injuries, expires traits, reduces fatigue and applies aging
	/// and the retirement and death rolls. Returns true only when the character died of old age.
	/// </summary>
	public bool AdvanceDay()
	{
		List<BodyPartLocationEnum> list = new List<BodyPartLocationEnum>();
		List<BodyPartLocationEnum> list2 = new List<BodyPartLocationEnum>();
		int currentDaySinceStartOfTime = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		bool flag = false;
		for (int i = 0; i < mInjuryList.Count; i++)
		{
			int offset = 0;
			// Only the first injury under treatment gets the extra day of healing, so one treated
			// injury speeds up per day.
			if (!flag && mInjuryList[i].Status == InjuryStatus.IS_BEING_TREATED)
			{
				offset = 1;
				flag = true;
			}
			mInjuryList[i].AdvanceDay(offset);
			if (mInjuryList[i].Status == InjuryStatus.FINISHED_HEALING)
			{
				Debug.Log(CharacterInfo.FirstLastName + "'s injury was healed : " + mInjuryList[i].InjuryLabel);
				list.Add(mInjuryList[i].TypeEnum);
			}
			else if (mInjuryList[i].Status == InjuryStatus.GETTING_WORSE)
			{
				Debug.Log(CharacterInfo.FirstLastName + "'s injury got worse : " + mInjuryList[i].InjuryLabel);
				list2.Add(mInjuryList[i].TypeEnum);
			}
		}
		// Healed and worsened injuries are handled after the loop because both change mInjuryList.
		for (int j = 0; j < list.Count; j++)
		{
			RemoveInjury(list[j]);
		}
		for (int k = 0; k < list2.Count; k++)
		{
			ApplyInjuryToBodyPart(list2[k], force1TierIncrement: true);
		}
		for (int l = 0; l < mTraits.Count; l++)
		{
			// Traits expire the day after their ExpireDate; -1 means permanent.
			if (mTraits[l].ExpireDate != -1 && currentDaySinceStartOfTime > mTraits[l].ExpireDate)
			{
				RemoveTrait(mTraits[l]);
				l--;
			}
		}
		bool flag2 = FatigueDays > 0;
		FatigueDays = Mathf.Max(0, FatigueDays - 1);
		if (FatigueDays == 0 && flag2)
		{
			OnFatigueEnded();
		}
		int age = CharacterInfo.GetAge();
		bool flag3 = CharacterInfo.IsTodayOurBirthday();
		if (age == 40 && flag3)
		{
			_EnterOldAge();
		}
		if (age >= 50)
		{
			if (age == 50 && CharacterInfo.IsTodayOurBirthday())
			{
				_EnterElderlyAge();
				EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.IS_GETTING_OLD, this);
				DynamicDialogueManager.Instance.PlayDialogue();
			}
			// The retirement roll is 0..999. The threshold is (age - (65 + bonus)) × 10 +
			// InjuryPoints, so a 70-year-old with 4 points and no traits retires on 54 of 1000
			// rolls; Lifer adds 10 to the bonus and FlashInThePan removes 15.
			int num = UnityEngine.Random.Range(0, 1000);
			if (WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCheckForRetirementDay)
			{
				int num2 = (HasTrait(CharacterTrait.Lifer) ? 10 : 0);
				if (HasTrait(CharacterTrait.FlashInThePan))
				{
					num2 -= 15;
				}
				// The next check is 30..119 days away minus age and InjuryPoints, which for older
				// characters usually lands in the past, so the check runs again the next day.
				NextCheckForRetirementDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(30, 120) - (age + InjuryPoints);
				if (num < (age - (65 + num2)) * 10 + InjuryPoints)
				{
					Debug.Log(CharacterInfo.FirstLastName + " has decided to retire");
					LeaveGuild(RetiredState.RETIRE);
					WorldInfo.Instance.StopSim();
					if (!ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_RETIREMENT))
					{
						GenPop popup = PopupManager.Instance.SpawnSimpleGenPop("Character Retirmenet", CharacterInfo.FirstLastName + " has retired at the age of " + age + ".", true);
						popup.AddOkButton(delegate
						{
							popup.Shutdown();
						});
						popup.Show();
					}
				}
			}
			if (age > 60 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCheckForDeathDay)
			{
				NextCheckForDeathDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(30, 90) - (age + InjuryPoints);
				// Past 60, death odds in percent are age - 70 + InjuryPoints/4: a 75-year-old with
				// 8 points dies on 7 of 100 rolls, while younger characters with few points get a
				// negative threshold and no chance.
				if (UnityEngine.Random.Range(0, 100) < age - 70 + (float)InjuryPoints * 0.25f)
				{
					Debug.Log(CharacterInfo.FirstLastName + " has died from old age");
					GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 0f;
					GuildManager.Instance.KillCharacter(this);
					GenPop popup2 = PopupManager.Instance.SpawnSimpleGenPop("Character Death", CharacterInfo.FirstLastName + " has died of old age at " + age + ".", true);
					popup2.AddOkButton();
					popup2.Show(true);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Ending fatigue heals by a large fixed amount with canDie false.
	/// </summary>
	public void OnFatigueEnded()
	{
		ModifyHP(999999, canDie: false);
		Debug.Log(CharacterInfo.FirstLastName + "'s fatigue has ended.");
	}

	/// <summary>
	/// Evasion times a multiplier that each block or dodge injury lowers, floored at 0, plus the
	/// one-time bonus, which is consumed by this call. EVA 20 with a bonus of 5 and a 0.3 reduction
	/// gives 25 × 0.7 = 17.5.
	/// </summary>
	public virtual float GetBlockOrDodgeValue()
	{
		List<InjuryEffectReasonObject> list = null;
		float num = 1f;
		switch (EvasionSkill)
		{
		case EvasionSkill.Block:
			list = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[1] { InjuryEffectEnum.BlockReduction }, this);
			break;
		case EvasionSkill.Dodge:
			list = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[1] { InjuryEffectEnum.DodgeReduction }, this);
			break;
		default:
			Debug.LogError("Our EvasionSkill needs to be set to block or dodge!");
			list = new List<InjuryEffectReasonObject>();
			break;
		}
		foreach (InjuryEffectReasonObject item in list)
		{
			num = Mathf.Max(0f, num - item.InjuryEffect.Amount);
		}
		float bonusDodgeValFor1Time = BonusDodgeValFor1Time;
		BonusDodgeValFor1Time = 0f;
		return ((float)GetSubStat(CharacterEnums.CharacterSubStats.EVA).CalculatedValue + bonusDodgeValFor1Time) * num;
	}

	/// <summary>
	/// Picks a weapon attack once, or the first skill, as the opportunity skill and fires it at the
	/// moving unit's cell at no spirit cost; the walk abort timer is extended by 4.
	/// </summary>
	public virtual void DoAttackOfOpportunity(BaseClass c)
	{
		if (!c.CanBeHitWithAttackOfOpportunity)
		{
			return;
		}
		if (AttackOfOpportunitySkill == null)
		{
			for (int i = 0; i < mSkills.Count; i++)
			{
				if (mSkills[i] is WeaponAttack)
				{
					AttackOfOpportunitySkill = mSkills[i];
					break;
				}
			}
			if (AttackOfOpportunitySkill == null)
			{
				AttackOfOpportunitySkill = mSkills[0];
			}
		}
		TioAiPlayer.HACK_ABORT_WALK_TIME += 4f;
		BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS = true;
		CombatEngineTIO.Instance.SetQueuedAbility(AttackOfOpportunitySkill);
		DoAbility(AttackOfOpportunitySkill.IdName, c.StageObject.Cell, costsSpirit: false);
	}

	/// <summary>
	/// Lasting hate plus this turn's temporary hate; 0 for a character not in the list.
	/// </summary>
	public float GetHateOfCharacter(BaseClass c)
	{
		EnemyHateObject enemyHateObject = mEnemyHateList.Find((EnemyHateObject e) => e.Character.UNIQUE_ID == c.UNIQUE_ID);

		if (enemyHateObject != null)
		{
			return enemyHateObject.CurrentHate + enemyHateObject.TempHate;
		}
		return 0f;
	}

	public bool HasTrait(CharacterTrait trait)
	{
		return mTraits.Find((CharacterTraitObject t) => t.TraitEnum == trait) != null;
	}

	/// <summary>
	/// True when the character has any one of the listed traits.
	/// </summary>
	public bool HasTraits(List<CharacterTrait> traits)
	{
		for (int i = 0; i < traits.Count; i++)
		{
			if (mTraits.Find((CharacterTraitObject t) => t.TraitEnum == traits[i]) != null)
			{
				return true;
			}
		}
		return false;
	}

	public List<CharacterTrait> GetTraitsWeHaveFromList(List<CharacterTrait> traits)
	{
		List<CharacterTrait> list = new List<CharacterTrait>();
		for (int i = 0; i < traits.Count; i++)
		{
			if (mTraits.Find((CharacterTraitObject t) => t.TraitEnum == traits[i]) != null)
			{
				list.Add(traits[i]);
			}
		}
		return list;
	}

	public void RecalculateMaxHP()
	{
		GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat = CalculateBaseHp();
	}

	/// <summary>
	/// HP from the core stat formula, scaled by Giant (×1.1) or Sickly (×0.9): 570 becomes 627 for
	/// a Giant.
	/// </summary>
	protected virtual int CalculateBaseHp()
	{
		float num = GetSubStatValBasedOn(CharacterEnums.CharacterSubStats.HP, 0f);
		if (HasTrait(CharacterTrait.Giant))
		{
			num *= 1.1f;
		}
		if (HasTrait(CharacterTrait.Sickly))
		{
			num *= 0.9f;
		}
		return Utility.RoundToInt(num);
	}

	public void AddTrait(CharacterTrait trait)
	{
		AddTrait(trait, -1);
	}

	/// <summary>
	/// Adds a trait that expires after the given days, or -1 for permanent. A second EyeLoss
	/// becomes Blind and a second EarLoss becomes Deaf. Conflicts are looked up for the trait as
	/// passed in, before that change. A trait already held is replaced, which refreshes its expiry.
	/// </summary>
	public void AddTrait(CharacterTrait trait, int daysToLast)
	{
		List<CharacterTrait> conflictingTraits = CharacterTraitObject.GetConflictingTraits(trait);
		if (trait == CharacterTrait.EyeLoss && HasTrait(CharacterTrait.EyeLoss) && !HasTrait(CharacterTrait.Blind))
		{
			RemoveTrait(mTraits.Find((CharacterTraitObject d) => d.TraitEnum == CharacterTrait.EyeLoss));
			trait = CharacterTrait.Blind;
		}
		if (trait == CharacterTrait.EarLoss && HasTrait(CharacterTrait.EarLoss) && !HasTrait(CharacterTrait.Deaf))
		{
			RemoveTrait(mTraits.Find((CharacterTraitObject d) => d.TraitEnum == CharacterTrait.EarLoss));
			trait = CharacterTrait.Deaf;
		}
		if (!HasTraits(conflictingTraits))
		{
			CharacterTraitObject item = new CharacterTraitObject
			{
				TraitEnum = trait,
				ExpireDate = ((daysToLast == -1) ? (-1) : (WorldInfo.Instance.CurrentDaySinceStartOfTime + daysToLast))
			};
			mTraits.RemoveAll((CharacterTraitObject d) => d.TraitEnum == trait);
			mTraits.Add(item);
		}
	}

	/// <summary>
	/// True when any injury still has days left before it worsens.
	/// </summary>
	public bool HasInjuryThatRequiresTreatment()
	{
		foreach (BodyPartInjuryTier injury in GetInjuries())
		{
			if (injury.DaysUntilInjuryWorsens > 0)
			{
				return true;
			}
		}
		return false;
	}

	public void RemoveTrait(CharacterTraitObject trait)
	{
		mTraits.Remove(trait);
	}

	/// <summary>
	/// Each rest removes qualityOfRest days of fatigue, floored at 0, and heals fully when fatigue
	/// ends.
	/// </summary>
	public void OnRestAtInn(int qualityOfRest)
	{
		bool flag = FatigueDays > 0;
		FatigueDays -= qualityOfRest;
		FatigueDays = Mathf.Max(0, FatigueDays);
		if (FatigueDays == 0 && flag)
		{
			OnFatigueEnded();
		}
	}

	/// <summary>
	/// Chosen only the first time, while the outfit index is -1: a random outfit, and skin and hair
	/// palettes taken from the chosen portrait pieces.
	/// </summary>
	public void UpdateDefaultSkin()
	{
		if (CurrentOutfitPaletteIndex == -1)
		{
			CurrentOutfitPaletteIndex = UnityEngine.Random.Range(0, StageObject.PaletteSwapper.NumOutfitPalettes);
			PortraitDataObject portraitDataObject = DynamicDataManager.Instance.PortraitCustomizationImages[PortraitFaceTypeId];
			if (portraitDataObject.Images[PortraitLayerEnum.Face].TryGetValue(PortraitCustomizations[PortraitLayerEnum.Face], out var value))
			{
				CurrentSkinPaletteIndex = value.Palette;
			}
			if (portraitDataObject.Images[PortraitLayerEnum.Hair].TryGetValue(PortraitCustomizations[PortraitLayerEnum.Hair], out value))
			{
				CurrentHairPaletteIndex = value.Palette;
			}
		}
	}

	/// <summary>
	/// Scaled by the guild upgrade and by WorkHorse, then capped at 90 days: 10 days with a 0.8
	/// upgrade and WorkHorse adds 6.
	/// </summary>
	public void AddFatigue(float daysFatigue)
	{
		daysFatigue *= GuildManager.Instance.Upgrades.GetFatigueReductionAmount();
		if (HasTrait(CharacterTrait.WorkHorse))
		{
			daysFatigue *= 0.75f;
		}
		FatigueDays += Utility.RoundToInt(daysFatigue);
		FatigueDays = Mathf.Min(90, FatigueDays);
	}

	/// <summary>
	/// Writes the character field by field. LoadData reads the same fields in exactly this order,
	/// so any change here must be mirrored there.
	/// </summary>
	public void SaveData(ES2Writer writer)
	{
		writer.Write(UNIQUE_ID.ToString());
		CharacterInfo.SaveData(writer);
		writer.Write(SpecialId);
		writer.Write(mLoyalty);
		writer.Write(CurrentTemperment);
		writer.Write(mCurrentLevel);
		writer.Write(mXP);
		writer.Write(AbilityUpgradePoints);
		writer.Write(AttributePointsAvailable);
		writer.Write(TotalDamageDealt);
		writer.Write(TotalKills);
		Gear.SaveData(writer);
		writer.Write(mRelationships.Count);
		foreach (KeyValuePair<ShortGuid, PlayerRelationship> mRelationship in mRelationships)
		{
			mRelationship.Value.SaveData(writer);
		}
		Contract.SaveData(writer);
		writer.Write(Archetype);
		writer.Write(LastDayOfMission);
		writer.Write(NextCheckForRetirementDay);
		writer.Write(NextCheckForDeathDay);
		writer.Write(ShowViolentDeath);
		writer.Write(MainDamageType);
		writer.Write(IsBandaged);
		writer.Write(RetiredState);
		writer.Write(RetireDate);
		writer.Write(mTotalBleedOut);
		writer.Write(mCurrentBleedPips);
		writer.Write(InjuryPoints);
		writer.Write(CurrentLocation);
		writer.Write(DayJoinedGuild);
		writer.Write(NumMissions);
		writer.Write(CurrentHairPaletteIndex);
		writer.Write(CurrentSkinPaletteIndex);
		writer.Write(CurrentOutfitPaletteIndex);
		writer.Write(IsDead);
		writer.Write(LastDayKnockedDown);
		writer.Write(RestingAtInfirmary);
		writer.Write(mTraits.Count);
		foreach (CharacterTraitObject mTrait in mTraits)
		{
			writer.Write(mTrait.ExpireDate);
			writer.Write(mTrait.TraitEnum);
		}
		writer.Write(mCoreStats.Count);
		foreach (CoreStatObject mCoreStat in mCoreStats)
		{
			mCoreStat.SaveData(writer);
		}
		writer.Write(mSubStats.Count);
		foreach (SubStatObject mSubStat in mSubStats)
		{
			mSubStat.SaveData(writer);
		}
		writer.Write(mInjuryList.Count);
		foreach (BodyPartInjuryTier mInjury in mInjuryList)
		{
			mInjury.SaveData(writer);
		}
		writer.Write(mTempResists.Count);
		foreach (TempResist mTempResist in mTempResists)
		{
			writer.Write(mTempResist.Type);
			writer.Write(mTempResist.TotalRounds);
			writer.Write(mTempResist.CurrentRound);
		}
		writer.Write(mTempImmunity.Count);
		foreach (TempResist item in mTempImmunity)
		{
			writer.Write(item.Type);
			writer.Write(item.TotalRounds);
			writer.Write(item.CurrentRound);
		}
		writer.Write(mTempVulnerability.Count);
		foreach (TempResist item2 in mTempVulnerability)
		{
			writer.Write(item2.Type);
			writer.Write(item2.TotalRounds);
			writer.Write(item2.CurrentRound);
		}
		writer.Write(NextAbilityCostsCharge);
		LastDungeonStats.SaveData(writer);
		writer.Write(DatesUsedOnMissions);
		writer.Write(DeathDay);
		writer.Write(FatigueDays);
		// The layer count is written so LoadData knows how many portrait entries follow.
		writer.Write(11);
		for (int i = 0; i < 11; i++)
		{
			writer.Write(PortraitCustomizations[(PortraitLayerEnum)i]);
		}
		writer.Write(PortraitFaceTypeId);
		// Player skills save in mSkills order, so the loading character must hold the same skills
		// in the same order.
		for (int j = 0; j < mSkills.Count; j++)
		{
			if (mSkills[j] is PlayerSkill)
			{
				(mSkills[j] as PlayerSkill).SaveData(writer);
			}
		}
	}

	/// <summary>
	/// Restores a character saved by SaveData, reading in the same order. Init must already have
	/// run so that the stat objects and skills exist and ClassName is set. Assigning UNIQUE_ID
	/// re-registers the character under its saved id.
	/// </summary>
	public void LoadData(ES2Reader reader)
	{
		UNIQUE_ID = new ShortGuid(reader.Read<string>());
		CharacterInfo = new StoryPerson();
		CharacterInfo.LoadData(reader);
		SpecialId = reader.ReadList<string>();
		mLoyalty = reader.Read<float>();
		CurrentTemperment = reader.Read<Temperment>();
		mCurrentLevel = reader.Read<int>();
		mXP = reader.Read<int>();
		AbilityUpgradePoints = reader.Read<int>();
		AttributePointsAvailable = reader.Read<int>();
		TotalDamageDealt = reader.Read<int>();
		TotalKills = reader.Read<int>();
		Gear = new EquippedGear();
		Gear.LoadData(reader);
		// The gear needs its owner set again after loading.
		Gear.Character = this;
		int num = reader.Read<int>();
		for (int i = 0; i < num; i++)
		{
			PlayerRelationship playerRelationship = new PlayerRelationship(null, null);
			ShortGuid key = playerRelationship.LoadData(reader);
			mRelationships[key] = playerRelationship;
		}
		Contract = new CharacterContract();
		Contract.LoadData(reader);
		Archetype = reader.Read<ClassArchetype>();
		LastDayOfMission = reader.Read<int>();
		NextCheckForRetirementDay = reader.Read<int>();
		NextCheckForDeathDay = reader.Read<int>();
		ShowViolentDeath = reader.Read<bool>();
		MainDamageType = reader.Read<ResistType>();
		IsBandaged = reader.Read<bool>();
		RetiredState = reader.Read<RetiredState>();
		RetireDate = reader.Read<int>();
		// The total goes through its setter, but the current pips are stored directly, because the
		// setter's clamp would use an injury-reduced total before the saved injuries are loaded
		// below.
		TotalBleedOutPips = reader.Read<int>();
		mCurrentBleedPips = reader.Read<int>();
		InjuryPoints = reader.Read<int>();
		CurrentLocation = reader.Read<PlayerLocation>();
		DayJoinedGuild = reader.Read<int>();
		NumMissions = reader.Read<int>();
		CurrentHairPaletteIndex = reader.Read<int>();
		CurrentSkinPaletteIndex = reader.Read<int>();
		CurrentOutfitPaletteIndex = reader.Read<int>();
		IsDead = reader.Read<bool>();
		LastDayKnockedDown = reader.Read<int>();
		RestingAtInfirmary = reader.Read<string>();
		int num2 = reader.Read<int>();
		mTraits = new List<CharacterTraitObject>();
		for (int j = 0; j < num2; j++)
		{
			CharacterTraitObject item = new CharacterTraitObject
			{
				ExpireDate = reader.Read<int>(),
				TraitEnum = reader.Read<CharacterTrait>()
			};
			mTraits.Add(item);
		}
		int num3 = reader.Read<int>();
		for (int k = 0; k < num3; k++)
		{
			mCoreStats[k].LoadData(reader);
		}
		int num4 = reader.Read<int>();
		for (int l = 0; l < num4; l++)
		{
			mSubStats[l].LoadData(reader);
		}
		CharacterConfigJson characterConfigJson = DynamicDataManager.Instance.CharacterConfig[ClassName];
		// Speed is always taken from the class config, so any saved speed is replaced.
		GetSubStat(CharacterEnums.CharacterSubStats.SPD).BaseValue = characterConfigJson.SPD;
		mInjuries = new Dictionary<BodyPartLocationEnum, BodyPartInjuryTier>();
		mInjuryList = new List<BodyPartInjuryTier>();
		int num5 = reader.Read<int>();
		for (int m = 0; m < num5; m++)
		{
			BodyPartLocationEnum bodyPartLocationEnum = reader.Read<BodyPartLocationEnum>();
			int tierIndex = reader.Read<int>();
			// Each injury is rebuilt from its body part and tier, then its saved progress is
			// loaded into it.
			BodyPartInjuryTier bodyPartInjuryTier = new BodyPartInjuryTier(InjuriesManager.Instance.GetInjuryByTierOffset(bodyPartLocationEnum, tierIndex, 0));
			bodyPartInjuryTier.LoadData(reader);
			mInjuryList.Add(bodyPartInjuryTier);
			mInjuries[bodyPartLocationEnum] = bodyPartInjuryTier;
		}
		int num6 = reader.Read<int>();
		mTempResists = new List<TempResist>();
		for (int n = 0; n < num6; n++)
		{
			// C# evaluates arguments left to right, so the type is read before the total rounds,
			// matching the write order.
			TempResist tempResist = new TempResist(reader.Read<ResistType>(), reader.Read<int>());
			tempResist.CurrentRound = reader.Read<int>();
			mTempResists.Add(tempResist);
		}
		num6 = reader.Read<int>();
		mTempImmunity = new List<TempResist>();
		for (int num7 = 0; num7 < num6; num7++)
		{
			TempResist tempResist2 = new TempResist(reader.Read<ResistType>(), reader.Read<int>());
			tempResist2.CurrentRound = reader.Read<int>();
			mTempImmunity.Add(tempResist2);
		}
		num6 = reader.Read<int>();
		mTempVulnerability = new List<TempResist>();
		for (int num8 = 0; num8 < num6; num8++)
		{
			TempResist tempResist3 = new TempResist(reader.Read<ResistType>(), reader.Read<int>());
			tempResist3.CurrentRound = reader.Read<int>();
			mTempVulnerability.Add(tempResist3);
		}
		NextAbilityCostsCharge = reader.Read<bool>();
		LastDungeonStats = new LastDungeonStats();
		LastDungeonStats.LoadData(reader);
		DatesUsedOnMissions = reader.ReadList<int>();
		DeathDay = reader.Read<int>();
		FatigueDays = reader.Read<int>();
		int num9 = reader.Read<int>();
		for (int num10 = 0; num10 < num9; num10++)
		{
			PortraitCustomizations[(PortraitLayerEnum)num10] = reader.Read<string>();
		}
		PortraitFaceTypeId = reader.Read<string>();
		// Marks the portrait as supplied so the pending LoadImages coroutine does not roll a
		// random one.
		_portraitDataSet = true;
		for (int num11 = 0; num11 < mSkills.Count; num11++)
		{
			if (mSkills[num11] is PlayerSkill)
			{
				(mSkills[num11] as PlayerSkill).LoadData(reader);
			}
		}
		// Reconciles upgrade points: points spent are the summed ranks above 1, and points earned
		// are the table entries for levels 2 up to the current level. At level 4, earned is 2 + 1
		// + 2 = 5, so 3 spent leaves 2 available; when spent is at least earned, the saved value
		// is kept.
		int num12 = 0;
		for (int num13 = 0; num13 < mSkills.Count; num13++)
		{
			if (mSkills[num13] is PlayerSkill)
			{
				PlayerSkill playerSkill = mSkills[num13] as PlayerSkill;
				num12 += playerSkill.UpgradeData.RankNumber - 1;
			}
		}
		int num14 = 0;
		for (int num15 = 2; num15 < mCurrentLevel + 1 && num15 < upgradePointsGivenPerLevel.Length; num15++)
		{
			num14 += upgradePointsGivenPerLevel[num15];
		}
		if (num12 < num14)
		{
			AbilityUpgradePoints = num14 - num12;
		}
	}
}
