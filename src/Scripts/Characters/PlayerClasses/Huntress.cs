/*
 * Defines the Huntress player class: a dodging offense class with a bow, a piercing basic attack
 * and six abilities, with one of RapidFire or Volley forced at creation. It also animates arrows.
 * The TriggerShootArrowAtTargetAnim overloads fill in the start point and the speed, then spawn
 * and turn an arrow prefab. They start _flyArrow, which moves the arrow in a straight line. When
 * the arrow arrives, _flyArrow destroys it and calls the skill's MiscCallback, so the hit resolves
 * only once the arrow lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class Huntress : PlayerBaseClass
{
    public override Color ClassTextColor => Color.green;

    public override SexEnum PreferredSex => SexEnum.FEMALE;

    public override string DialoguePortrait => "huntress";

    public Huntress()
    {
        EvasionType = EvasionType.DODGE;
        Archetype = ClassArchetype.OFFENSE;
        MainDamageType = ResistType.PIERCING;
        mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Huntress/huntressSpriteSheet";
        mCharacterIdlePosOffset = new Vector2(0.0f, 0.0f);
        mCharacterIdleSize = new Vector2(128, 128);

        VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.FEMALE0);

        WeaponAttack basicAttack = new WeaponAttack("huntressBasicAttack", this);
        basicAttack.InitWeaponAttack(ResistType.PIERCING, LocalizationManager.GetTranslation("tio_HuntressBasicAttackName"), LocalizationManager.GetTranslation("tio_HuntressBasicAttackDescription"),
            1f, 0f, FModEvents.ArrowShot, "", 5, "Attack0", null, null);
        basicAttack.OnHitLandedSound = FModEvents.ArrowReleased;
        mSkills.Add(basicAttack);

        PlayerSkill skill = new AbilityRapidFire(this);
        mSkills.Add(skill);
        skill = new AbilityHone(this);
        mSkills.Add(skill);
        skill = new AbilityOverwatch(this);
        mSkills.Add(skill);
        skill = new AbilityVolley(this);
        mSkills.Add(skill);
        skill = new AbilityTrueSight(this);
        mSkills.Add(skill);
        skill = new AbilityRestrainingOrder(this);
        mSkills.Add(skill);

        mWeaponType = WeaponType.Bow;

        // Values 51 to 99 of Random.Range(0, 100) pick RapidFire (49 chances in 100), and the rest
        // pick Volley.
        var skillId = Random.Range(0, 100) > 50 ? "RapidFire" : "Volley";
        ForceRequiredSkillsAtCreation(new List<string> { skillId });

        // The back column on every row, with middle middle as the one cell further forward.
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.BACK, CombatPositionRow.TOP));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.BACK, CombatPositionRow.BOTTOM));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.BACK, CombatPositionRow.MIDDLE));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));

        DeathCry = FModEvents.FemaleTakeDamage0;

        ClassName = "Huntress";

        ClassDescription = LocalizationManager.GetTranslation("tio_HuntressClassDescription");

        PassiveDescription = "Passive - Keen Shot\nThe Huntress fights from range with her bow: her arrows fly to every target she picks.";
    }

    /// <summary>Shoots an arrow from the Huntress to the target position; when it lands the skill's MiscCallback deals the hit.</summary>
    public void TriggerShootArrowAtTargetAnim(Vector3 target, BaseSkill skill)
    {
        // Starts from the centre of the character's stage object at normal speed, so StageObject
        // must already be set.
        TriggerShootArrowAtTargetAnim(StageObject.GetCenterOfCharacter().position, target, skill, 1f);
    }

    public void TriggerShootArrowAtTargetAnim(Vector3 start, Vector3 target, BaseSkill skill)
    {
        TriggerShootArrowAtTargetAnim(start, target, skill, 1f);
    }

    /// <summary>Shoots an arrow from start to target at speedMultiplier x the normal speed; skill.MiscCallback runs when it lands.</summary>
    public void TriggerShootArrowAtTargetAnim(Vector3 start, Vector3 target, BaseSkill skill, float speedMultiplier)
    {
        GameObject arrow = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/Objects/ArrowProjectile.prefab"));
        arrow.transform.position = start;
        // The x scale of -1 mirrors the sprite; the extra 180 degrees in the rotation below goes
        // with this mirroring.
        arrow.transform.localScale = new Vector3(-1, 1, 1);
        Vector3 diff = target - start;
        // Angle of the flight line in degrees. A target straight to the right gives 0 and a
        // rotation of 180; a target straight above gives 90 and a rotation of 270.
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        // LookRotation(Vector3.forward) is the identity rotation, so only the turn about z counts.
        arrow.transform.localRotation = Quaternion.LookRotation(Vector3.forward) * Quaternion.Euler(0, 0, angle + 180);
        SystemsManager.Instance.StartChildCoroutine(_flyArrow(arrow, start, target, skill, speedMultiplier));
    }

    private IEnumerator _flyArrow(GameObject arrow, Vector3 start, Vector3 target, BaseSkill skill, float speedMultiplier)
    {
        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
        // Flight time at 1500 units per second times the multiplier: 750 units take 0.5 s at 1 and
        // 0.25 s at 2. The 0.01 floor keeps a zero or negative multiplier from dividing by zero or
        // giving a negative time.
        float length = Vector3.Distance(start, target) / (1500f * Mathf.Max(0.01f, speedMultiplier));
        tween.Start(start, target, length, TinyTween.ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running)
        {
            // Advances the tween by the frame's time and moves the arrow to the tweened point, one
            // step per frame.
            tween.Update(Time.deltaTime);
            arrow.transform.position = tween.CurrentValue;
            yield return null;
        }
        // The arrow is removed before MiscCallback runs, so the skill's hit comes after the arrow
        // has vanished.
        Object.Destroy(arrow);
        skill.MiscCallback();
    }

    protected override List<ResistType> _GetClassResists()
    {
        return new List<ResistType>();
    }

    protected override void SetDefaultPortrait()
    {
        PortraitFaceTypeId = "female1";
        base.SetDefaultPortrait();
    }
}
