/*
 * Defines a player class. The constructor sets its fixed traits, sprite sheet, voice pack, skill
 * list and desired combat spots, and forces one of two starting skills at random. Each new combat
 * encounter shows a status text and grants an overshield buff, and the class has no resists of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class Valkyrie : PlayerBaseClass
{
    public override Color ClassTextColor => Color.magenta;

    public override SexEnum PreferredSex => SexEnum.FEMALE;

    public override string DialoguePortrait => "valkyrie";

    public Valkyrie()
    {
        EvasionType = EvasionType.BLOCK;
        Archetype = ClassArchetype.OFFENSE;
        MainDamageType = ResistType.PIERCING;
        mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Valkyrie/valkSpriteSheet";
        mCharacterIdlePosOffset = new Vector2(0.0f, 0.0f);
        mCharacterIdleSize = new Vector2(128, 128);
        
        VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.FEMALE0);

        WeaponAttack basicAttack = new WeaponAttack(this);
        // The basic attack deals piercing damage, the same type as MainDamageType, and takes its
        // name and description from localization keys.
        basicAttack.InitWeaponAttack(ResistType.PIERCING, LocalizationManager.GetTranslation("tio_ValkyrieBasicAttackName"), LocalizationManager.GetTranslation("tio_ValkyrieBasicAttackDescription"));
        basicAttack.OnHitLandedSound = FModEvents.ValkyrieAttackHit;
        mSkills.Add(basicAttack);

        // The six class abilities follow the basic attack in mSkills, in this order.
        PlayerSkill skill = new AbilityChampionsOrder(this);
        mSkills.Add(skill);
        skill = new AbilityAegis(this);
        mSkills.Add(skill);
        skill = new AbilityGuardianAngel(this);
        mSkills.Add(skill);
        skill = new AbilitySkewer(this);
        mSkills.Add(skill);
        skill = new AbilitySweepingSpear(this);
        mSkills.Add(skill);
        skill = new AbilityTakeFlight(this);
        mSkills.Add(skill);

        // one of two skills at random for the valk to start with
        // this isn't very intelligent.
        var skillId = Random.Range(0, 100) > 50 ? "ChampionsOrder" : "SweepingSpear";
        // The int overload of Random.Range gives 0 to 99, so 51–99 (49 in 100) pick ChampionsOrder
        // and 0–50 (51 in 100) pick SweepingSpear; the pick is passed as a one-item list of
        // required skills.
        ForceRequiredSkillsAtCreation(new List<string> {skillId});

        // Only x changes, to -5; the inherited y and z are kept.
        mCharacterSheetPosition = new Vector3(-5, mCharacterSheetPosition.y, mCharacterSheetPosition.z);

        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.TOP));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));

        DeathCry = FModEvents.FemaleTakeDamage0;
        
        ClassName = "Valkyrie";
        
        ClassDescription
            = LocalizationManager.GetTranslation("tio_ValkyrieClassDescription");

        PassiveDescription
            = "Passive - Vismyr's Protection\n" +
              "The Valkyrie is blessed by the Nurren God Vismyr with a small damage shield at the start of every combat encounter.";
    }

    protected override List<ResistType> _GetClassResists()
    {
        // A new empty list on each call, so the class adds no resists and callers can change the
        // result without touching later calls.
        return new List<ResistType>();
    }
    
    public override void StartNewCombatEncounter()
    {
        // Base encounter setup runs first; the overshield is then built fresh, so each encounter
        // gets its own buff instance.
        base.StartNewCombatEncounter();
        
        // passive 1 == Vismyr's Protection
        AddStatusText("Vismyr's Protection");
        AddBuff(new BuffOvershield(this, null, 3, 50));
    }

    protected override void SetDefaultPortrait()
    {
        // The face id is assigned before the base call runs.
        PortraitFaceTypeId = "male2";
        base.SetDefaultPortrait();
    }
}
