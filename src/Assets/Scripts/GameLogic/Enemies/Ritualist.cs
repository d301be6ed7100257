/*
 * Necromancer support enemy that spends soul fragments on a group buff and on healing. It starts
 * with one GainFragment call. Communion is a 5-turn channel, and while it runs DoCombatAi queues
 * only EndCommunion. EndCommunion spends 3 fragments and gives every other enemy a 2-round attack
 * buff. The static HasSummonedThisBattle flag lets Communion start once per battle across all
 * Ritualists.
 */
using System.Collections.Generic;
using CharacterEnums;
using UnityEngine;

public class Ritualist : SoulFragmentUser
{
    /// <summary>
    /// Because this is static, one Ritualist starting Communion stops every other Ritualist from
    /// starting it until the next encounter begins.
    /// </summary>
    public static bool HasSummonedThisBattle;
    protected override bool CanShowViolentDeath => true;

    public Ritualist()
    {
        mIsGoodGuy = false;

        MainDamageType = ResistType.DARK;
        Type = EnemyType.RANGED;
        CanBleed = true;

        mSkills.Add(new AbilitySoulConjurerAbsorb(this, 5));
        var heal = new SimpleSkillWithCallback("Heal", this);
        heal.InitWeaponAttack(ResistType.NONE, "Rite Of Life", "", 0, FModEvents.RitualistRiteOfLife, "",
            1, "Attack1", HealCallback, SkillTypeClassification.SPELL_BUFF);
        heal.CanTargetAlly = true;
        heal.CanWeCrit = false;
        heal.ShowTargettingOnCell = false;
        mSkills.Add(heal);
        
        var channel = new SimpleSkillWithCallback("Channel", this);
        channel.InitWeaponAttack(ResistType.NONE, "Communion", "", 0, FModEvents.RitualistCommunionStart,
            "",
            1, "Channel0", ChannelStart, SkillTypeClassification.SPELL_BUFF);
        channel.AnimationIsBool = true;
        channel.CooldownRounds = 4;
        channel.PreventMovement = true;
        channel.CanWeCrit = false;
        channel.ChannelTurnLength = 5;
        channel.ShowTargettingOnCell = false;
        
        mSkills.Add(channel);
        var endChannel = new SimpleSkillWithCallback("EndCommunion", this);
        endChannel.InitWeaponAttack(ResistType.NONE, "Communion", "", 0, FModEvents.RitualistCommunionSpell,
            "",
            1, "Attack2", EndCommunion, SkillTypeClassification.SPELL_BUFF );
        endChannel.PreventMovement = true;
        endChannel.ShowTargettingOnCell = false;
        
        mSkills.Add(endChannel);
        ClassName = "Ritualist";
        ClassDescription = "Necromancer";
        PreferredCol = CombatPositionCol.FRONT;

        BlockDodgeSoundEffect = FModEvents.DodgeSound;
    }

    public void ChannelStart(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        HasSummonedThisBattle = true;
    }

    public override void StartNewCombatEncounter()
    {
        base.StartNewCombatEncounter();
        // The base method runs first, then the shared flag is reset for the new encounter.
        HasSummonedThisBattle = false;
    }

    public void EndCommunion(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        UseFragment(3);
        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            if (enemy != this)
            {
                // The Ritualist skips itself, so only the other units from GetEnemies() get the
                // 1.5 attack buff for 2 rounds.
                enemy.AddBuff(new BuffAttack(enemy, null, 2, 1.5f));
            }
        }
        // This ends the looping channel animation that Communion started through AnimationIsBool.
        SetAnimBool("Channel0", false);
    }

    public void HealCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        UseFragment(2);
        Unit healTarget = null;

        // The unit with the lowest current HP among those returned next to the Ritualist's own
        // cell is chosen. A tie keeps the first one found.
        foreach (var allyNeighbour in StageObject.Cell.GetNeighbourOpponents(false, StageObject.Cell))
        {
            if (healTarget == null || healTarget.CharacterClass.GetCurrentSubStat(CharacterSubStats.HP) > allyNeighbour.CharacterClass.GetCurrentSubStat(CharacterSubStats.HP))
            {
                healTarget = allyNeighbour;
            }
        }

        if (healTarget != null)
        {
            // The amount scales with the Ritualist's own max HP, not the target's. Example: 200
            // max HP heals 150.
            var healAmount = (float) GetMaxSubStat(CharacterSubStats.HP) * 0.75f;
            healTarget.CharacterClass.HealSelf(Utility.RoundToInt(healAmount));
        }
    }

    public override void Init(bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1)
    {
        base.Init(isLoadedFromFile, firstName, lastName);
        GainFragment();
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "Heal")
        {
            float viabilityRating = 0;
            // Only units below 70% HP count, and each scores 2 minus its HP fraction; the best
            // score is kept. Example: one unit at 40% scores 1.6. So any valid heal scores above
            // 1.3, and none scores 0.
            foreach(Unit ally in cell.GetNeighbourOpponents(false, StageObject.Cell))
            {
                if(ally.CharacterClass.GetCurStatPercent(CharacterSubStats.HP) < 0.7f)
                {
                    float healingNeeded = 2 - ally.CharacterClass.GetCurStatPercent(CharacterSubStats.HP);
                    if (healingNeeded > viabilityRating)
                        viabilityRating = healingNeeded;
                }
            }
            return viabilityRating;
        }
        return 1;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        var cons = new List<AiCombatDesire>();
        if (IsChanneling())
        {
            var endCommunionDesire = new AiCombatDesire(AiCombatDesireType.SummonUnit, SkillsByName.GetValue<string, BaseSkill>("EndCommunion"));
            endCommunionDesire.CanStillAttackWithoutTarget = true;
            cons.Add(endCommunionDesire);
        }
        else
        {
            // Communion needs at least 4 fragments, one more than EndCommunion spends, and only if
            // no Ritualist has started it this battle.
            if (NumFragments >= 4 && !HasSummonedThisBattle)
            {
                var summonDesire = new AiCombatDesire(AiCombatDesireType.SummonUnit, SkillsByName.GetValue<string, BaseSkill>("Channel"));
                summonDesire.CanStillAttackWithoutTarget = true;
                cons.Add(summonDesire);
            }

            // Heal is offered at 3 or more fragments even though it costs 2.
            if (NumFragments >= 3)
            {
                var healDesire = new AiCombatDesire(AiCombatDesireType.SummonUnit, SkillsByName.GetValue<string, BaseSkill>("Heal"));
                cons.Add(healDesire);
            }

            cons.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue<string, BaseSkill>("SoulReave")));
        }

        return cons;
    }
}
