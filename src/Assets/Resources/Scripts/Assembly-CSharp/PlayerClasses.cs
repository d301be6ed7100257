/*
 * Defines the Stormcaller player class: its constructor sets the class's look, a lightning basic
 * attack, six more abilities, preferred combat positions, voice and descriptions. The basic attack
 * is wired to two hit callbacks. One adds the static-charge debuff and schedules the target's hurt
 * sound. The other scales damage by distance. AugmentDamageEstimationBasedOnRange uses the same
 * GetStrengthFromRange table, so damage estimates and actual basic-attack hits are scaled alike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Stormcaller : PlayerBaseClass
{
    public override Color ClassTextColor
    {
        get { return Color.cyan; }
    }

    public override string DialoguePortrait
    {
        get { return "stormcaller"; }
    }

    public Stormcaller()
    {
        Archetype = ClassArchetype.OFFENSE;
        MainDamageType = ResistType.LIGHTNING;

        mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Stormcaller/stormcallerSpriteSheet";
        mCharacterIdlePosOffset = new Vector2(0.0f, 0f);
        mCharacterIdleSize = new Vector2(62f, 142f);

        // The weapon attack is added to mSkills before the six abilities. Its two callbacks are
        // this class's OnElectricute and OnBasicAttackDmg.
        WeaponAttack weaponAttack = new WeaponAttack("stormcallerBasicAttack", this);
        weaponAttack.InitWeaponAttack(ResistType.LIGHTNING, I2.Loc.LocalizationManager.GetTranslation("tio_StormcallerBasicAttackName", true),
                                      I2.Loc.LocalizationManager.GetTranslation("tio_StormcallerBasicAttackDescription", true), 
        1/*dmgMult*/, 0/*critPlus*/, FModEvents.StormcallerStaticCharge/*attackEvt*/, "Prefabs/Combat/CharacterAbilities/Stormcaller/BasicAttack/basicAttack.prefab",
                                      5 /*attackRangeMax*/,""/*buffOrDebuffSpecialString*/,new WeaponAttack.OnHitCallback(OnElectricute), new WeaponAttack.OnHitCallback(OnBasicAttackDmg));

        // OnElectricute plays the target's hurt sound itself, a moment later, through
        // _delayHurtSound.
        weaponAttack.HandleTargetTakingDamageSoundOverride = true;
        mSkills.Add(weaponAttack);
        PlayerSkill toAdd;
        toAdd = new AbilityCyclone(this);
        mSkills.Add(toAdd);
        toAdd = new AbilityRainfall(this);
        mSkills.Add(toAdd);
        toAdd = new AbilityLightningRod(this);
        mSkills.Add(toAdd);
        toAdd = new AbilityArcLightning(this);
        mSkills.Add(toAdd);
        toAdd = new AbilityTempest(this);
        mSkills.Add(toAdd);
        toAdd = new AbilityConduit(this);
        mSkills.Add(toAdd);

        // Random.Range with int arguments excludes 100, so it yields 0..99. Only 51..99 pass ">
        // 50", so Conduit is picked 49 times in 100 and ArcLightning 51 times.
        string startSkillName = UnityEngine.Random.Range(0, 100) > 50 ? "Conduit" : "ArcLightning";
        ForceRequiredSkillsAtCreation(new List<string>() { startSkillName });

        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.BACK, CombatPositionRow.MIDDLE));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.TOP));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.BOTTOM));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));

        DeathCry = FModEvents.MaleDeaths;
        VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.MALE1);
        ClassName = "Stormcaller";
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        ClassDescription = I2.Loc.LocalizationManager.GetTranslation("tio_StormcallerClassDescription", true);
        PassiveDescription = "Passive - Static Charge\nEach attack by the Stormcaller on a target increases the chance that they will be Stunned by all attacks suffered.";
    }

    public override float AugmentDamageEstimationBasedOnRange(BaseSkill skill, float dmg, int range)
    {
        // Only the basic attack, matched by its IdName, is scaled by distance. Every other skill's
        // estimate passes through unchanged.
        if (skill.IdName == "stormcallerBasicAttack")
        {
            return dmg * GetStrengthFromRange(range);
        }
        return dmg;
    }

    /// <summary>
    /// Damage multiplier by cell distance: full strength up to 3 cells, 0.75 at 4 and 0.6 at 5. For
    /// example, 80 damage becomes 60 at distance 4 and 48 at distance 5.
    /// </summary>
    private float GetStrengthFromRange(int dist)
    {
        float strengthToDeal = 1f;
        if (dist <= 3)
        {
            strengthToDeal = 1f;
        }
        else if (dist == 4)
        {
            strengthToDeal = 0.75f;
        }
        else if (dist == 5)
        {
            strengthToDeal = 0.6f;
        }
        return strengthToDeal;
    }

    public override SexEnum PreferredSex
    {
        get { return SexEnum.MALE; }
    }

    private float OnBasicAttackDmg(BaseClass target, bool didWeCrit, float damageDealt)
    {
        // Distance runs from this character's cell to the target's cell, and the hit is scaled
        // with the same table the estimate uses.
        int dist = StageObject.Cell.GetDistance(target.StageObject.Cell);
        float strengthToDeal = GetStrengthFromRange(dist);
        return damageDealt * strengthToDeal;
    }

    private float OnElectricute(BaseClass target, bool didWeCrit, float damageDealt)
    {
        SystemsManager.Instance.StartChildCoroutine(_delayHurtSound(target));
        // The debuff is added only when the target has none with this id, so repeated hits never
        // stack copies.
        if (target.CurrentDebuffs.Find(d => { return d.UniqueNameId == "staticCharge"; }) == null)
        {
            target.AddDebuff(new DebuffStaticCharge(target, null, 999));
        }
        // Returns 0 whatever damageDealt is; the distance scaling is done in OnBasicAttackDmg
        // instead.
        return 0f;
    }

    private System.Collections.IEnumerator _delayHurtSound(BaseClass bc)
    {
        // The sound plays 0.075 seconds after the coroutine starts, not at the moment of the hit
        // callback.
        yield return new WaitForSeconds(0.075f);
        bc.PlayTakeDamageSound();
    }

    protected override List<ResistType> _GetClassResists()
    {
        // A new empty list on each call, so the class has no innate resists.
        return new List<ResistType>();
    }
    protected override void SetDefaultPortrait()
    {
        // The face id is set before the base call, so the base runs with it already in place.
        this.PortraitFaceTypeId = "male3";
        base.SetDefaultPortrait();
    }
}
