/*
 * Clears conditions on the other enemies adjacent to the caster and gives each a speed boost.
 * DealDamage matches GetEnemies against the caster's neighbouring cells, and DoSkill only queues
 * the animation.
 */
using System.Collections.Generic;

public class AbilityHouseCommanderUnburden : BaseSkill
{
    public AbilityHouseCommanderUnburden(BaseClass c) : base(c)
    {
        Name = "Unburden";
        mResourceSkillIcon = "";
        Description = " ";
        IdName = "Unburden";
        PreventMovement = false;
        mDamageType = ResistType.NONE;
        mResourceSkillAnimation = "Attack2";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        mRange = 1;
        CooldownRounds = 3;
        CanWeCrit = false;
    }

    protected override void DealDamage(float attackStrength)
    {
        List<Cell> cellsInRange = mLastUser.StageObject.Cell.GetNeighbours();
        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            if (enemy != mLastUser && cellsInRange.Contains(enemy.StageObject.Cell))
            {
                // Clearing comes before the buff is added, so this clear cannot remove the new
                // buff.
                enemy.ClearConditions(false, true, true);
                // Value 1.5 with the true flag is described as plus 50% speed, with duration 1.
                enemy.AddBuff(new BuffGenericStatMod(enemy, null, 1, 1.5f, "Increased Speed", "Speed Increased by 50%", CharacterEnums.CharacterSubStats.SPD, true));
            }
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HouseCommanderUnburden);
    }
}
