using System.Collections.Generic;
using UnityEngine;

// A skill that plays its animation and, when the hit lands, hands the work to a callback of the caster
// (the base of most enemy abilities). Sibling of WeaponAttack: same constructor, the callback does the effect.
public class SimpleSkillWithCallback : BaseSkill
{
    public delegate void OnHitCallback(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target);

    private FModEvents mSoundEvent = FModEvents.Count;
    private float mDelayBeforeAnimating = 0.1f;
    private string mCastingEffectPrefab = "";
    private OnHitCallback HitCallback;

    // called from the animation's misc event (MiscCallback)
    public OnHitCallback MiscCB;
    // called from the animation's extra damage event (AdditionalDamageCallback)
    public OnHitCallback AdditionalDamageCB;
    // when false the callback also runs with no unit on the targeted cell
    public bool RequireTargetForCallback = true;
    // when above 0 the skill starts a channel of that many turns
    public int ChannelTurnLength;

    public SimpleSkillWithCallback(string idName, BaseClass character) : base(character)
    {
        IdName = idName;
    }

    public void InitWeaponAttack(ResistType dmgType, string name, string description, float delayBeforeAnimating, FModEvents soundEvent, string effectPrefab, int range,
        string rePreAnimDance = "Attack0", OnHitCallback onHitLandedCallback = null, SkillTypeClassification classification = SkillTypeClassification.MELEE_DMG,
        GameObject pushoverVfxTarget = null, float pushBackModifier = 0f)
    {
        Name = name;
        Description = description;
        mResourceSkillIcon = "basicAttack";
        mDelayBeforeAnimating = delayBeforeAnimating;
        mSoundEvent = soundEvent;
        mCastingEffectPrefab = effectPrefab;
        mRange = range;
        mDamageType = dmgType;
        mDamageStrength = 1f;
        mResourceSkillAnimation = rePreAnimDance;
        CurrentSkillTypeClassification = classification;
        HitCallback = onHitLandedCallback;
        mKnockback = Mathf.RoundToInt(pushBackModifier);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        if (ChannelTurnLength > 0)
        {
            IsCurrentlyChanneling = true;
            CombatEngineTIO.Instance.StartChanneling(user, ChannelTurnLength);
        }
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", mDelayBeforeAnimating);
    }

    // the hit landed: show the cast effect and run the callback on the target
    protected override void DealDamage(float attackStrength)
    {
        if (!string.IsNullOrEmpty(mCastingEffectPrefab) && mLastCellTargetted != null)
        {
            float xSide = mLastCellTargetted.transform.position.x >= mLastUser.StageObject.Cell.transform.position.x ? 1 : -1;
            GameObject castEffect = GameObject.Instantiate(Loader.Instance.LoadAsset(mCastingEffectPrefab));
            castEffect.transform.position = mLastCellTargetted.transform.position;
            castEffect.transform.localScale = new Vector3(xSide, 1, 1);
        }

        Unit unit = mLastCellTargetted != null ? CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted) : null;
        BaseClass target = unit != null ? unit.CharacterClass : null;
        if (HitCallback != null && (target != null || !RequireTargetForCallback))
        {
            HitCallback.Invoke(this, mLastUser, target);
        }
    }

    public override void MiscCallback()
    {
        base.MiscCallback();
        BaseClass target = mLastTarget != null ? mLastTarget.CharacterClass : null;
        MiscCB?.Invoke(this, mLastUser, target);
    }

    public override void AdditionalDamageCallback()
    {
        base.AdditionalDamageCallback();
        BaseClass target = mLastTarget != null ? mLastTarget.CharacterClass : null;
        AdditionalDamageCB?.Invoke(this, mLastUser, target);
    }

    /// <summary>Uses the skill on a cell right away (AI-driven follow-ups): no spirit cost, full strength.</summary>
    public void DoSkill(BaseClass user, Cell cell)
    {
        DoSkill(user, cell, false, 1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(mSoundEvent);
    }

    /// <summary>Rolls hit/crit against the unit on the cell (or the given unit when no cell is given) and deals strength x the skill's damage.
    /// forceHit: the target cannot block or dodge it. Returns the character hit, or null.</summary>
    public BaseClass ApplyDmgToTarget(float strength, Cell cell, bool forceHit = false, Unit unit = null)
    {
        if (cell != null)
        {
            unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
            if (unit == null)
            {
                DealDamageToObstacles(cell as MyHexagon);
                return null;
            }
        }
        return ApplyDmgToTarget(strength, unit, forceHit);
    }

    public BaseClass ApplyDmgToTarget(float strength, Unit unit, bool forceHit = false)
    {
        BaseClass character = unit != null ? unit.CharacterClass : null;
        if (character == null || !character.IsAlive || (!forceHit && CheckForBlockOrDodge(character)))
        {
            return null;
        }
        float amount = GetDamageAmount(mLastUser, mDamageStrength * strength);
        bool crit = false;
        if (_CheckForCrit(mLastUser, character))
        {
            crit = true;
            amount = GetCritDamageAmount(amount);
        }
        character.TakeDamage(this, mDamageType, amount, mLastUser, crit);
        if (character.CanBleed && amount > 0f)
        {
            CombatEngineTIO.Instance.CharacterHitByAttack(mLastUser, character, BLOOD_EFFECT.MEDIUM_AMOUNT, mDamageType);
        }
        return character;
    }
}
