/*
 * Defines an enemy that supports its own side instead of attacking. The constructor registers
 * three callback skills. Advance and Inspire buff adjacent units that are not good guys, and
 * RequestAid brings in a random reinforcement. DoCombatAi always asks for Inspire, then for either
 * RequestAid or Advance. RequestAid depends on HasSummoned, the engine's defeated-enemy count, the
 * RoundsUntilSummon of other bannermen and a random roll. ConsiderTargetViabilityFromCell only
 * changes the score for Inspire.
 */
using System.Collections.Generic;
using UnityEngine;
using TIO.Quests;
using TIO.Variables;

public class HouseBannerman : BaseEnemy
{
    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.Count;
        }
    }

    protected override bool CanShowViolentDeath
    {
        get
        {
            return true;
        }
    }

    public override bool CanDoAttackOfOpportunity
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Set by OnRequestAid. While it is false and at least one enemy has been defeated, DoCombatAi
    /// checks the other bannermen before it allows a summon; once it is true, that check is
    /// skipped.
    /// </summary>
    public bool HasSummoned;
        
    /// <summary>
    /// Read by the other bannermen's DoCombatAi: while their check runs, any value above zero here
    /// stops them from summoning.
    /// </summary>
    public int RoundsUntilSummon = 1;

    public HouseBannerman()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;

        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;

        MainDamageType = ResistType.HOLY;

        // The first constructor argument is the id that SkillsByName and
        // ConsiderTargetViabilityFromCell use to find the skill. The callback passed to
        // InitWeaponAttack is the method that carries out the skill's effect.
        var advance = new SimpleSkillWithCallback("Advance", this);
        advance.InitWeaponAttack(ResistType.HOLY, "Advance", "", 0, FModEvents.BannermanAdvance, "", 1, "Attack0", OnAdvance, SkillTypeClassification.SPELL_BUFF);
        advance.CanTargetSelf = false;
        advance.ShowTargettingOnCell = false;
        advance.CanWeCrit = false;
        mSkills.Add(advance);

        var inspire = new SimpleSkillWithCallback("Inspire", this);
        inspire.InitWeaponAttack(ResistType.HOLY, "Inspire", "", 0, FModEvents.BannermanInspire, "", 1, "Attack1", OnInspire, SkillTypeClassification.SPELL_BUFF);
        // Inspire waits 2 rounds between uses and RequestAid waits 5, so the AI's desire for them
        // is only met when the cooldown allows it.
        inspire.CooldownRounds = 2;
        inspire.CanTargetSelf = false;
        inspire.CanWeCrit = false;
        inspire.ShowTargettingOnCell = false;
        mSkills.Add(inspire);

        var requestAid = new SimpleSkillWithCallback("RequestAid", this);
        requestAid.InitWeaponAttack(ResistType.DARK, "Request Aid", "", 0, FModEvents.BannermanRequestAid, "", 1, "Attack2", OnRequestAid, SkillTypeClassification.SPELL_BUFF);
        requestAid.CanWeCrit = false;
        requestAid.CooldownRounds = 5;
        requestAid.ShowTargettingOnCell = false;
        mSkills.Add(requestAid);

        ClassName = "HouseBannerman";
        ClassDescription = "<elementdark></elementdark>Warrior";

        PreferredCol = CombatPositionCol.FRONT;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.Count;
    }
    public void OnAdvance(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Works from the caster's own cell rather than from the chosen target, so every
        // non-good-guy unit next to the bannerman gets the attack buff.
        var nears = caster.StageObject.Cell.GetValidCellNeighbours();
        foreach (var cel in nears)
        {
            var realCell = cel as MyHexagon;
            var unit = realCell.Unit;
            if (unit != null && unit.CharacterClass.IsGoodGuy == false)
            {
                unit.CharacterClass.AddBuff(new BuffAttack(unit.CharacterClass, null, 1, 1.25f));
            }
        }
    }

    public void OnInspire(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        var nears = caster.StageObject.Cell.GetValidCellNeighbours();
        foreach (var cel in nears)
        {
            var realCell = cel as MyHexagon;
            var unit = realCell.Unit;
            if (unit != null && unit.CharacterClass.IsGoodGuy == false)
            {
                // The shield amount scales with variant: 200 for Normal and 200 × 1.5 = 300 for
                // any other variant.
                unit.CharacterClass.AddBuff(new BuffOvershield(unit.CharacterClass, caster, 3, 200 * (Variant == EnemyVariantType.Normal ? 1f : 1.5f)));
            }
        }
    }
    public void OnRequestAid(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        HasSummoned = true;
        caster.AddStatusText("Reinforcements incoming");
        
        string newLocation;
        // The integer Random.Range excludes its maximum, so 0 to 3 gives each of the four edges
        // equal odds. The default case lets the compiler see newLocation as always assigned.
        switch (Random.Range(0, 4))
        {
            case 0:
                newLocation = "left";
                break;
            case 1:
                newLocation = "down";
                break;
            case 2:
                newLocation = "up";
                break;
            case 3:
            default:
                newLocation = "right";
                break;
        }

        // 0 to 99 with a test of at least 50 splits evenly, 50 values each, between HouseKnight
        // and HouseSkirmisher.
        var prefabForUnit = Random.Range(0, 100) >= 50 ? "HouseKnight" : "HouseSkirmisher";
        QuestAndDialogueLoader.Instance.AddNpcDuringCombat(prefabForUnit, newLocation); 
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "Inspire")
        {
            // Scores a candidate cell by how many units GetNeighbourOpponents(false, …) counts
            // around it. One unit gives 0.2, two give 0.6, and three to six give 10, so the AI
            // strongly prefers crowded spots. Zero or any other count gives 0, and every other
            // skill scores a flat 1.
            int amountOfAllies = cell.GetNeighbourOpponents(false, StageObject.Cell).Count;

            switch (amountOfAllies)
            {
                case 1:
                    return 0.2f;
                case 2:
                    return 0.6f;
                case 3:
                case 4:
                case 5:
                case 6:
                    return 10f;
                default:
                    return 0f;
            }
        }

        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> ret = new List<AiCombatDesire>();
        var shouldSummon = true;
        // shouldSummon starts true. It is cleared only when this check runs and finds another
        // bannerman whose RoundsUntilSummon is still above zero.
        if (HasSummoned == false && CombatEngineTIO.Instance.mDefeatedEnemies.Count > 0)
        {
            foreach (var comrade in CombatEngineTIO.Instance.GetEnemies())
            {
                if (comrade != this && comrade is HouseBannerman)
                {
                    if((comrade as HouseBannerman).RoundsUntilSummon > 0)
                    {
                        shouldSummon = false;
                        break;
                    }
                }
            }   
        }

        ret.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, SkillsByName.GetValue("Inspire"), 1f));
        // Values 76 to 99 pass, a 24% chance when summoning is allowed. Otherwise Advance is
        // offered in its place, so only one of the two is ever requested.
        if (shouldSummon && Random.Range(0, 100) > 75)
        {
            ret.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, SkillsByName.GetValue("RequestAid"), 1f));
        }
        else
        {
            ret.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, SkillsByName.GetValue("Advance"), 1f));
        }
        return ret;
    }
}
