/*
 * Defines a wraith melee enemy with two skills. Wail damages nearby opponents and drains 5 spirit
 * from each one hit. Terrorize, which has a three-round cooldown and cannot crit, fears the target
 * and a good guy standing directly behind it. ConsiderTargetViabilityFromCell gives the AI a score
 * for each skill from a candidate cell, and DoCombatAi offers both skills with equal weight.
 */
using System.Collections.Generic;

public class SpectralWeeper : BaseEnemy
{
    public override FModEvents BasicWeaponSfx => FModEvents.Count;
    protected override bool CanShowViolentDeath => false;

    public SpectralWeeper()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.DARK;
        mCanBeHitWithAttackOfOpportunity = false;
        TeleportOnMove = true;
        SimpleSkillWithCallback wail = new SimpleSkillWithCallback("Wail", this);
        wail.InitWeaponAttack(ResistType.SPIRIT, "Wail",
            "", 0, FModEvents.SpectralWeeperWail, "",
            1, "Attack0", OnWail,
            SkillTypeClassification.MELEE_DMG, null);
        wail.ShowTargettingOnCell = false;
        mSkills.Add(wail);
        AttackOfOpportunitySkill = wail;

        SimpleSkillWithCallback terrorize = new SimpleSkillWithCallback("Terrorize", this);
        terrorize.InitWeaponAttack(ResistType.DARK, "Terrorize",
            "", 0, FModEvents.SpectralWeeperTerror, "",
            1, "Attack1", OnTerrorize,
            SkillTypeClassification.MELEE_DMG, null);
        terrorize.CooldownRounds = 3;
        terrorize.ShowTargettingOnCell = false;
        terrorize.CanWeCrit = false;
        mSkills.Add(terrorize);

        ClassName = "SpectralWeeper";
        ClassDescription = "<elementdark></elementdark>Wraith";
        PreferredCol = CombatPositionCol.FRONT;
        CanBleed = false;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
    }

    public override void OnTeleport()
    {
        base.OnTeleport();
        FModSounds.Instance.PlayOneShot(FModEvents.SpectralReaperTeleport);
    }

    public void OnWail(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // During an attack of opportunity, only the provoking target is hit. On the unit's own
        // turn, the wail hits every neighbouring opponent of the caster's cell. Each hit for which
        // ApplyDmgToTarget returns non-null also lowers that unit's spirit by 5.
        if(BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            if (s.ApplyDmgToTarget(1, (Unit)target.StageObject) != null)
                target.ModifySpirit(-5);
        }
        else
        {
            foreach (Unit u in caster.StageObject.Cell.GetNeighbourOpponents(true, StageObject.Cell))
            {
                if (s.ApplyDmgToTarget(1, u) != null)
                    u.CharacterClass.ModifySpirit(-5);
            }
        }
    }

    public void OnTerrorize(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        List<Cell> cells = new List<Cell>();
        cells.Add(target.StageObject.Cell);
        // The second cell lies directly behind the target, one more step along the
        // caster-to-target direction. It is added only when it exists and is a valid combat hex.
        Cell n = cells[0].GetCelInDirection(Hexagon.GetHexDirection(caster.StageObject.Cell, cells[0]));
        if (n != null && n.ValidHexInCombat)
        {
            cells.Add(n);
        }

        foreach (Cell c in cells)
        {
            // Fear with argument 1 goes only to good-guy units that are not knocked down and can
            // be feared.
            if (c.Unit != null && !c.Unit.CharacterClass.IsKnockedDown &&
                c.Unit.CharacterClass.IsGoodGuy && c.Unit.CharacterClass.CanBeFeared)
            {
                c.Unit.CharacterClass.AddDebuff(new DebuffFear(c.Unit.CharacterClass, caster, 1));
            }
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if(skill.IdName == "Terrorize")
        {
            if (target.IsKnockedDown)
                return 0;
            // Example: a target with another good guy standing behind it scores 0.75 + 0.3 = 1.05,
            // and a knocked-down target scores 0.
            float score = 0.75f;
            Cell n = target.StageObject.Cell.GetCelInDirection(Hexagon.GetHexDirection(cell, target.StageObject.Cell));
            if (n != null && n.ValidHexInCombat && n.Unit != null && n.Unit.CharacterClass.IsGoodGuy)
                score += 0.3f;
            return score;
        }
        if (skill.IdName == "Wail")
        {
            // Example: three neighbouring opponents at the candidate cell give 0.6 + 3 × 0.2 =
            // 1.2, and none give 0.6.
            return 0.6f + (cell.GetNeighbourOpponents(true, StageObject.Cell).Count * 0.2f);
        }
        return 1;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        return new List<AiCombatDesire>()
        {
            new AiCombatDesire(AiCombatDesireType.MeleeAttack ,SkillsByName.GetValue("Terrorize", null), 1),
            new AiCombatDesire(AiCombatDesireType.MeleeAttack ,SkillsByName.GetValue("Wail", null), 1),
        };
    }
}
