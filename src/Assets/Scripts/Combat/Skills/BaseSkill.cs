/*
 * Holds the shared behaviour of a combat skill on a hex grid: its configuration, targeting, hit
 * and crit resolution, damage math, and visual and audio feedback, which subclasses extend through
 * virtual hooks. A skill is built with its caster, and PostInit then copies tuning values from the
 * ability config keyed by IdName. On use, DoSkill records the user, the target unit and the target
 * cell in fields that the later damage, effect and finish methods all read, and it may pre-roll a
 * crit for the whole action. Damage paths call CheckForBlockOrDodge before applying damage, and
 * CheckIfDone closes the action. The static attack-of-opportunity flag suppresses camera work and
 * crits, and it changes how the action ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseSkill
{
    public bool HandleTargetTakingDamageSoundOverride;
    public bool CanUseOutOfCombat;
    public InfoBarDetailEnum SkillBarInfoType;
    /// <summary>
    /// Backing field for CanOnlyTargetEmptyCell. When true, OnCellHighlight ignores occupied cells
    /// and RemoveInvalidCellsBaseOnSkill drops them.
    /// </summary>
    protected bool mCanOnlyTargetEmptyCell;
    /// <summary>
    /// Crit result rolled once in DoSkill. _CheckForCrit reuses it when CanWePreRollCrit is set,
    /// and while it is true DidWeBlockOrDodge reports a guaranteed hit.
    /// </summary>
    private bool mDidWeCritThisAction;
    private bool doEndOfRoundChannelOverLogic;
    /// <summary>
    /// Falls back to Name the first time it is read while empty, then caches that value. A later
    /// Name change, such as the translation in PostInit (which reads IdName first), does not change
    /// the config key.
    /// </summary>
    public virtual string IdName {
        get {
            if (mIdName == "") {
                mIdName = Name;
            }
            return mIdName;
        }
        protected set {
            mIdName = value;
        }
    }

    /// <summary>
    /// Set by CheckForBlockOrDodge for the most recent target and cleared by StartOfTurn.
    /// </summary>
    public bool LastAttackHit { get; set; }
    public bool PreventMovement { get; set; }
    public bool PreventMovementTemp { get; set; }

    public bool IsMovementTypeAbility { get; protected set; }
    private bool HasValidTargets { get; set; }

    public LineOfSightType RequiresLineOfSight { get; set; }

    /// <summary>
    /// Guards the hit sound so PlayHitLandedSound plays it once until DoSkill or the end of the
    /// next block/dodge check clears it.
    /// </summary>
    public bool PlayedHitLandedYet { get; protected set; }

    public bool CanWeCrit { get; set; }

    public virtual bool HasAttackPower {
        get {
            return true;
        }
    }

    /// <summary>
    /// When true, the crit is decided once in DoSkill, with a pause and camera zoom, and reused for
    /// every target. When false, each _CheckForCrit call rolls anew.
    /// </summary>
    public bool CanWePreRollCrit { get; set; }

    public virtual string OutOfCombatDescription { get { return ""; } }

    public bool ShowTargettingOnCell { get; set; }
    public bool PanToTargetOnUse { get; set; }

    public virtual bool GetIsPushAbility(Cell target) {
        return false;
    }

    public virtual bool GetIsPullAbility(Cell target) {
        return false;
    }

    public ResistType DamageType { 
        get {
			return mDamageType;
		}
    }

    public int CooldownRounds {
		get {
			return mCooldownRounds;
		}

        set {
            mCooldownRounds = value;
        }
	}

    public int BaseRange {
		get {
			return mRange;
		}
	}

    /// <summary>
    /// Returns the last recorded user. That is the constructor's character until DoSkill or
    /// StartOfTurn replaces it.
    /// </summary>
    public BaseClass Caster {
		get {
			return mLastUser;
		}
	}

    public Cell LastCellTargeted {
        get {
            return mLastCellTargetted;
        }
    }

    public bool CanBeRedirected { get; protected set; }

    public bool OnSkillHoverShowAoe { get; protected set; }

    /// <summary>
    /// Optional AI filter: when set, CheckIfCanAiTarget accepts a unit only if this returns true.
    /// </summary>
    public delegate bool AiTargetTestCallbackDelegate(BaseClass character, BaseSkill skill);
    public AiTargetTestCallbackDelegate AiTargetTestCallback;

    protected ResistType mDamageType;
    protected float mDamageStrength;
    protected ResistType mSecondaryDamageType;
    protected string mResourceSkillIcon = "";
    protected int mKnockback;
    protected bool mDamageOnKnockbackCollision;
    protected int mCooldownRounds = 0;
    protected int mRange = 1;
    protected int mMinRange;
    /// <summary>
    /// Cache for CombatEngineRef, filled on first access.
    /// </summary>
    private CombatEngineTIO mCombatRef;
    private string mIdName = "";
    protected BaseClass mLastUser;
    /// <summary>
    /// Unit on the cell passed to DoSkill, or null for an empty cell. Hit effects, the debuff
    /// damage bonus and the crit pre-roll all read it.
    /// </summary>
    protected Unit mLastTarget;
    protected Cell mLastCellTargetted;
    private bool mIsUsable = true;
    public bool AnimationPaused = false;
    protected bool IsDodgeOrBlockable = true;
    protected string mResourceSkillAnimation = "";
    /// <summary>
    /// Grows by 0.5 in each StartOfTurn and returns to 0 in DoSkill, so it tracks turns since the
    /// last use. For example, three unused turns give 1.5.
    /// </summary>
    public float DesireToUseBonus = 0f;
    /// <summary>
    /// Set to CooldownRounds by DoSkill and lowered by one in each StartOfTurn, never below zero.
    /// </summary>
    public int RoundsTillUsable = 0;
    public FModEvents OnHitLandedSound = FModEvents.Count;
    public float BaseAccuracy { get; set; }
    public FModEvents ExtraSound = FModEvents.Count;

    /// <summary>
    /// Finds the CombatEngineTIO component on the object tagged "Systems" on first access and keeps
    /// it. Most methods here go through CombatEngineTIO.Instance instead.
    /// </summary>
    protected CombatEngineTIO CombatEngineRef {
        get {
            if (mCombatRef == null) {
                mCombatRef = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();
            }
            return mCombatRef;
        }
    }

    private bool mForUseOnAlly = false;
    /// <summary>
    /// The setter also copies the value into CanTargetAlly. Set ForUseOnAlly first, then change
    /// CanTargetAlly afterwards if the two must differ, since RemoveInvalidCellsBaseOnSkill and
    /// OnCellHighlight read both.
    /// </summary>
    public bool ForUseOnAlly {
        get {
            return mForUseOnAlly;
        }
        protected set {
           mForUseOnAlly = value;
           CanTargetAlly = value;
        }
    }

    public bool CanTargetAlly { get; set; }
    public bool CanTargetSelf { get; set; }
    public bool CanTargetEmptyCell { get; set; }
    public bool RequireEmptyCellBehind { get; protected set; }

    public string Name { get; set; }
    private string mDescription = "";
    public bool IsPlayerSkill = false;

    /// <summary>
    /// The getter returns the template with placeholders filled, while the setter stores the raw
    /// template. Reading back therefore differs from what was written whenever the text contains
    /// [dmg] or [heal].
    /// </summary>
    public virtual string Description {
        get {
            return BasicDescription;
        }
        set {
            mDescription = value;
        }
    }

    /// <summary>
    /// Rebuilt on every read: "[dmg]" becomes GetTooltipDamage and "[heal]" becomes
    /// GetToolTipHealAmount. For example, "Deals [dmg]" with a tooltip damage of 42 reads "Deals
    /// 42".
    /// </summary>
    public string BasicDescription {
        get {
            string dmg = GetTooltipDamage();
            string heal = GetToolTipHealAmount();
            return mDescription.Replace("[dmg]", dmg).Replace("[heal]", heal);
        }
    }

    /// <summary>
    /// Debuff names. Each one present on the last target adds a flat 30 to GetDamageAmount through
    /// GetBonusDamageFromDebuffs.
    /// </summary>
    public List<string> BonusDamageIfDebuffExists = new List<string>();

    public virtual string ResourceSkillIcon {
        get {
            return mResourceSkillIcon;
        }
    }

    /// <summary>
    /// Returns null when no icon id is set or AbilityArt has no entry for it. PostInit sets the id
    /// from the config's UniqueId.
    /// </summary>
    public Sprite GetIconSprite() {
        if (mResourceSkillIcon == "") {
            return null;
        }
        else {
            if (DynamicDataManager.Instance.AbilityArt.TryGetValue(mResourceSkillIcon, out var art)) {
                return art.Art;
            }
        }

        return null;
    }

    public bool IsAOE { get; set; }

    public virtual bool GetIsUsable() {
        return mIsUsable;
    }

    protected SkillToolTipInfo mToolTipInfo = new SkillToolTipInfo();

    public SkillToolTipInfo ToolTipInfo {
        get {
            return mToolTipInfo;
        }
    }

    public bool TargetEntireRow { get; set; }
    public bool TargetEntireCol { get; set; }
    public SkillTypeClassification CurrentSkillTypeClassification { get; set; }
    public SourceOfDamage DamageSource { get; set; }

    public string AnimationName {
        get {
            return mResourceSkillAnimation;
        }
    }

    public bool AnimationIsBool { get; set; }

    public bool CanOnlyTargetEmptyCell {
        get {
            return mCanOnlyTargetEmptyCell;
        }

        set {
            mCanOnlyTargetEmptyCell = value;
        }
    }

    public virtual int Range {
        get { return mRange; }
    }

    public int MinRange {
        get { return mMinRange;}

        set { mMinRange = value; }
    }

    public bool AimDirectionChanged { get; set; }

    protected bool UseOnCellMouseOver { get; set;}
    /// <summary>
    /// Cells painted by the previous OnCellMouseOver pass. AreTargetsNew compares new results
    /// against this list and replaces it.
    /// </summary>
    protected List<Cell> mLastFrameTargets = new List<Cell>();

    public string ExtraToolTipInfo { get; set; }
    public bool CanBeDisabled { get; protected set; }

    /// <summary>
    /// Damage multiplier for the next hit, where 1 means full damage. CheckForBlockOrDodge resets
    /// it to 1 and sets it to 0 on an evasion unless an injury lets damage through. StartOfTurn
    /// also resets it, and EstimatePotentialDamageFromAttack applies it.
    /// </summary>
    public float NextDamageReducedByPercent = 1f;

    /// <summary>
    /// Shared by every skill. While true, DoSkill skips cell marking, camera panning and the crit
    /// pre-roll, crits cannot happen, and CheckIfDone clears the flag instead of calling
    /// AbilityFinished.
    /// </summary>
    public static bool ATTACK_OF_OPPORTUNITY_IN_PROGRESS = false;
    protected static string LOCKED_RESOURCE_ICON = "lockedAbility";
    /// <summary>
    /// Global switch checked last in _DoCritCalculationLogic; when false no crit is rolled, even
    /// after the injury lookup runs.
    /// </summary>
    public static bool IS_CRIT_ALLOWED = true;

    /// <summary>
    /// Ordered cost tiers from NONE (0) up to HIGHEST (5).
    /// </summary>
    public enum FocusCostIndex
    {
        NONE = 0,
        LOW = 1,
        MEDIUM = 2,
        HIGH = 3,
        HIGHER = 4,
        HIGHEST = 5
    }

    public bool IsCurrentlyChanneling { get; set; }
    /// <summary>
    /// Sets the defaults every skill starts from. The character becomes mLastUser, so tooltips and
    /// target filters that read the caster work before the first use. A BaseAccuracy of 0.65
    /// becomes 65 points in CalculateChanceToHit for party casters.
    /// </summary>
    public BaseSkill(BaseClass character)
    {
        this.PanToTargetOnUse = true;
        this.ShowTargettingOnCell = true;
        this.IsCurrentlyChanneling = false;
        this.PreventMovement = false;
        CanBeDisabled = true;
        IsMovementTypeAbility = false;
        AnimationIsBool = false;
        mCooldownRounds = 0;
        BaseAccuracy = .65f;
        DamageSource = SourceOfDamage.MELEE;
        IsAOE = false;
        this.CanTargetSelf = false;
        this.CanTargetEmptyCell = false;
        this.CanBeRedirected = true;
        // Set before ForUseOnAlly, whose setter then overwrites it with the same false value.
        this.CanTargetAlly = false;
        this.ForUseOnAlly = false;
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
        Name = "";
        mLastUser = character;
        CanWeCrit = true;
        this.CanWePreRollCrit = true;
        this.RequireEmptyCellBehind = false;
        this.IsPlayerSkill = false;
    }

    public virtual void OnCasterDeath() {
        
    }

    /// <summary>
    /// Call this after construction, and after a subclass sets IdName or Name, because the lookup
    /// key is IdName. Only names and descriptions starting with "tio_", in any case, are treated as
    /// localization keys; other text leaves the existing values alone. When an entry exists, damage
    /// type, strength, icon id and range always replace subclass defaults.
    /// </summary>
    public virtual void PostInit() {
        if (DynamicDataManager.Instance.CharacterAbilityConfig.ContainsKey(IdName)) {
            CharacterAbilityConfig config = DynamicDataManager.Instance.CharacterAbilityConfig[IdName];

            if (config.AbilityName.ToLowerInvariant().StartsWith("tio_")) {
                Name = I2.Loc.LocalizationManager.GetTranslation(config.AbilityName);
            }

            if (config.Description.ToLowerInvariant().StartsWith("tio_")) {
                Description = I2.Loc.LocalizationManager.GetTranslation(config.Description);
            }

            mDamageType = config.DmgType;
            mDamageStrength = config.DmgValue;
            mResourceSkillIcon = config.UniqueId;
            mRange = config.Range;
            

        }
        else if (this is PlayerSkill) {
            Debug.LogWarning(IdName + " could not be found in the CharacterAbilityConfig dictionary");
        }
    }

    public void AddBonusDamageIfDebuffExists(string debuffName) {
        BonusDamageIfDebuffExists.Add(debuffName);
    }

    /// <summary>
    /// Runs at the caster's turn start: it resets per-turn flags, ticks the cooldown and rebinds
    /// the skill to the caster. Channeling is completed here only for party members, which also
    /// flags the caster for end-of-round channel logic. The return value is FinishChanneling's
    /// result, or false when nothing was channeling.
    /// </summary>
    public virtual bool StartOfTurn(BaseClass caster)
    {
        this.PreventMovementTemp = false;
        AnimationPaused = false;
        this.LastAttackHit = false;
        bool didChannelingComplete = false;
        if (IsCurrentlyChanneling) {
            if (caster.IsGoodGuy) {
                didChannelingComplete = FinishChanneling();
                caster.doEndOfRoundChannelingLogic = true;
            }
        }

        // Cooldown example: DoSkill with CooldownRounds 2 sets this to 2. The next two calls lower
        // it to 1 and then 0, and later calls keep it at 0.
        RoundsTillUsable = Mathf.Max(0, RoundsTillUsable - 1);
        AimDirectionChanged = false;
        mLastUser = caster;
        NextDamageReducedByPercent = 1f;
        DesireToUseBonus += .5f;

        return didChannelingComplete;
    }

    /// <summary>
    /// Returns false in the base class. Channeling subclasses override it to finish their effect
    /// and report completion.
    /// </summary>
    protected virtual bool FinishChanneling() {
        return false;
    }

    /// <summary>
    /// Rolls an integer from 0 to 99 and crits when the roll is below the user's ChanceToCrit plus
    /// bonuses, all counted as percentage points. Each IncreasedChanceToBeCrit injury on the target
    /// adds its Amount times 100. Example: ChanceToCrit 10 plus one injury of 0.05 gives 15, so
    /// rolls 0–14 crit, 15 chances in 100. Skills whose animation name contains "Channel" never
    /// crit, and neither do attacks of opportunity.
    /// </summary>
    protected bool _DoCritCalculationLogic(BaseClass user, BaseClass target, float bonusCritChance = 0f) {
        if (CanWeCrit && !(this.mResourceSkillAnimation.Contains("Channel") || ATTACK_OF_OPPORTUNITY_IN_PROGRESS)) {
            float extraCritBonus = bonusCritChance;
            if (target != null) {
                List<InjuryEffectReasonObject> results = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.IncreasedChanceToBeCrit }, target);
                foreach (InjuryEffectReasonObject result in results) {
                    extraCritBonus += result.InjuryEffect.Amount * 100f;
                }
            }
            return IS_CRIT_ALLOWED && UnityEngine.Random.Range(0, 100) < (user.ChanceToCrit() + extraCritBonus);
        } else {
            return false;
        }
    }
    
    /// <summary>
    /// The target must be non-null, because the crit feedback uses it. With pre-roll enabled, this
    /// reuses the result from DoSkill, so every target of one action shares the same crit outcome.
    /// A crit fires the crit event, shows status text, grants spirit to both sides and spawns an
    /// impact at the target. Callers scale the damage themselves with GetCritDamageAmount.
    /// </summary>
    protected bool _CheckForCrit(BaseClass user, BaseClass target, float bonusCritChance = 0f) {
        bool didWeCrit = false;
        if (this.CanWePreRollCrit) {
            didWeCrit = mDidWeCritThisAction;
        } else {
            didWeCrit = _DoCritCalculationLogic(user, target, bonusCritChance);
        }

        if (didWeCrit) {
            EventManager.Instance.TriggerJustGotACritEvent(target, this);
            target.AddStatusText("", StatusEffectType.CRIT, ResistType.NONE);
            CombatEngineTIO.Instance.GenerateSpirit(user, SpiritChangeAction.GOT_A_CRITICAL_HIT);
            CombatEngineTIO.Instance.GenerateSpirit(target, SpiritChangeAction.RECEIVED_CRITICAL_HIT);
            GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/CritImpact/CritImpact.prefab"), target.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
        }
        return didWeCrit;
    }

    /// <summary>
    /// Picks the impact line from the vertical gap between the target's cell and the caster's cell.
    /// More than 20 units below gives the downward line, more than 20 above gives the upward one,
    /// and anything else gives the level line. The effect is mirrored when the caster stands right
    /// of the target. It reads mLastTarget, so it needs a unit recorded by DoSkill.
    /// </summary>
    private void _ShowLine(Vector3 pos) {
        GameObject go = null;
        if (this.mLastTarget.Cell.transform.position.y - Caster.StageObject.Cell.transform.position.y < -20) {
            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/LineDownImpact/LineDownImpact.prefab"), pos, Quaternion.identity);
        }
        else if (this.mLastTarget.Cell.transform.position.y - Caster.StageObject.Cell.transform.position.y > 20) {
            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/LineUpImpact/LineUpImpact.prefab"), pos, Quaternion.identity);
        }
        else {
            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/LineImpact/LineImpact.prefab"), pos, Quaternion.identity);
        }
        if (Caster.StageObject.transform.position.x > mLastTarget.transform.position.x) {
            go.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>
    /// Physical types get a direction line plus their own impact. The listed elemental and status
    /// types get a typed magic impact only when the skill is classified MELEE_DMG. Types not
    /// listed, or magic types on other classifications, show nothing. Nothing happens without a
    /// last target that has a class and a stage object.
    /// </summary>
    protected virtual void ShowHitEffect(ResistType type) {
        if (mLastTarget != null) {
            if (mLastTarget.CharacterClass != null) {
                if (mLastTarget.CharacterClass.StageObject != null) {
                    GameObject go = null;
                    switch (type) {
                        case ResistType.PIERCING:
                            _ShowLine(mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos());
                            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/PierceImpact/PierceImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                            break;
                        case ResistType.CRUSHING:
                            _ShowLine(mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos());
                            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/CrushingImpact/CrushingImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                            break;
                        case ResistType.SLASHING:
                            _ShowLine(mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos());
                            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/SlashImpact/SlashImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                            break;
                        case ResistType.HOLY:
                        case ResistType.DARK:
                        case ResistType.LIGHTNING:
                        case ResistType.FIRE:
                        case ResistType.FROST:
                        case ResistType.EARTH:
                        case ResistType.FORCE:
                        case ResistType.BLEED:
                        case ResistType.POISON:
                        case ResistType.CHARM:
                        case ResistType.SLEEP:
                        case ResistType.FREEZE:
                        case ResistType.BURN:
                        case ResistType.SILENCE:
                        case ResistType.BLIND:
                        case ResistType.TAUNT:
                        case ResistType.SPIRIT:
                        case ResistType.NECROTIC:
                        case ResistType.SLOW:
                        case ResistType.DECAY:
                            if (CurrentSkillTypeClassification == SkillTypeClassification.MELEE_DMG) {
                                go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/MagicImpact/MagicImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                                go.GetComponentInChildren<MagicHitEffect>().SetType(type);
                            }
                            break;
                    }
                    if (go != null) {
                        if (this.Caster.StageObject.transform.position.x > this.mLastTarget.transform.position.x) {
                            go.transform.localScale = new Vector3(-1, 1, 1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns a lightning pillar offset from the destination by (-8, 20, 5). It is tilted 270
    /// degrees about x from a forward-facing rotation. Subclasses override this for other visuals.
    /// </summary>
    protected virtual void CastEffectOnTarget(Vector3 destination) {
        GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpellEffects/LightningPillarSingle.prefab"), destination + new Vector3(-8, 20, 5), Quaternion.identity);
        Quaternion rotDir = Quaternion.LookRotation(Vector3.forward);
        rotDir *= Quaternion.Euler(270, 0, 0);
        go.transform.rotation = rotDir;
    }

    /// <summary>
    /// Spawn point and aim point are both shifted 5 along z, so the flight direction matches the
    /// line from spawn to destination. A single force of 30000 is applied along the projectile's
    /// forward axis through its Rigidbody.
    /// </summary>
    protected void FireProjectile(Vector3 spawnPos, Vector3 destination) {
        GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpellEffects/LightningProjectile.prefab"), spawnPos + new Vector3(0, 0, 5), Quaternion.identity);
        go.transform.LookAt(destination + new Vector3(0, 0, 5));
        go.GetComponent<Rigidbody>().AddForce(go.transform.forward * 30000);
    }

    /// <summary>
    /// By default heals use the damage formula, with mult as the strength.
    /// </summary>
    public virtual float GetHealAmount(BaseClass user, float mult)
    {        
        return GetDamageAmount(user, mult);
    }

    public float GetDamageAmount(BaseClass user)
    {
        return GetDamageAmount(user, mDamageStrength);
    }

    /// <summary>
    /// Raw damage is the ATK sub-stat times dmg, plus the flat debuff bonus. That is then scaled by
    /// 1 minus each matching injury (melee reduction on MELEE_DMG skills, spell reduction on
    /// SPELL_DMG skills), never going below zero. Example: ATK 20, dmg 1.5 and one listed debuff on
    /// the target give 30 + 30 = 60, and a 0.25 melee reduction on a melee skill leaves 45.
    /// Resistances, defense and crits are applied elsewhere.
    /// </summary>
    public virtual float GetDamageAmount(BaseClass user, float dmg)
    {
        float bonusDamageFromDebuffs = GetBonusDamageFromDebuffs();
        float originalAmount = (user.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK) * dmg) + bonusDamageFromDebuffs;
        List<InjuryEffectReasonObject> results = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.MeleeAttackReduction, InjuryEffectEnum.SpellsDealLessDamage }, user);
        float damageMultiplier = 1f;
        foreach (InjuryEffectReasonObject result in results) {
            if ((result.InjuryEffect.TypeEnum == InjuryEffectEnum.MeleeAttackReduction && this.CurrentSkillTypeClassification == SkillTypeClassification.MELEE_DMG) ||
                (result.InjuryEffect.TypeEnum == InjuryEffectEnum.SpellsDealLessDamage && this.CurrentSkillTypeClassification == SkillTypeClassification.SPELL_DMG)) {
                damageMultiplier -= result.InjuryEffect.Amount;
            }
        }
        return originalAmount * Mathf.Max(0f, damageMultiplier);
    }

    public virtual string GetToolTipHealAmount()
    {
        return "";
    }

    /// <summary>
    /// Uses mLastUser and the config strength, rounded to an int, so the number follows whoever
    /// used or was given the skill last. A strength of zero or less shows "N/A". The debuff bonus
    /// counts only while a last target exists.
    /// </summary>
    public virtual string GetTooltipDamage()
    {
        if (mDamageStrength > 0) {
            return Utility.RoundToInt(GetDamageAmount(mLastUser, mDamageStrength)).ToString();
        }

        return "N/A";
    }

    public virtual float BonusDamageFromUpgradesForTooltip()
    {
        return 0;
    }

    /// <summary>
    /// Adds 30 for each name in BonusDamageIfDebuffExists that matches a current debuff on the last
    /// target. A name listed twice counts twice, and a null last target gives 0.
    /// </summary>
    private float GetBonusDamageFromDebuffs() {
        float bonusDamage = 0f;
        if (this.mLastTarget != null) {
            for (int i = 0; i < this.BonusDamageIfDebuffExists.Count; i++) {
                DebuffBase db = this.mLastTarget.CharacterClass.CurrentDebuffs.Find(d => d.Name == this.BonusDamageIfDebuffExists[i]);
                if (db != null) {
                    bonusDamage += 30f;
                }
            }
        }

        return bonusDamage;
    }

    /// <summary>
    /// True when at least one cell survives GetTargettableCells for the user's stage object.
    /// </summary>
    public virtual bool CheckForValidTargets(BaseClass user) {
        List<Cell> targets = GetTargettableCells(user.StageObject);
        return targets.Count > 0;
    }

    /// <summary>
    /// Shorthand for the two-argument overload with empty text; the stored flag is what GetIsUsable
    /// returns unless a subclass overrides it.
    /// </summary>
    public void SetUsable(bool isUsable)
    {
        this.SetUsable(isUsable, "");
    }

    /// <summary>
    /// The given cell only decides the side. If it lies right of the caster by x, the arc is the
    /// caster's RIGHT, UP_RIGHT and DOWN_RIGHT neighbours; otherwise it is the LEFT ones. Missing
    /// edge neighbours are skipped, and the result is empty when the side neighbour itself is
    /// missing. The caster's current cell comes from mLastUser.
    /// </summary>
    public List<Cell> GetNeighborCellsInArc(Cell targetCell) {
        Cell casterCell = this.mLastUser.StageObject.Cell;
        List<Cell> cells = new List<Cell>();

        if (targetCell.transform.position.x > casterCell.transform.position.x)
        {
            targetCell = casterCell.GetCelInDirection((int)HexDirection.RIGHT);
        }
        else
        {
            targetCell = casterCell.GetCelInDirection((int)HexDirection.LEFT);
        }

        if (targetCell != null)
        {
            HexDirection dir = Hexagon.GetHexDirection(casterCell, targetCell);
            if (HexDirection.RIGHT == dir)
            {
                cells.Add(targetCell);
                Cell addCell = casterCell.GetCelInDirection((int)HexDirection.UP_RIGHT);                
                if (addCell != null)
                {
                    cells.Add(addCell);
                }

                addCell = casterCell.GetCelInDirection((int)HexDirection.DOWN_RIGHT);
                if (addCell != null)
                {
                    cells.Add(addCell);
                }
            }
            else if (HexDirection.LEFT == dir)
            {
                cells.Add(targetCell);

                Cell addCell = casterCell.GetCelInDirection((int)HexDirection.UP_LEFT);
                if (addCell != null)
                {
                    cells.Add(addCell);
                }

                addCell = casterCell.GetCelInDirection((int)HexDirection.DOWN_LEFT);
                if (addCell != null)
                {
                    cells.Add(addCell);
                }
            }
        }

        return cells;
    }

    /// <summary>
    /// Waits, then deals damage using the damage type and last user current at the moment it lands.
    /// </summary>
    private IEnumerator _doAttackWithDelay(Unit unit, float dmgAmount, bool crit, float delay) {
        yield return new WaitForSeconds(delay);
        unit.CharacterClass.TakeDamage(this, null, mDamageType, dmgAmount, mLastUser, crit);
    }

    /// <summary>
    /// Damage is computed once from mDamageStrength scaled by attackStrength, and each occupied
    /// cell is then resolved on its own. An evasion skips the unit, a crit swaps in
    /// GetCritDamageAmount, and the hit is scheduled after delay times the cell's index. Example:
    /// with delay 0.2 and units in cells 0 and 2, hits land at 0 s and 0.4 s, because empty cells
    /// still use up an index. Only characters that did not evade are returned, before their damage
    /// lands.
    /// </summary>
    public List<BaseClass> DoAttackAdjacentCells(float attackStrength, float delay = 0f) {
        List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
        float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
        List<BaseClass> characters = new List<BaseClass>();
        for (int i = 0; i < cells.Count; i++) {
            if (cells[i].IsTaken) {
                Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
                if (unit != null) {
                    if (!CheckForBlockOrDodge(unit.CharacterClass)) {
                        bool didWeCrit = false;
                        float unitDmgAmount = dmgAmount;
                        if (_CheckForCrit(mLastUser, unit.CharacterClass)) {
                            didWeCrit = true;
                            unitDmgAmount = GetCritDamageAmount(dmgAmount);
                        }
                        SystemsManager.Instance.StartChildCoroutine(_doAttackWithDelay(unit, unitDmgAmount, didWeCrit, delay * i));
                        characters.Add(unit.CharacterClass);
                    }
                }
                else {
                    // A taken cell with no unit holds an obstacle, which takes the obstacle damage
                    // instead.
                    DealDamageToObstacles((object)cells[i] as MyHexagon);
                }
            }

        }
        return characters;
    }

    protected virtual void OnDamageAdditional(BaseClass target, float dmgAmount, bool didWeCrit) {

    }

    public void SetUsable(bool isUsable, string extraText) {
        mIsUsable = isUsable;
    }

    /// <summary>
    /// Returns true after firing the selection event; overrides may return false.
    /// </summary>
    public virtual bool OnSelectedOnTaskBar(BaseClass user)
    {
        EventManager.Instance.TriggerAbilitySelectedOnTaskBar(this);
        return true;
    }

    public void UpdateSkillBarInfoDetails() {
        CombatEngineTIO.Instance.SkillBarUiObject.UpdateInfoBar(SkillBarInfoType);
    }

    /// <summary>
    /// Previews the area only when OnSkillHoverShowAoe is set, using OnCellHighlight without full
    /// cell lighting.
    /// </summary>
    public virtual void OnMouseOverAbilityOnTaskBar(Unit unit, Cell cell)
    {
        if (OnSkillHoverShowAoe) {
            OnCellHighlight(unit, cell, CombatEngineTIO.Instance.CellGrid, false);
        }
    }

    /// <summary>
    /// Must run before any damage or effect method, because it sets mLastUser, mLastTarget and
    /// mLastCellTargetted, which those methods read. It also starts the cooldown, clears the
    /// use-desire bonus and the hit-sound flag, and binds this skill to the user's animation
    /// handler so animation events reach it.
    /// </summary>
    public virtual void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
    {
        CombatEngineTIO.Instance.SkillBarUiObject.UpdateInfoBar(InfoBarDetailEnum.None);
        user.StageObject.CharacterObject.GetComponent<CharacterAnimationHandler>().AssociatedSkill = this;
        this.PlayedHitLandedYet = false;
        this.DesireToUseBonus = 0f;
        RoundsTillUsable = CooldownRounds;
        mLastUser = user;
        mLastTarget = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
        this.mLastCellTargetted = cell;
        // During an attack of opportunity there is no marking, panning or pre-roll, and the stored
        // crit is cleared.
        if (!ATTACK_OF_OPPORTUNITY_IN_PROGRESS) {
            // Only non-party casters mark the targeted cell, which shows the player where the
            // enemy is aiming.
            if (!user.IsGoodGuy) {
                if (this.mLastCellTargetted != null) {
                    if (ShowTargettingOnCell) {
                        this.mLastCellTargetted.MarkAsCurrentTurn(false, true);
                    }
                }
            }
            this.PlaySoundsAndCameraMovements();
            if (mLastTarget != null) {
                // Every branch that does not crit clears mDidWeCritThisAction, so a result never
                // carries over from the previous action.
                if (CanWePreRollCrit) {
                    if (_DoCritCalculationLogic(mLastUser, mLastTarget.CharacterClass)) {
                        mDidWeCritThisAction = true;
                        // Zoom grows with the horizontal distance from camera to target cell: 0
                        // units gives 0.3, and 138 units gives 0.6.
                        float zoomAmount = (Mathf.Abs(Camera.main.transform.position.x - cell.transform.position.x) + 138f) / 138f * .3f;
                        CameraAnimManager.Instance.Effects.ZoomIn(zoomAmount, TinyTween.ScaleFuncs.SineEaseInOut, mLastTarget.CharacterClass.StageObject.GetCameraFocusPosition(), true);
                        CameraAnimManager.Instance.Effects.TiltShiftOn(CameraEffects.TiltShiftType.Combat);
                        SystemsManager.Instance.StartCoroutine(_playCritPreRollEffect());
                    } else {
                        mDidWeCritThisAction = false;
                    }
                } else {
                    mDidWeCritThisAction = false;
                }
            } else {
                mDidWeCritThisAction = false;
            }
        } else {
            mDidWeCritThisAction = false;
        }
    }

    /// <summary>
    /// Holds AnimationPaused for one second while the crit activation effect and sound play. The
    /// effect is mirrored when the caster faces left, and StartOfTurn also clears the pause.
    /// </summary>
    private IEnumerator _playCritPreRollEffect() {
        AnimationPaused = true;
        GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/CritActivate/CritActivate.prefab"), this.Caster.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
        if (!this.Caster.StageObject.IsFacingRight) {
            go.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        FModSounds.Instance.PlayOneShot(FModEvents.CritActivation);
        yield return new WaitForSeconds(1.0f);
        AnimationPaused = false;
    }

    protected virtual void CheckIfDone()
    {
        CheckIfDone(null);
    }

    /// <summary>
    /// Ends the action. During an attack of opportunity it only clears the static flag, so the
    /// user's AbilityFinished is not called; otherwise the user is notified. The targeted cell
    /// loses its turn marker either way.
    /// </summary>
    protected virtual void CheckIfDone(BaseClass target)
    {
        if (ATTACK_OF_OPPORTUNITY_IN_PROGRESS) {
            Debug.Log("Ending ATTACK OF OPPORTUNITY");
            ATTACK_OF_OPPORTUNITY_IN_PROGRESS = false;
        }
        else {
            mLastUser.AbilityFinished(this);
        }
        if (mLastCellTargetted != null) {
            mLastCellTargetted.MarkAsTurnover();
        }
    }

    /// <summary>
    /// Entry point that deals damage at full strength (1). DealDamage is empty here and is
    /// overridden by damaging skills.
    /// </summary>
    public virtual void PrepareDamage()
    {
        this.DealDamage(1f);
    }

    public virtual void MiscCallback()
    {

    }

    protected virtual void DealDamage(float attackStrength)
    {

    }

    /// <summary>
    /// Deals a flat 100 to the hex's obstacle and returns whether one was present.
    /// </summary>
    protected virtual bool DealDamageToObstacles(MyHexagon hex) {
        if (hex.Obstacle != null) {
            hex.Obstacle.TakeDamage(100);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the final amount to the last user's dungeon statistics against that target.
    /// </summary>
    public virtual void InformFinalDamageAmountDealt(BaseClass target, float amount)
    {
        mLastUser.LastDungeonStats.DealDamage(amount, target);
    }

    /// <summary>
    /// Resolves evasion for one target and returns true when it avoided the hit, so callers skip
    /// damage. It resets NextDamageReducedByPercent, rolls through DidWeBlockOrDodge, and then
    /// plays the hit sound or notifies the target. It shows block or miss feedback, sets
    /// LastAttackHit, and spawns the hit effect on a hit.
    /// </summary>
    protected virtual bool CheckForBlockOrDodge(BaseClass character)
    {
        this.NextDamageReducedByPercent = 1f;
        bool didWeBlockOrDodge = DidWeBlockOrDodge(mLastUser, character);
        if (!didWeBlockOrDodge) {
            PlayHitLandedSound();
        }
        else {
            character.OnSuccessfulBlockOrDodge(mLastUser);
        }
        // A frozen target shows block feedback here and skips the evasion branch below, so the
        // roll's result stands unchanged.
        if (character.HasDebuff(ResistType.FREEZE)) {
            FModSounds.Instance.PlayOneShot(FModEvents.BlockThud);
            CombatEngineTIO.Instance.GenerateSpirit(character, SpiritChangeAction.DODGE_ATTACK);
            CombatEngineTIO.Instance.GenerateSpirit(mLastUser, SpiritChangeAction.MISS_ATTACK);
            character.AddStatusText("Blocked");
        }
        else if (IsDodgeOrBlockable) {
            if (didWeBlockOrDodge) {
                FModSounds.Instance.PlayOneShot(character.BlockDodgeSoundEffect);
                character.StageObject.SetFacing(!mLastUser.StageObject.IsFacingRight);
                if (character.EvasionType == EvasionType.BLOCK) {
                    GameObject go = (GameObject)GameObject.Instantiate(GlobalPrefabs.Instance.BlockEffect, character.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                    if (!character.StageObject.IsFacingRight) {
                        go.transform.localScale = new Vector3(-1, 1, 1);
                    }
                }
                character.SetTriggerAnim("BlockAttack");
                CombatEngineTIO.Instance.GenerateSpirit(character, SpiritChangeAction.DODGE_ATTACK);
                CombatEngineTIO.Instance.GenerateSpirit(mLastUser, SpiritChangeAction.MISS_ATTACK);
                didWeBlockOrDodge = true;
                // An evasion zeroes the damage. Each TakeDamageFromBlock injury on the target adds
                // its Amount, capped at 1, and turns the evasion into a hit. For example, one 0.3
                // injury lets 30% of the damage through as a hit.
                NextDamageReducedByPercent = 0f;
                List<InjuryEffectReasonObject> result = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.TakeDamageFromBlock }, character);
                for (int i = 0; i < result.Count; i++) {
                    this.NextDamageReducedByPercent += result[i].InjuryEffect.Amount;
                    NextDamageReducedByPercent = Mathf.Min(1f, NextDamageReducedByPercent);
                    didWeBlockOrDodge = false;
                }
            }
        }
        if (!didWeBlockOrDodge) {
            this.LastAttackHit = true;
            ShowHitEffect(mDamageType);
        }
        else {
            this.LastAttackHit = false;
            // Targets whose evasion type is BLOCK get no "Miss" text.
            if (character.EvasionType != EvasionType.BLOCK) {
                character.AddStatusText("Miss");
            }
        }
        // Cleared so the next check, such as the next cell of an area attack, can play the hit
        // sound again.
        PlayedHitLandedYet = false;
        return didWeBlockOrDodge;
    }

    /// <summary>
    /// Returns percentage points that are compared against a 0–99 roll. Flanked targets always get
    /// 100. Party casters add BaseAccuracy times 100 to their ACCURACY, while enemies use ACCURACY
    /// alone. Both then subtract the target's block/dodge value and cap at 100, with no lower
    /// bound. Example: a party caster with the default 0.65 and ACCURACY 10 against dodge 20 gets
    /// 55.
    /// </summary>
    public virtual float CalculateChanceToHit(BaseClass caster, BaseClass target) {
        if (target.StageObject.IsFlanked) {
            return 100;
        }

        float targetDodge = target.GetBlockOrDodgeValue();

        float chanceToHit = 1f;

        if (caster.IsGoodGuy) {
            float casterAccuracy = caster.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY);
            chanceToHit = Mathf.Min(100f, BaseAccuracy * 100f + casterAccuracy - targetDodge);
            Debug.Log("Chance To Hit : " + chanceToHit);
        }
        else {
            float casterAccuracy = caster.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY);
            chanceToHit = Mathf.Min(100f, casterAccuracy - targetDodge);
            Debug.Log("Chance To Hit : " + chanceToHit);
        }


        return chanceToHit;
    }

    /// <summary>
    /// Returns false, a guaranteed hit, when this action pre-rolled a crit, the target is null,
    /// knocked down or unable to evade, the engine forces hits, or a party caster uses anything but
    /// their default attack. Otherwise a roll from 0 to 99 that exceeds the hit chance is an
    /// evasion. At 55, rolls 56–99 evade, 44 chances in 100.
    /// </summary>
    private bool DidWeBlockOrDodge(BaseClass caster, BaseClass target)
    {
        if (this.mDidWeCritThisAction || target == null || target.IsKnockedDown || CombatEngineTIO.Instance.OverrideCannotMiss || !target.CanEvade || (caster.IsGoodGuy && caster.GetDefaultAttack() != this)) {
            return false;
        }
        else {
            float rand = UnityEngine.Random.Range(0, 100);
            float chanceToHit = CalculateChanceToHit(caster, target);
            Debug.Log("Chance To Block/Dodge : we rolled : " + rand + ", needed to roll above " + chanceToHit);
            return rand > chanceToHit;
        }
    }

    /// <summary>
    /// Uses "Attack0" when no animation name is set. The user turns toward the target's unit, or
    /// toward the cell if it is empty, unless the target is their own cell. Animations starting
    /// with "Channel" are driven as bools; all others fire as triggers.
    /// </summary>
    public virtual void DoAnimation()
    {
        string anim = AnimationName == "" ? "Attack0" : AnimationName;
        if (mLastUser.StageObject.CharacterUnit.Cell != mLastCellTargetted && mLastCellTargetted != null) {
            mLastUser.StageObject.SetFacing(mLastUser.StageObject.transform.position.x < (mLastCellTargetted.Unit != null ? mLastCellTargetted.Unit.transform.position.x : mLastCellTargetted.transform.position.x));
        }
        if (anim.StartsWith("Channel")) {
            mLastUser.SetAnimBool(anim, true, true);
        }
        else {
            mLastUser.SetTriggerAnim(anim, true);
        }
    }

    /// <summary>
    /// Pans to the target only when panning is enabled, the target has a class, the stored crit
    /// flag is clear, and the console settings allow it for this side. PanToOnTurn is read this
    /// way: 3 never pans, 2 pans only for enemy casters, 1 pans only for party casters, and any
    /// other value pans for both.
    /// </summary>
    public virtual void PlaySoundsAndCameraMovements() {
        if (this.PanToTargetOnUse && !mDidWeCritThisAction && mLastTarget != null && mLastTarget.CharacterClass != null && ConsoleInitializer.CameraPanFocusEnabled) {
            if ((!ConsoleInitializer.CameraPanFocusJustOnEnemy) || (ConsoleInitializer.CameraPanFocusJustOnEnemy && !this.Caster.IsGoodGuy)) {
                if (GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 3) {
                    if ((this.Caster.IsGoodGuy && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 2) || (!this.Caster.IsGoodGuy && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 1)) {
                        CameraAnimManager.Instance.AddCameraFocus(mLastTarget.CharacterClass.StageObject.GetCameraFocusPosition(), 0.5f, 0.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only waits in the base class; overrides play the sound after the delay.
    /// </summary>
    public virtual IEnumerator PlaySkillSound(string id, float delay) {
        yield return new WaitForSeconds(delay);
    }

    /// <summary>
    /// Party casters multiply by 1.25 plus 1% per point of bonus crit damage, while enemies add the
    /// bonus as a flat amount. Example with 40 damage and a bonus of 20: party gives 40 × 1.45 =
    /// 58, enemy gives 40 + 20 = 60. It reads mLastUser, so it must follow DoSkill.
    /// </summary>
    public virtual float GetCritDamageAmount(float amount)
    {
        if (mLastUser.IsGoodGuy) {
            return amount * (1.25f + (mLastUser.GetBonusCritDamage() * 0.01f));
        }
        else {
            return amount + (mLastUser.GetBonusCritDamage());
        }
    }

    public virtual void DoDebuffs()
    {

    }

    public virtual void SkillCallback1()
    {

    }

    /// <summary>
    /// Shows what using the skill on targetCell would hit; nothing happens for an occupied cell
    /// when only empty cells are allowed. Every affected cell is tinted. Each unit on it is
    /// outlined, red for enemies under an offensive skill and cyan for anyone under an ally skill.
    /// Party members caught by an offensive skill get a friendly-fire warning, and push or pull
    /// arrows are drawn where applicable. GetTargettedCells also refreshes damage previews, and the
    /// collected characters feed the target details panel.
    /// </summary>
    public virtual void OnCellHighlight(Unit caster, Cell targetCell, CellGrid cellGrid, bool showFullCellLit)
    {
        if (CanOnlyTargetEmptyCell && targetCell.IsTaken) {
            return;
        }
        else {
            List<Cell> targetCells = GetTargettedCells(targetCell, caster.Cell, true);
            List<BaseClass> getCharacters = new List<BaseClass>();
            for (int i = 0; i < targetCells.Count; i++) {
                if (ForUseOnAlly) {
                    targetCells[i].MarkAsAllyTargetAffected(showFullCellLit);
                }
                else {
                    targetCells[i].MarkAsAttackableTargetExtra(showFullCellLit);
                }
                if (targetCells[i].IsTaken) {
                    Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targetCells[i]);
                    if (unit != null) {
                        getCharacters.Add(unit.CharacterClass);
                        if (!ForUseOnAlly && !unit.CharacterClass.IsGoodGuy) {
                            unit.CharacterClass.StageObject.ShowOutline(true, Color.red, true);
                        }
                        else if (ForUseOnAlly) {
                            unit.CharacterClass.StageObject.ShowOutline(true, Color.cyan, true);
                        }
                        if (unit.CharacterClass.IsGoodGuy && !ForUseOnAlly) {
                            unit.CharacterClass.StageObject.ShowFriendlyFireWarning();
                        }
                        if (GetIsPushAbility(targetCells[i])) {
                            CombatEngineTIO.Instance.CellGrid.ShowPushPullArrow(caster.CharacterClass.StageObject.Cell, targetCells[i], targetCells[i], true);
                        }
                        if (GetIsPullAbility(targetCells[i])) {
                            CombatEngineTIO.Instance.CellGrid.ShowPushPullArrow(targetCells[i], caster.CharacterClass.StageObject.Cell, targetCells[i], true);
                        }
                    }
                }
            }

            if (ForUseOnAlly) {
                targetCell.MarkAsAllyTarget();
            }
            else {
                targetCell.MarkAsAttackableTarget();
            }

            CombatEngineTIO.Instance.UpdateTargetDetailsUI(caster.CharacterClass, getCharacters, this);
        }
    }

    /// <summary>
    /// Starts from every grid cell and lets the unit pick the cells the skill can reach. This
    /// skill's filters are applied last.
    /// </summary>
    public virtual List<Cell> GetTargettableCells(Unit unit)
    {
        List<Cell> targets = CombatEngineTIO.Instance.CellGrid.Cells;
        List<Cell> validTargets = unit.GetAvailableTargets(targets, this);

        return RemoveInvalidCellsBaseOnSkill(validTargets);
    }

    /// <summary>
    /// Without a callback, every unit passes.
    /// </summary>
    public virtual bool CheckIfCanAiTarget(BaseClass unit) {
        return AiTargetTestCallback == null || AiTargetTestCallback(unit, this);
    }

    /// <summary>
    /// The base area is just the target cell, and area skills override it. With showDamagePreview
    /// set, the unit on the cell gets an updated damage estimate. A null target gives an empty
    /// list.
    /// </summary>
    protected virtual List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false) {
        List<Cell> cells = new List<Cell>();
        if (targetCell != null) {
            cells.Add(targetCell);
            if (showDamagePreview && targetCell.Unit != null) {
                float potentialDamage = EstimatePotentialDamageFromAttack(targetCell, castingCell);
                targetCell.Unit.CharacterClass.UpdateDamagePreview(potentialDamage);
            }
        }
        return cells;
    }

    public void ShowDamagePreview(Cell targetCell) {
        List<Cell> cells = GetTargettedCells(targetCell, mLastUser.StageObject.Cell, true);
    }

    /// <summary>
    /// Predicts damage without dealing it, in a fixed order. It starts from the base amount with a
    /// range adjustment, then applies flanking and the next-hit reduction. Next come resistant
    /// ×0.75, vulnerable ×1.25, immune to 0, marked ×1.2 and wet against lightning ×1.5. Boosters,
    /// partial cover ×0.5 and friendly fire with DamageControl ×0.5 follow, then the target's
    /// reduction, DEF as a percentage, and VoidShroud to 0. Example: 100 against a resistant,
    /// marked target with DEF 20 goes 75, 90, then 72 if the reduction step leaves it unchanged.
    /// </summary>
    protected virtual float EstimatePotentialDamageFromAttack(Cell targetCell, Cell castingCell, float power = 1, Cell losCell = null) {
        float damage = 0f;
        if (targetCell.Unit != null) {
            BaseClass user = mLastUser;
            damage = GetDamageAmount(user, mDamageStrength) * power;
            damage = user.AugmentDamageEstimationBasedOnRange(this, damage, targetCell.GetDistance(castingCell));
            if (targetCell.Unit.IsFlanked) {
                
                if (targetCell.Unit.CharacterClass.HasTrait(CharacterTrait.Clausterphobic)) {
                    damage *= DebuffFlanked.PercentChangeIncreased;
                }
                else {
                    damage *= DebuffFlanked.PercentChange;
                }
            }
            damage *= NextDamageReducedByPercent;

            if (targetCell.Unit.CharacterClass.AreWeResistant(DamageType)) {
                damage *= .75f;
            }
            if (targetCell.Unit.CharacterClass.AreWeVulnerable(DamageType)) {
                damage *= 1.25f;
            }
            if (targetCell.Unit.CharacterClass.AreWeImmune(DamageType)) {
                damage = 0;
            }
            if (targetCell.Unit.CharacterClass.HasDebuff(ResistType.MARKED)) {
                damage *= 1.2f;
            }
            if (targetCell.Unit.CharacterClass.HasDebuff(ResistType.WET) && DamageType == ResistType.LIGHTNING) {
                damage *= 1.5f;
            }
            if (user != null) {
                float bonusDamage = 0;
                // Each booster adds its percentage of the damage so far, adjusted for the target's
                // resistance or vulnerability to the booster's own type.
                foreach (DamageBooster booster in user.CurrentDamageBoosters) {
                    float amt = damage * booster.DmgBoostPercent;
                    if (targetCell.Unit.CharacterClass.AreWeResistant(booster.DmgType)) {
                        amt *= .75f;
                    }
                    if (targetCell.Unit.CharacterClass.AreWeVulnerable(booster.DmgType)) {
                        amt *= 1.25f;
                    }
                    bonusDamage += amt;
                }
                damage += bonusDamage;
            }

            // The partial-cover test uses losCell, which defaults to the target cell.
            losCell = (losCell == null) ? (targetCell) : (losCell);
            if (CombatEngineTIO.Instance.IsPartiallyBlockedCell(losCell)) {
                damage *= .5f;
            }
            if (user != null && user.IsGoodGuy && targetCell.Unit.CharacterClass.IsGoodGuy && user.HasTrait(CharacterTrait.DamageControl)) {
                damage *= .5f;
            }

            damage = targetCell.Unit.CharacterClass.DamageReductionCalculation(damage, currentlyAttacking: false);

            float def = (float)targetCell.Unit.CharacterClass.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF);

            // DEF removes that percentage of the damage: 20 DEF keeps 80%.
            damage = damage - ((damage) * (def / 100));

            if (targetCell.Unit.CharacterClass.HasBuff("VoidShroud")) {
                damage = 0f;
            }
        }
        return damage;
    }

    protected virtual List<Cell> GetCellsInDirectionFromStart(Cell origin, HexDirection direction, int num, bool removeInvalidCellsBaseOnSkill = false) {
        return GetCellsInDirectionFromStart(origin, direction, num, removeInvalidCellsBaseOnSkill, false);
    }

    /// <summary>
    /// Steps up to num cells away from origin, not counting origin itself. The walk stops at the
    /// grid edge and, when filtering, at the first obstacle, so nothing beyond it is returned. The
    /// remaining cells then pass through RemoveInvalidCellsBaseOnSkill. Example: num 3 with an
    /// obstacle on the second step returns at most the first cell.
    /// </summary>
    protected virtual List<Cell> GetCellsInDirectionFromStart(Cell origin, HexDirection direction, int num, bool removeInvalidCellsBaseOnSkill, bool needsLineOfSight) {
        List<Cell> cells = new List<Cell>();
        Cell currentCell = origin;
        for (int i = 0; i < num; i++) {
            currentCell = currentCell.GetCelInDirection((int)direction);
            if (currentCell == null ||
                (removeInvalidCellsBaseOnSkill && ((object)currentCell as MyHexagon).Obstacle != null)) {
                break;
            }
            else {
                cells.Add(currentCell);
            }
        }

        if (removeInvalidCellsBaseOnSkill) {
            cells = RemoveInvalidCellsBaseOnSkill(cells);
        }
        return cells;
    }

    /// <summary>
    /// Filters the given list in place and returns that same list. Side checks compare against
    /// mLastUser's IsGoodGuy, so the caster must already be set. RemoveAt(i--) keeps the index on
    /// the element that shifts into the removed slot.
    /// </summary>
    protected List<Cell> RemoveInvalidCellsBaseOnSkill(List<Cell> targets) {
        if (!CanTargetSelf) {
            targets.RemoveAll(c => c == mLastUser.StageObject.Cell);
        }

        if (!CanTargetEmptyCell) {
            targets.RemoveAll(c => !c.IsTaken);
        }
        if (CanOnlyTargetEmptyCell) {
            targets.RemoveAll(c => c.IsTaken);
        }

        // Ally skills that need an occupied cell drop units from the other side; cells with no
        // unit stay.
        if (ForUseOnAlly) {
            if (!CanTargetEmptyCell) {
                for (int i = 0; i < targets.Count; i++) {
                    Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targets[i]);
                    if (unit != null) {
                        if (unit.CharacterClass.IsGoodGuy != this.mLastUser.IsGoodGuy) {
                            targets.RemoveAt(i--);
                        }
                    }
                }
            }
        }
        // Offensive skills drop same-side units unless they are charmed, so a charmed ally can be
        // attacked. The ForUseOnAlly setter also enables CanTargetAlly, so this runs for ally
        // skills only if CanTargetAlly was cleared afterwards.
        if (!CanTargetAlly) {
            for (int i = 0; i < targets.Count; i++) {
                Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targets[i]);
                if (unit != null) {
                    if (unit.CharacterClass.IsGoodGuy == this.mLastUser.IsGoodGuy) {
                        if (!unit.CharacterClass.HasDebuff(ResistType.CHARM)) {
                            targets.RemoveAt(i--);
                        }
                    }
                }
            }
        }

        // Cells forced untargettable are removed last, regardless of every other setting.
        for (int i = 0; i < targets.Count; i++) {
            if (targets[i].ForceUntargettable) {
                targets.RemoveAt(i--);
            }
        }
        return targets;
    }

    public virtual void PlayExtraSound() {
        FModSounds.Instance.PlayOneShot(ExtraSound);
    }

    public virtual void AdditionalDamageCallback() {
        
    }

    /// <summary>
    /// Order matters: the same cells in a different order count as new. When the set is new, the
    /// previous cells go back to plain attackable marking, and the given list is kept by reference
    /// as the new baseline. An empty list after an empty baseline is not new.
    /// </summary>
    protected bool AreTargetsNew(List<Cell> cells) {
        bool newTargets = false;
        if (mLastFrameTargets.Count != cells.Count) {
            newTargets = true;
        }
        else {
            for (int i = 0; i < cells.Count; i++) {
                if (mLastFrameTargets[i] != cells[i]) {
                    newTargets = true;
                    break;
                }
            }
        }

        if (newTargets) {
            for (int i = 0; i < mLastFrameTargets.Count; i++) {
                mLastFrameTargets[i].MarkAsAttackable();
            }
            mLastFrameTargets = cells;
        }
        return newTargets;
    }

    /// <summary>
    /// Clears outlines and friendly-fire warnings on every living party member and outlines on all
    /// enemies, whichever cell was left.
    /// </summary>
    public virtual void OnCellMouseExit(Unit caster, Cell targetCell)
    {
        foreach (BaseClass bc in PartyManager.Instance.GetCurrentAliveParty(false, true)) {
            bc.StageObject.ShowingFriendlyFireWarning = false;
            bc.StageObject.ShowOutline(false);
        }
        foreach (BaseEnemy be in CombatEngineTIO.Instance.GetEnemies()) {
            be.StageObject.ShowOutline(false);
        }
    }

    /// <summary>
    /// Active only when UseOnCellMouseOver is set. It recomputes only when the aim direction
    /// changed or nothing is highlighted yet, and it ignores the caster's own cell. The grid is
    /// refreshed and repainted only when the target set differs, and AimDirectionChanged is cleared
    /// after each recompute.
    /// </summary>
    public virtual void OnCellMouseOver(Unit caster, Cell targetCell, CellGrid cellGrid)
    {
        if (UseOnCellMouseOver) {
            if (this.AimDirectionChanged || mLastFrameTargets.Count == 0) {
                if (caster.Cell != targetCell) {
                    List<Cell> cells = GetTargettedCells(targetCell, caster.Cell, true);
                    if (AreTargetsNew(cells)) {
                        CombatEngineTIO.Instance.CellGrid.RefreshAllCellStates();
                        for (int i = 0; i < cells.Count; i++) {
                            cells[i].MarkAsAttackableTargetExtra();
                        }
                        targetCell.MarkAsAttackableTarget();
                    }

                }

                this.AimDirectionChanged = false;
            }
        }
    }

    /// <summary>
    /// Finishing the attack animation ends the action through CheckIfDone.
    /// </summary>
    public virtual void OnAttackAnimComplete()
    {
        CheckIfDone();
    }

    /// <summary>
    /// Plays OnHitLandedSound at most once until PlayedHitLandedYet is cleared again.
    /// </summary>
    public virtual void PlayHitLandedSound()
    {
        if (!PlayedHitLandedYet) {
            FModSounds.Instance.PlayOneShot(OnHitLandedSound);
            PlayedHitLandedYet = true;
        }
    }

    public virtual void OnPlayAudio()
    {
        Debug.Log(Name + " doesn't have any audio to play");
    }

    public FModEvents VoiceTrack = FModEvents.Count;
    /// <summary>
    /// FModEvents.Count means no voice is set; any other value is played once.
    /// </summary>
    public virtual void PlayCharacterVoice()
    {
        if (VoiceTrack != FModEvents.Count) {
            FModSounds.Instance.PlayOneShot(VoiceTrack);
        }
    }

    /// <summary>
    /// Puts combat into WAITING and disables the task bar before starting the coroutine. The
    /// coroutine itself restores neither.
    /// </summary>
    protected virtual void SkipTurnContinueChanneling(BaseClass character, BaseClass secondaryCharacter) {
        CombatEngineTIO.Instance.SetCombatState(CombatState.WAITING);
        CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
        SystemsManager.Instance.StartChildCoroutine(SkipTurnContinueChannelingCoroutine());
    }

    /// <summary>
    /// Shows "Continue Channeling" on the last user after 0.15 s, then waits 0.3 s more.
    /// </summary>
    protected IEnumerator SkipTurnContinueChannelingCoroutine() {
        yield return new WaitForSeconds(.15f);
        mLastUser.AddStatusText("Continue Channeling", StatusEffectType.POSITIVE, ResistType.NONE);
        yield return new WaitForSeconds(.3f);
    }

    /// <summary>
    /// Returns the right neighbour and then the left one, skipping any that are missing, so the
    /// result holds 0 to 2 cells.
    /// </summary>
    protected virtual List<Cell> GetLeftAndRightCells(Unit unit)
    {
        List<Cell> cells = new List<Cell>();
        Cell posCell = unit.Cell.GetCelInDirection((int)HexDirection.RIGHT);
        if (posCell != null) {
            cells.Add(posCell);
        }
        posCell = unit.Cell.GetCelInDirection((int)HexDirection.LEFT);
        if (posCell != null) {
            cells.Add(posCell);
        }

        return cells;
    }

    protected List<Cell> GetAdjacentlyTargettableCells(Unit unit, int rangeFromStart) {
        return GetAdjacentlyTargettableCells(unit, rangeFromStart, false, false);
    }

    /// <summary>
    /// Walks up to rangeFromStart steps along each of the six directions, indexes 0 to 5, from the
    /// unit's cell. A cell is added when it passes the attackable or empty-cell test and, if
    /// requireLoS is set, does not block line of sight. A failing cell does not end the walk in
    /// that direction; only a null cell does, so valid cells beyond a blocker can still be added.
    /// </summary>
    protected List<Cell> GetAdjacentlyTargettableCells(Unit unit, int rangeFromStart, bool requireLoS, bool onlyTargetEmptyCells) {
        List<Cell> cells = new List<Cell>();
        for (int i = 0; i < 6; i++) {
            Cell cachedCell = unit.Cell;
            for (int j = 0; j < rangeFromStart; j++) {
                cachedCell = cachedCell.GetCelInDirection(i);
                if (onlyTargetEmptyCells ? CellGrid.IsValidEmptyCell(cachedCell) : CellGrid.IsAttackableCell(cachedCell)) {
                    if (!requireLoS || !cachedCell.CheckIfBlocksLineOfSight()) {
                        cells.Add(cachedCell);
                        continue;
                    }
                }
                if (cachedCell == null) {
                    break;
                }
            }
        }
        return cells;
    }

    /// <summary>
    /// Only clears the channel flag. FinishChanneling is not called, and StartOfTurn will no longer
    /// try to complete it.
    /// </summary>
    public virtual void InterruptCasting() {
        this.IsCurrentlyChanneling = false;
    }
}
