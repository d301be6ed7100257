/*
 * Defines a ranged skeleton built on SkeletonEnemy, so it keeps the bone pile and reanimation. It
 * swaps the melee skills for a single arrow shot and opts out of attacks of opportunity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CharacterEnums;

public class SkeletonArcherEnemy : SkeletonEnemy
{
    public override bool CanDoAttackOfOpportunity
    {
        get { return false; }
    }

    public SkeletonArcherEnemy()
    {
        mIsGoodGuy = false;
        this.MainDamageType = ResistType.PIERCING;

        this.Type = EnemyType.RANGED;
        this.CanBleed = false;

        // The base constructor has already added SKELETON, so a fresh list keeps that entry from
        // appearing twice.
        this.GroupClassifications = new List<EnemyGroupClassification>();
        this.GroupClassifications.Add(EnemyGroupClassification.SKELETON);

        // A new list drops the bash and ShieldBash skills inherited from SkeletonEnemy.
        mSkills = new List<BaseSkill>();

        mSkills.Add(new AbilityArrowShot("Bone Bolt", 1.0f, this));
        this.ClassName = "SkeletonArcher";
        this.ClassDescription = "<elementdark>Dark</elementdark> Undead";
        this.PreferredCol = CombatPositionCol.BACK;
        this.AwakeningSound = FModEvents.SkeletonRes;
        this.BlockDodgeSoundEffect = FModEvents.DodgeSound;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        return new List<AiCombatDesire>() { new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName["Quickdraw"], 1f) };
    }
}
