/*
 * Defines the Pugilist player class: a dodging offense class with crushing main damage, a crushing
 * basic attack and six abilities. One of FistsOfFury or CrescentWave is forced at creation, and
 * the class prefers the front column. BattleInstinctActivated is only a flag here; this class
 * never reads it or sets it.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class Pugilist : PlayerBaseClass
{
    public override Color ClassTextColor => new Color(1f, 0.5f, 0f);

    public override SexEnum PreferredSex => SexEnum.MALE;

    public override string DialoguePortrait => "pugilist";

    // set while Battle Instinct is active
    public bool BattleInstinctActivated { get; set; }

    public Pugilist()
    {
        EvasionType = EvasionType.DODGE;
        Archetype = ClassArchetype.OFFENSE;
        MainDamageType = ResistType.CRUSHING;
        mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Pugilist/pugilistSpriteSheet";
        mCharacterIdlePosOffset = new Vector2(0.0f, 0.0f);
        mCharacterIdleSize = new Vector2(128, 128);

        VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.MALE0);

        WeaponAttack basicAttack = new WeaponAttack("pugilistBasicAttack", this);
        basicAttack.InitWeaponAttack(ResistType.CRUSHING, LocalizationManager.GetTranslation("tio_PugilistBasicAttackName"), LocalizationManager.GetTranslation("tio_PugilistBasicAttackDescription"), 1f);
        basicAttack.OnHitLandedSound = FModEvents.GrapplerKick;
        mSkills.Add(basicAttack);

        PlayerSkill skill = new AbilityBattleInstinct(this);
        mSkills.Add(skill);
        skill = new AbilityFistsOfFury(this);
        mSkills.Add(skill);
        skill = new AbilityCrescentWave(this);
        mSkills.Add(skill);
        skill = new AbilityCripplingForce(this);
        mSkills.Add(skill);
        skill = new AbilityHealingTrance(this);
        mSkills.Add(skill);
        skill = new AbilityBodyMindSoul(this);
        mSkills.Add(skill);

        // Values 51 to 99 of Random.Range(0, 100) pick FistsOfFury (49 chances in 100), and the
        // rest pick CrescentWave.
        var skillId = Random.Range(0, 100) > 50 ? "FistsOfFury" : "CrescentWave";
        ForceRequiredSkillsAtCreation(new List<string> { skillId });

        // Front top and front bottom come before front middle, unlike the Guardian's list.
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.TOP));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));

        DeathCry = FModEvents.MaleDeaths;

        ClassName = "Pugilist";

        ClassDescription = LocalizationManager.GetTranslation("tio_PugilistClassDescription");

        PassiveDescription = "Passive - Battle Instinct\nWhile Battle Instinct is active the Pugilist hits harder, and kills extend it.";
    }

    protected override List<ResistType> _GetClassResists()
    {
        // Returns a new empty list on each call: the class adds no resistances of its own.
        return new List<ResistType>();
    }

    protected override void SetDefaultPortrait()
    {
        // Set before the base call, so the face id is in place when the base runs.
        PortraitFaceTypeId = "male2";
        base.SetDefaultPortrait();
    }
}
