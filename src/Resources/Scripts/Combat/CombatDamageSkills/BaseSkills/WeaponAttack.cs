/*
 * Basic weapon skill. DoSkill runs the base skill, schedules the animation after a delay and
 * generates spirit, and DealDamage resolves the hit. A hit on a unit that is not blocked or dodged
 * gets its damage computed, raised on a crit and passed through the optional augment callback,
 * then applied after OnHitTakeDamageDelayTime on a coroutine; a targeted cell with no unit damages
 * obstacles instead. DidLastAttackCrit carries the crit result from DealDamage to the delayed
 * damage and to the hit callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponAttack : BaseSkill
{
    private FModEvents mSoundEvent;
    /// <summary>
    /// Seconds between DoSkill and the scheduled DoAnimation call.
    /// </summary>
    private float mDelayBeforeAnimating = 0.1f;

    private string mCastingEffectPrefab = "";
    /// <summary>
    /// When false, the block and dodge check is skipped and every hit on a unit lands.
    /// </summary>
    public bool CanEvade = true;

    private OnHitCallback HitCallback;
    public OnHitCallback AugmentDamageCallback;
    private bool DidLastAttackCrit;

    public float OnHitTakeDamageDelayTime;

    public WeaponAttack(BaseClass character) : base(character)
    {
    }

    public WeaponAttack(string idName, BaseClass character) : base(character)
    {
        IdName = idName;
    }

    public void InitWeaponAttack(ResistType dmgType, string name, string description, float dmgStrength = 1f)
    {
        // The shorter overloads forward defaults: FModEvents.Count as the sound, no effect prefab,
        // range 1, the Attack0 animation and no callbacks.
        InitWeaponAttack(dmgType, name, description, dmgStrength, 0f, FModEvents.Count, "", 1, "Attack0", null, null);
    }

    /// <param name="name">	for UI</param>
    /// <param name="description">	for UI</param>
    /// <param name="dmgStrength">	damage amount</param>
    public void InitWeaponAttack(ResistType dmgType, string name, string description, float dmgStrength, float delayBeforeAnimating)
    {
        InitWeaponAttack(dmgType, name, description, dmgStrength, delayBeforeAnimating, FModEvents.Count, "", 1, "Attack0", null, null);
    }

    public void InitWeaponAttack(ResistType dmgType, string name, string description, float dmgStrength, float delayBeforeAnimating, FModEvents soundEvent)
    {
        InitWeaponAttack(dmgType, name, description, dmgStrength, delayBeforeAnimating, soundEvent, "", 1, "Attack0", null, null);
    }

    public void InitWeaponAttack(ResistType dmgType, string name, string description, float dmgStrength, float delayBeforeAnimating, FModEvents soundEvent, string effectPrefab, int range, string anim, OnHitCallback sendDamageTotalCb, OnHitCallback augmentDamageCallback = null)
    {
        Name = name;
        mResourceSkillIcon = "basicAttack";
        Description = description;

        mDelayBeforeAnimating = delayBeforeAnimating;
        mSoundEvent = soundEvent;
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
        mCastingEffectPrefab = effectPrefab;

        mRange = range;
        mDamageType = dmgType;
        mDamageStrength = dmgStrength;

        mResourceSkillAnimation = anim;
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;

        // HitCallback only observes the final damage, while AugmentDamageCallback can replace the
        // amount before it is applied.
        HitCallback = sendDamageTotalCb;
        AugmentDamageCallback = augmentDamageCallback;
    }

    public override string GetTooltipDamage()
    {
        // The tooltip shows the uncritted damage for the last user, rounded to a whole number.
        return Mathf.Round(GetDamageAmount(mLastUser, mDamageStrength)).ToString();
    }

    // BaseAttack if hit deal damage after a delay, otherwise damage obstacles
    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);

        DidLastAttackCrit = false;

        if (mCastingEffectPrefab != "" && mCastingEffectPrefab != null)
        {
            // Mirrors the effect on x: 1 when the target is at or to the right of the attacker's
            // cell, -1 when it is to the left.
            float xSide = mLastCellTargetted.transform.position.x >= mLastUser.StageObject.Cell.transform.position.x ? 1 : -1;
            GameObject castEffectPrefab = GameObject.Instantiate(Loader.Instance.LoadAsset(mCastingEffectPrefab));
            castEffectPrefab.transform.position = mLastCellTargetted.transform.position;
            castEffectPrefab.transform.localScale = new Vector3(xSide, 1, 1);
        }

        if (unit != null)
        {
            BaseClass character = unit.CharacterClass as BaseClass;
  
            if (!CanEvade || !CheckForBlockOrDodge(character))
            {
                
                float amount = GetDamageAmount(mLastUser, mDamageStrength);

                if (_CheckForCrit(mLastUser, character, 0f))
                {
                    DidLastAttackCrit = true;
                    // The crit is applied before the augment callback, which receives the crit
                    // flag and the already-critted amount and returns the amount used.
                    amount = GetCritDamageAmount(amount);
                }

                if (AugmentDamageCallback != null) {
                    amount = AugmentDamageCallback.Invoke(character, DidLastAttackCrit, amount);
                }


                // Damage is deferred through a coroutine hosted by SystemsManager, so it lands
                // OnHitTakeDamageDelayTime seconds later.
                SystemsManager.Instance.StartChildCoroutine(TakeDamageOnDelay(character, amount, DidLastAttackCrit));
                
            }
        }
        // hit an obstacle
        else if (mLastCellTargetted != null)
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    IEnumerator TakeDamageOnDelay(BaseClass character,float dmgAmount,bool crit)
    {
        yield return new WaitForSeconds(OnHitTakeDamageDelayTime);

        character.TakeDamage(this, mDamageType, dmgAmount, mLastUser,DidLastAttackCrit);

        // Blood effects play only for characters that can bleed, after the damage call.
        if (character.CanBleed)
        {
            //blood dmg
            CombatEngineTIO.Instance.CharacterHitByAttack(mLastUser, character, BLOOD_EFFECT.MEDIUM_AMOUNT, mDamageType);
        }
    }

    public override void InformFinalDamageAmountDealt(BaseClass target, float amount)
    {
        base.InformFinalDamageAmountDealt(target, amount);

        if (HitCallback != null) {
            // The amount is truncated to int before the callback, so 12.9 is passed as 12.
            HitCallback.Invoke(target, DidLastAttackCrit, (int)amount);
        }
    }

    // BaseAttack
    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(mSoundEvent);
    }

    // BaseAttack
    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // The animation is invoked by the method name string "DoAnimation", so renaming that
        // method breaks this call.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", mDelayBeforeAnimating);
        CombatEngineTIO.Instance.GenerateSpirit(user, SpiritChangeAction.NORMAL_ATTACK);
    }

    /// <summary>
    /// Shared by both callbacks; only the augment callback's return value is used, and the hit
    /// callback's is discarded.
    /// </summary>
    public delegate float OnHitCallback(BaseClass target,bool didWeCrit,float damageDealt);
}
