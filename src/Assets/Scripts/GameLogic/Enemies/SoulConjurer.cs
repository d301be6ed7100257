/*
 * Necromancer enemy that starts with one fragment and builds up to a summon. At 5 fragments or
 * more, DoCombatAi returns only the Raise Dead desire, which is allowed to fire without a target.
 * Raise Dead spends 3 fragments through SummonCallback. Below 5 the enemy only uses Soul Reave.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoulConjurerEnemy : SoulFragmentUser
{
    protected override bool CanShowViolentDeath => false;
    public SoulConjurerEnemy()
    {
        mIsGoodGuy = false;

        MainDamageType = ResistType.DARK;
        Type = EnemyType.RANGED;
        CanBleed = true;

        mSkills.Add(new AbilitySoulConjurerAbsorb(this, 5));
        var summon = new AbilitySummonSkeleton(this, new[] { EnemyIds.Skeleton, EnemyIds.SkeletonArcher }, 1, SummonCallback);
        mSkills.Add(summon);

        ClassName = "SoulConjurer";
        ClassDescription = "<elementdark>Dark</elementdark> Necromancer";
        PreferredCol = CombatPositionCol.FRONT;
        
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
    }

    private void SummonCallback()
    {
        UseFragment(3);
    }

    public override void Init(bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1)
    {
        base.Init(isLoadedFromFile, firstName, lastName);
        GainFragment();
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        var cons = new List<AiCombatDesire>();
        if (NumFragments >= 5)
        {
            //Use this early on, but make sure that this enemies soul doesnt leave, wouldnt be pretty
            //to have him stand there with a summoning circle with no summoned skeleton
            var summonDesire = new AiCombatDesire(AiCombatDesireType.SummonUnit, SkillsByName.GetValue<string, BaseSkill>("RaiseDead"));
            summonDesire.CanStillAttackWithoutTarget = true;
            cons.Add(summonDesire);
        }
        else
        {
            cons.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue<string, BaseSkill>("SoulReave")));
        }

        return cons;
    }
}
