/*
 * Necromancer boss that earns soul fragments from its attacks and spends them on summoning. It
 * starts with 2 fragments. Raise Dead costs 5, and the AI only picks it at 5 or more. Soul Siphon
 * takes two turns: the channel skill warns the neighbouring hexes and sets siphonChanneling. On
 * its next turn DoCombatAi sees the flag and queues the Siphon release. The release damages
 * adjacent units, heals the boss and adds a fragment per hit. Wither turns a target's Decay debuff
 * into a large necrotic hit.
 */
using System.Collections.Generic;
using CharacterEnums;
using FMOD.Studio;
using UnityEngine;

public class NecromancerBoss : SoulFragmentUser
{
    /// <summary>
    /// This flag is set when the Siphon channel starts and read by DoCombatAi. SiphonDamageCallback
    /// and InterruptCasting clear it.
    /// </summary>
    public bool siphonChanneling = false;

    /// <summary>
    /// This field is kept so DoCombatAi can clear IsCurrentlyChanneling before releasing the
    /// siphon.
    /// </summary>
    private SimpleSkillWithCallback SiphonChannel;

    public NecromancerBoss()
    {
        mIsGoodGuy = false;

        MainDamageType = ResistType.DARK;
        Type = EnemyType.RANGED;
        CanBleed = true;
        //a "free strike"
        var absorb = new AbilitySoulConjurerAbsorb(this, 3);
        absorb.Sound = FModEvents.DeathLordSoulReave;
        AttackOfOpportunitySkill = absorb;
        mSkills.Add(absorb);

        var summon = new AbilitySummonSkeleton(this, new[] { EnemyIds.Skeleton, EnemyIds.SkeletonArcher }, 3, SummonCallback);
        summon.PanToTargetOnUse = summon.ShowTargettingOnCell = false;
        summon.Sound = FModEvents.DeathLordRaiseDead;
        mSkills.Add(summon);

        SiphonChannel = new SimpleSkillWithCallback("SiphonChannel", this);
        SiphonChannel.InitWeaponAttack(ResistType.NECROTIC, "Soul Siphon", "",
            0, FModEvents.DeathLordSiphonChannel, "", 1, "Channel0", SiphonCallback, SkillTypeClassification.BUFF_SELF);
        SiphonChannel.PanToTargetOnUse = SiphonChannel.ShowTargettingOnCell = false;
        SiphonChannel.AnimationIsBool = true;
        SiphonChannel.ChannelTurnLength = 4;
        SiphonChannel.CooldownRounds = 3;
        mSkills.Add(SiphonChannel);
        var siphonDmg = new SimpleSkillWithCallback("Siphon", this);
        siphonDmg.InitWeaponAttack(ResistType.NECROTIC, "Soul Siphon", "", 0, FModEvents.DeathLordSiphonAttack,
            "", 1, "Attack3", SiphonDamageCallback, SkillTypeClassification.MELEE_DMG);
        siphonDmg.PanToTargetOnUse = siphonDmg.ShowTargettingOnCell = false;
        siphonDmg.PreventMovement = true;
        siphonDmg.CanTargetSelf = true;
        mSkills.Add(siphonDmg);

        var wither = new SimpleSkillWithCallback("Wither", this);
        wither.InitWeaponAttack(ResistType.NECROTIC, "Wither", "", 0, FModEvents.DeathLordWither,
            "", 99, "Attack2", WitherCallback, SkillTypeClassification.RANGE_DMG);
        SiphonChannel.CooldownRounds = 2;
        wither.PreventMovement = true;
        mSkills.Add(wither);

        ClassName = "DeathLord";
        ClassDescription = "<elementdark>Dark</elementdark> Necromancer";
        PreferredCol = CombatPositionCol.FRONT;

        DeathCry = FModEvents.DeathLordDying;
        BlockDodgeSoundEffect = FModEvents.ClothDodge;
    }


    public override void InterruptCasting(List<ResistType> conditionsToRemove)
    {
        base.InterruptCasting(conditionsToRemove);
        // This clears the flag on interrupt, so a broken channel does not lead to a Siphon release
        // next turn.
        siphonChanneling = false;
    }

    private void SummonCallback()
    {
        // Each summon spends 5 fragments, which matches the NumFragments >= 5 check in DoCombatAi.
        UseFragment(5);
    }

    public override void Init(bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1)
    {
        base.Init(isLoadedFromFile, firstName, lastName);
        // The boss starts every fight with 2 fragments.
        GainFragment(2);
    }


