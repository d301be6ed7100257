/*
 * Defines the Guardian player class: a blocking tank with holy main damage, a crushing basic
 * attack and six abilities, with one of Dawn or Safeguard forced at creation. Radiant stacks raise
 * attack power through a single Radiant buff. IncreaseRadiantStacck rebuilds that buff on each
 * change and caps the count at MAX_RADIANT_STACKS, and StartNewCombatEncounter sets the count back
 * to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class Guardian : PlayerBaseClass
{
    /// <summary>
    /// Cap on RadiantStacks: at the cap the buff multiplies attack by 1 + 0.05 x 5 = 1.25.
    /// </summary>
    public const int MAX_RADIANT_STACKS = 5;

    public override Color ClassTextColor => Color.yellow;

    public override SexEnum PreferredSex => SexEnum.MALE;

    public override string DialoguePortrait => "guardian";

    // Radiant stacks (from Dawn): 5% attack each for the rest of the encounter
    public int RadiantStacks { get; private set; }

    public Guardian()
    {
        EvasionType = EvasionType.BLOCK;
        Archetype = ClassArchetype.TANK;
        MainDamageType = ResistType.HOLY;
        mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Guardian/guardianSpriteSheet";
        mCharacterIdlePosOffset = new Vector2(0.0f, 0.0f);
        mCharacterIdleSize = new Vector2(128, 128);

        VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.MALE0);

        WeaponAttack basicAttack = new WeaponAttack("guardianBasicAttack", this);
        basicAttack.InitWeaponAttack(ResistType.CRUSHING, LocalizationManager.GetTranslation("tio_GuardianBasicAttackName"), LocalizationManager.GetTranslation("tio_GuardianBasicAttackDescription"), 1f);
        basicAttack.OnHitLandedSound = FModEvents.GuardianAttackHit;
        mSkills.Add(basicAttack);

        PlayerSkill skill = new AbilityDawn(this);
        mSkills.Add(skill);
        skill = new AbilityJudgement(this);
        mSkills.Add(skill);
        skill = new AbilitySafeguard(this);
        mSkills.Add(skill);
        skill = new AbilityRushOfLight(this);
        mSkills.Add(skill);
        skill = new AbilityBlindingStrike(this);
        mSkills.Add(skill);
        skill = new AbilityCleansingLight(this);
        mSkills.Add(skill);

        // Random.Range(0, 100) gives 0 to 99, so values 51 to 99 pick Dawn (49 chances in 100) and
        // the other 51 pick Safeguard.
        var skillId = Random.Range(0, 100) > 50 ? "Dawn" : "Safeguard";
        ForceRequiredSkillsAtCreation(new List<string> { skillId });

        // The front column on every row, plus middle middle as the only other cell.
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.TOP));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));

        DeathCry = FModEvents.MaleDeaths;

        ClassName = "Guardian";

        ClassDescription = LocalizationManager.GetTranslation("tio_GuardianClassDescription");

        PassiveDescription = "Passive - Radiance\nEach Radiant stack increases the Guardian's Attack Power by 5% for the rest of the encounter (up to " + MAX_RADIANT_STACKS + " stacks).";
    }

    public void IncreaseRadiantStacck(int num)
    {
        // Clamps the new count. With 4 stacks and num 2, Min(5, 6) gives 5. At 5, any further call
        // returns early and leaves the buff untouched.
        int stacks = Mathf.Min(MAX_RADIANT_STACKS, RadiantStacks + num);
        if (stacks == RadiantStacks)
        {
            return;
        }
        RadiantStacks = stacks;
        // The old buff is removed before the new one is added, so one Radiant buff carries the
        // whole bonus. For example, 3 stacks give a 1.15 multiplier and the text 15%.
        RemoveBuff("Radiant");
        BuffGenericStatMod radiant = new BuffGenericStatMod(this, null, -1, 1f + 0.05f * RadiantStacks, "Radiant", "Attack Power increased by " + (5 * RadiantStacks) + "%",
            CharacterEnums.CharacterSubStats.ATK, true, "genericBuff");
        radiant.Value = RadiantStacks;
        AddBuff(radiant);
        AddStatusText("Radiant x" + RadiantStacks);
    }

    public override void StartNewCombatEncounter()
    {
        base.StartNewCombatEncounter();
        // Stacks count from zero again in each encounter, after the base call has run.
        RadiantStacks = 0;
    }

    protected override List<ResistType> _GetClassResists()
    {
        // Returns a new empty list on each call: the class adds no resistances of its own.
        return new List<ResistType>();
    }

    protected override void SetDefaultPortrait()
    {
        // Set before the base call, so the face id is in place when the base runs.
        PortraitFaceTypeId = "male0";
        base.SetDefaultPortrait();
    }
}
