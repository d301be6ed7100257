/*
 * Defines a plain melee skeleton with one piercing attack. It derives from BaseEnemy, not
 * SkeletonEnemy, so it has no bone pile.
 */
using System;
using UnityEngine;
using CharacterEnums;

public class SkeletonBruteEnemy : BaseEnemy
{
    public SkeletonBruteEnemy()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;
        this.CanBleed = false;

        this.GroupClassifications.Add(EnemyGroupClassification.SKELETON);
        WeaponAttack wa = new WeaponAttack(this);
        wa.InitWeaponAttack(ResistType.PIERCING, "Attack", "I dunno", 1f);
        mSkills.Add(wa);

        this.ClassName = "SkeletonBrute";
        this.ClassDescription = "<elementdark>Dark</elementdark> Undead";
        this.PreferredCol = CombatPositionCol.FRONT;
    }

    /// <summary>
    /// Matches on the display Name, not an id, and returns the first match, or null when none
    /// matches.
    /// </summary>
    public override BaseSkill SelectAbility(string abilityName)
    {
        foreach (BaseSkill item in mSkills)
        {
            if (abilityName == item.Name)
                return item;
        }
        return null;
    }
}