    public void SiphonCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        SetChanneledTargets();
        siphonChanneling = true;
    }

    public override void SetChanneledTargets()
    {
        base.SetChanneledTargets();
        // Every valid neighbouring hex gets an attack warning, matching the cells that
        // SiphonDamageCallback later hits.
        foreach (var hexagon in StageObject.Cell.GetValidCellNeighbours())
        {
            AddHexAttackWarning(hexagon as MyHexagon);
        }
    }

    public void WitherCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Wither does nothing unless the target has a Decay debuff; the scoring gives such targets
        // 0.
        var decay = target.CurrentDebuffs.Find(d => d.Type == ResistType.DECAY) as DebuffDecay;
        if (decay != null)
        {
            var hit = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/DeathLord/Attack1/WitherHitEffect.prefab"), target.StageObject.GetCenterOfCharacter().position, Quaternion.identity,
                target.StageObject.transform);
            hit.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = s;
            // The effect is mirrored when the caster stands right of the target, so it points
            // toward the target.
            var horzScale = caster.StageObject.CharacterUnit.Cell.transform.position.x >
                target.StageObject.Cell.transform.position.x
                    ? -1
                    : 1;
            hit.transform.localScale = new Vector3(horzScale, 1, 1);

            GainFragment(1);
            // Damage is the 250% weapon amount times the Decay value. Example: a Decay value of 3
            // deals three times a 2.5x hit. The debuff is removed afterward, so the bonus is used
            // once.
            target.TakeDamage(s, ResistType.NECROTIC, s.GetDamageAmount(caster, 2.5f) * decay.Value, this);
            target.RemoveDebuffByType(ResistType.DECAY);
        }
    }

    public void SiphonDamageCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        siphonChanneling = false;
        SetAnimBool("Channel0", false);
        var hitCount = 0;
        // Every unit on a neighbouring cell is hit, whatever side it is on.
        foreach (var cell in caster.StageObject.Cell.GetValidCellNeighbours())
        {
            if (cell != null)
            {
                var cellGridUnitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
                if (cellGridUnitOfCell != null)
                {
                    hitCount++;
                    cellGridUnitOfCell.CharacterClass.TakeDamage(s, ResistType.NECROTIC, s.GetDamageAmount(caster, 1.5f), this);
                }
            }
        }

        if (hitCount > 0)
        {
            // Example: three units hit heal 450 HP and add 3 fragments. A release that hits
            // nothing does neither.
            HealSelf(150*hitCount);
            GainFragment(hitCount);
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "Wither")
        {
            if (target.HasDebuff(ResistType.DECAY))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        if (skill.IdName == "SiphonChannel")
        {
            // Example: two adjacent opponents score 1.2 and three or more score 5. Fewer than two
            // score 0, so the channel is skipped.
            var neighbourUnitNum = cell.GetNeighbourOpponents(true, StageObject.Cell).Count;
            if (neighbourUnitNum == 2)
            {
                return 1.2f;
            }
            if (neighbourUnitNum > 2)
            {
                return 5;
            }
            return 0;
        }

        return 1;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        var cons = new List<AiCombatDesire>();
        if (siphonChanneling)
        {
            // The channel flag is cleared before the release, so Siphon can be chosen as this
            // turn's action. CanStillAttackWithoutTarget lets it fire even with no target.
            SiphonChannel.IsCurrentlyChanneling = false;
            var siphonAttack = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue<string, BaseSkill>("Siphon"));
            siphonAttack.CanStillAttackWithoutTarget = true;
            cons.Add(siphonAttack);
        }
        else
        {
            //Use this early on, but make sure that this enemies soul doesnt leave, wouldnt be pretty
            //to have him stand there with a summoning circle with no summoned skeleton
            if (NumFragments >= 5)
            {
                cons.Add(new AiCombatDesire(AiCombatDesireType.SummonUnit, SkillsByName.GetValue<string, BaseSkill>("RaiseDead")));
            }

            cons.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue<string, BaseSkill>("SiphonChannel")));

            //If party member has decay we prioritize this, to try to make this ability useful as often as possible, but still
            //see if we want to use the two other damage spells first
            var hasAnythingToWitherOn = false;
            foreach (var character in PartyManager.Instance.GetCurrentAliveParty())
            {
                if (character.HasDebuff(ResistType.DECAY))
                {
                    hasAnythingToWitherOn = true;
                    break;
                }
            }
            if (hasAnythingToWitherOn)
            {
                var witherAttack = new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue<string, BaseSkill>("Wither"));
                cons.Add(witherAttack);
            }

            var spellReaveAttack = new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue<string, BaseSkill>("SoulReave"));
            cons.Add(spellReaveAttack);
        }

        return cons;
    }
}
