/*
 * Defines a fire beast whose variant number, CharionType, decides in the constructor its class
 * name and which skills and passives it gets. A Fire Claw hit can shove the target sideways. Vent
 * re-applies burns on neighbours. Volatile deals fire damage to each adjacent unit, and its misc
 * callback then deals heavy damage to the caster. DoCombatAi picks among these skills each turn,
 * and ConsiderTargetViabilityFromCell scores candidate cells for Heat Wave and Blaze so the AI
 * aims them along lines and arcs of heroes.
 */
using System;
using System.Collections.Generic;

public class CharionBehemoth : BaseEnemy
{
    bool ForceVolatile;

    /// <summary>
    /// CharionType is a virtual property, so an override in a derived class already applies while
    /// this constructor runs. Variant 0 gets Heat Wave but no Volatile passive, variant 2 gets no
    /// Blaze, and variant 1 gets Volatile and Blaze but not Heat Wave.
    /// </summary>
    public CharionBehemoth()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;

        if(CharionType != 0)
        {
            Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.Volatile,0,3));
        }

        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.FIRE;

        DataSubCategory = "Beasts/";

        WeaponAttack firelaw = new WeaponAttack("CharionBehemothFireClaw", this);
        firelaw.InitWeaponAttack(ResistType.FIRE, "Fire Claw", "", 1.0f, 1f, FModEvents.CharionFireClaw, "", 1, "Attack0", new WeaponAttack.OnHitCallback(this.OnHitCallback));
        mSkills.Add(firelaw);

        if(CharionType != 2)
            mSkills.Add(new AbilityCharionBlaze(this));


        // Volatile is classed as a self buff and has movement, crits, camera panning and cell
        // targeting turned off, yet its hit callback damages every neighbour.
        SimpleSkillWithCallback volatileSkill = new SimpleSkillWithCallback("CharionBehemothVolatile", this);
        volatileSkill.InitWeaponAttack(ResistType.FIRE, "Volatile", "", 0f, FModEvents.CharionExplode, "", 3, "Attack4", new SimpleSkillWithCallback.OnHitCallback(this.VolatileCallback), SkillTypeClassification.BUFF_SELF);
        volatileSkill.PreventMovement = true;
        volatileSkill.CanWeCrit = false;
        volatileSkill.PanToTargetOnUse = volatileSkill.ShowTargettingOnCell = false;
        // MiscCB attaches the self damage in VolatileExplodeOverCB to this skill, separately from
        // the damage to neighbours in VolatileCallback.
        volatileSkill.MiscCB = this.VolatileExplodeOverCB;
        mSkills.Add(volatileSkill);

       SimpleSkillWithCallback ventSkill = new SimpleSkillWithCallback("CharionBehemothVent", this);
        ventSkill.InitWeaponAttack(ResistType.FIRE, "Vent", "", 0f, FModEvents.CharionVent, "", 1, "Attack1", new SimpleSkillWithCallback.OnHitCallback(this.VentCallback), SkillTypeClassification.BUFF_SELF);
        ventSkill.PreventMovement = true;
        ventSkill.PanToTargetOnUse = ventSkill.ShowTargettingOnCell = false;
        ventSkill.CanWeCrit = false;
        mSkills.Add(ventSkill);

        if(CharionType == 0)
            mSkills.Add(new AbilityCharionHeatwave("CharionBehemothHeatWave", this));


        // Only the values 0, 1 and 2 set a class name; the same value chose the skills above.
        switch(CharionType)
        {
            case 0:
                ClassName = "CharionBehemoth";
                break;
            case 1:
                ClassName = "MatureCharion";
                break;
            case 2:
                ClassName = "CharionBroodling";
                break;
        }
            
        ClassDescription = "<elementdark></elementdark>Charion";
        PreferredCol = CombatPositionCol.FRONT;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.CharionDeath;
    }

    /// <summary>
    /// Turns a Fire Claw hit on a diagonal neighbour into a sideways shove. UP_LEFT or DOWN_LEFT
    /// maps to LEFT, and UP_RIGHT or DOWN_RIGHT maps to RIGHT. The target then moves into the
    /// caster's own neighbour on that side, so a target up-left of the caster lands directly left
    /// of it. A target straight left or right, or in any other direction, is not moved. The method
    /// returns 0 on every path.
    /// </summary>
    public float OnHitCallback(BaseClass target, bool didWeCrit, float damageDealt)
    {
        
        HexDirection characterPosition = Hexagon.GetHexDirection(this.StageObject.Cell, target.StageObject.Cell);
        if(characterPosition == HexDirection.DOWN_LEFT || characterPosition ==HexDirection.UP_LEFT)
        {
            characterPosition = HexDirection.LEFT;
        }
        else if(characterPosition == HexDirection.DOWN_RIGHT || characterPosition == HexDirection.UP_RIGHT)
        {
            characterPosition = HexDirection.RIGHT;
        }
        else
            return 0f;
        Cell cell = this.StageObject.Cell.GetCelInDirection(characterPosition);
        // A null cell at the grid edge, an invalid hex or an occupied cell cancels the shove.
        if (cell != null && cell.ValidHexInCombat && !cell.IsTaken)
        {
            target.StageObject.KnockbackCharacterToCell(cell);
            return 0f;
        }
        return 0f;
    }

    /// <summary>
    /// Zeroes VarNum on the Volatile passive, then re-applies burn to each neighbouring unit of
    /// either side that already has a burn; units without a burn are left alone.
    /// </summary>
    void VentCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // This guard matches the constructor, which adds Volatile only when CharionType is not 0,
        // so Find only runs when that passive exists.
        if(CharionType!= 0)
        {
            Passives.Find(p => p.Passive == CharacterPassiveEnum.Volatile).VarNum = 0;
        }
        foreach(Cell cell in caster.StageObject.Cell.GetValidCellNeighbours())
        {
            Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
            if(u != null)
            {
                if(u.CharacterClass.HasDebuff(ResistType.BURN))
                {
                    u.CharacterClass.ApplyBurnToTarget(3, 1, this);
                }
            }
        }
        
    }
    /// <summary>
    /// Sets ShowViolentDeath, then deals fire damage to each unit in a valid neighbouring cell. The
    /// amount comes from the skill's GetDamageAmount for the caster, and allies are hit too because
    /// no side check is made.
    /// </summary>
    void VolatileCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {


        ShowViolentDeath = true;
        foreach (Cell cell in caster.StageObject.Cell.GetValidCellNeighbours())
        {
            Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
            if (u != null)
            {
                u.CharacterClass.TakeDamage(s, ResistType.FIRE, s.GetDamageAmount(caster), this, false);
            }
        }
    }
    /// <summary>
    /// Deals 9999 fire damage to the caster itself, with no skill or source attached.
    /// </summary>
    void VolatileExplodeOverCB(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        caster.TakeDamage(null, ResistType.FIRE, 9999, null, false);
    }

    /// <summary>
    /// Runs the base handling first, then records in ForceVolatile that the Volatile passive has
    /// fired.
    /// </summary>
    public override void HandlePassiveCallback(CharacterPassiveDetails passive)
    {
        base.HandlePassiveCallback(passive);

        CharacterPassiveEnum characterPassiveEnum = passive.Passive;
        if (characterPassiveEnum == CharacterPassiveEnum.Volatile)
        {
            this.ForceVolatile = true;
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        
        // Heat Wave scores a cell only when the target lies straight left or right of it. The two
        // cells after the candidate in that direction must exist and hold no unit from the
        // Charion's side, and each hero found there adds 0.9. The cell after those two must also
        // exist and be empty. Two heroes followed by an empty cell score 1.8, one hero with a gap
        // and then an empty cell scores 0.9, and an ally in the path scores 0.
        if(skill.IdName == "CharionBehemothHeatWave")
        { 
            HexDirection d = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
            float returnvalue = 0f;
            if (d == HexDirection.RIGHT || d == HexDirection.LEFT)
            {

                Cell nextcell = cell.GetCelInDirection(d);
                for (int i = 0; i < 2; i++)
                {
                    if(nextcell == null)
                        return 0;
                    if(nextcell.Unit != null)
                    {
                        if(!nextcell.Unit.CharacterClass.IsGoodGuy)
                        {
                            return 0;
                        }
                        returnvalue += .9f;
                    }
                    nextcell = nextcell.GetCelInDirection(d);
                }
                if (nextcell == null || nextcell.IsTaken)
                    return 0;   /*prevent abuse of region edges*/

                return returnvalue;
            }
            return 0;
            
        }
        // Blaze uses the shared arc scorer; every other skill gets a neutral 1.
        if (skill.IdName == "Blaze")
            return TioAiPlayer.CellValueForArcInFrontOf(skill, cell, target, true);
        return 1f;
    }


    
    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> returnvalue = new List<AiCombatDesire>();
        // On a 50% roll (0–99 below 50), after a round spent on Blaze or Heat Wave, Vent is the
        // only desire returned. Otherwise Blaze, Heat Wave and Fire Claw are offered in that
        // order, each with weight 1.
        if (UnityEngine.Random.Range(0, 100) < 50 && SkillUsedLastRound != null)
        {
            if (SkillUsedLastRound.IdName == "Blaze" || SkillUsedLastRound.IdName == "CharionBehemothHeatWave")
            {
                returnvalue.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("CharionBehemothVent"), 1));
                return returnvalue;
            }
        }


        returnvalue.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("Blaze"), 1));

        AiCombatDesire big = new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("CharionBehemothHeatWave"), 1);
        returnvalue.Add(big);



        returnvalue.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("CharionBehemothFireClaw"), 1));
        return returnvalue;
    }
    /// <summary>
    /// Variant selector read by the constructor and VentCallback; this class is variant 0.
    /// </summary>
    protected virtual int CharionType { get { return 0; } }
    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.GenericSwing;
        }
    }
}
