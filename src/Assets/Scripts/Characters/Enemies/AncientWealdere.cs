/*
 * Defines a melee earth-damage beast whose skills depend on the overridable WealdereType. Type 0
 * gets Headbutt, Entangle, Revitalize and Den of Thorns, type 1 loses Revitalize, and type 2 also
 * loses Den of Thorns. Skill callbacks store state in fields that the turn hooks read later. Den
 * of Thorns fills an absorb pool that DamageReductionCalculation drains and EndOfTurn drops if the
 * unit has moved. Entangle remembers one restrained target and its effect, and Revitalize starts a
 * counter that doubles the Healing Spores amount. Death ends the entangle and thorns effects, and
 * the AI desires and target scoring steer which skill is chosen.
 */
using UnityEngine;
using System.Collections.Generic;

public class AncientWealdere : BaseEnemy
{
    /// <summary>
    /// Read inside the constructor. C# dispatches virtual calls to the override even during base
    /// construction, so a subclass returning 1 or 2 changes which skills are built and which
    /// ClassName is set.
    /// </summary>
    protected virtual int WealdereType { get { return 0; } }
    /// <summary>
    /// Remaining absorb pool from Den of Thorns; zero means no shield is up.
    /// </summary>
    float denOfThornsHp = 0f;
    /// <summary>
    /// The single unit held by this Wealdere's Entangle, kept so that a recast, the debuff ending
    /// or death can lift that restrain.
    /// </summary>
    BaseClass targetOfSlow;
    GameObject DenOfThornsObject;
    GameObject EntangleObject;
    /// <summary>
    /// Set to 3 by Revitalize and decremented at every turn start. Healing Spores uses the larger
    /// amount while it stays above zero.
    /// </summary>
    int RevitalizeTurnsLeft;
    /// <summary>
    /// Cell recorded at turn start or when Den of Thorns is cast; EndOfTurn compares against it to
    /// detect movement.
    /// </summary>
    Cell CurCell;
    public override FModEvents BasicWeaponSfx { get { return FModEvents.GenericSwing; } }
    public AncientWealdere()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        Passives.Add(new CharacterPassiveDetails(CharacterPassiveEnum.HealingSpores));
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.EARTH;
        DataSubCategory = "Beasts/";
        WeaponAttack wa = new WeaponAttack("Headbutt", this);
        wa.InitWeaponAttack(ResistType.EARTH, "Headbutt", "", 1f, 1f, FModEvents.BluntedHit);
        mSkills.Add(wa);
        SimpleSkillWithCallback ssEntangle = new SimpleSkillWithCallback("WealdereEntangle", this);
        ssEntangle.InitWeaponAttack(ResistType.NONE, "Entangle", "", 0f, FModEvents.WealdereEntangle, "", 2, "Attack1", EntangleCallback, SkillTypeClassification.SPELL_DMG);
        ssEntangle.CooldownRounds = 3;
        ssEntangle.CanWeCrit = false;
        mSkills.Add(ssEntangle);
        // Only type 0 gets Revitalize.
        if (WealdereType== 0)
        {
            SimpleSkillWithCallback ssRevitalize = new SimpleSkillWithCallback("WealdereRevitalize", this);
            ssRevitalize.InitWeaponAttack(ResistType.NONE, "Revitalize", "", 0, FModEvents.WealdereRevitalize, "", 1, "Attack1", RevitalizeCallback, SkillTypeClassification.BUFF_SELF);
            ssRevitalize.CanWeCrit = false;
            ssRevitalize.CooldownRounds = 3;
            ssRevitalize.PanToTargetOnUse = false;
            ssRevitalize.ShowTargettingOnCell = false;
            mSkills.Add(ssRevitalize);
        }
        // Types 0 and 1 get Den of Thorns.
        if (WealdereType != 2)
        {
            SimpleSkillWithCallback ssThorns = new SimpleSkillWithCallback("WealdereDenOfThorns", this);
            ssThorns.InitWeaponAttack(ResistType.NONE, "Den Of Thorns", "", 0, FModEvents.WealdereDenOfThorns, "", 1, "Attack1", DenOfThornsCallback, SkillTypeClassification.BUFF_SELF);
            ssThorns.CooldownRounds = 4;
            ssThorns.CanWeCrit = false;
            ssThorns.PanToTargetOnUse = false;
            ssThorns.ShowTargettingOnCell = false;
            mSkills.Add(ssThorns);
        }
        // Any type value other than 0, 1 or 2 leaves ClassName unset here.
        switch (WealdereType)
        {
            case 0: ClassName = "AncientWealdere"; break;
            case 1: ClassName = "BuckWealdere"; break;
            case 2: ClassName = "DoeWealdere"; break;
        }
        ClassDescription = "<elementdark></elementdark>Wealdere";
        PreferredCol = CombatPositionCol.FRONT;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.Count;
    }
    /// <summary>
    /// The pool absorbs damage before it reaches HP. Example: with pool 40 and dmg 100, 60 passes
    /// through and the pool becomes 0; with pool 40 and dmg 30, nothing passes and 10 remains. The
    /// animator triggers fire only when currentlyAttacking is true.
    /// </summary>
    public override float DamageReductionCalculation(float dmg, bool currentlyAttacking)
    {
        if (denOfThornsHp>0)
        {
            float dmgThrough = Mathf.Max(0, dmg - denOfThornsHp);
            denOfThornsHp = Mathf.Max(0, denOfThornsHp - dmg);
            dmg = dmgThrough;
            if (currentlyAttacking)
            {
                if (denOfThornsHp<=0)
                {
                    DenOfThornsObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
                    DenOfThornsObject = null;
                }
                else { DenOfThornsObject.GetComponentInChildren<Animator>().SetTrigger("Extra"); }
            }
        }
            return dmg;
    }
    void RevitalizeCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Trace: after the cast the counter is 3, and the next turn starts give 2, 1, 0. The
        // boosted heal therefore lasts until the third turn start after casting.
        RevitalizeTurnsLeft = 3;
        GameObject.Instantiate(StageObject.EffectPrefabs[0]).transform.position=caster.StageObject.transform.position;
    }
    void EntangleCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Only one entangle is kept: the old effect exits and the previous target's restrain is
        // removed before the new one is applied.
        if (EntangleObject != null)
        {
            EntangleObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
        }
            if (targetOfSlow!=null)
        {
            targetOfSlow.RemoveBuffByType(ResistType.RESTRAIN);
            targetOfSlow = null;
        }
        DebuffRestrain dr = new DebuffRestrain(target, caster, 2);
        // When the restrain finishes, EntangledEnd tears down the effect and the stored target.
        dr.FinishedCallback = EntangledEnd;
        target.AddDebuff(dr);
        targetOfSlow = target;
        // Parenting to the target's stage object makes the effect follow that unit.
        EntangleObject = GameObject.Instantiate(caster.StageObject.EffectPrefabs[2], target.StageObject.transform.position, Quaternion.identity, target.StageObject.transform);
    }
    void EntangledEnd(bool lastedTillEnd, DebuffBase debuff)
    {
        // A GameObject's bool conversion is false for null and for destroyed objects, so nothing
        // runs if the effect is already gone.
        if (EntangleObject)
        {
            EntangleObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
            EntangleObject = null;
            if (targetOfSlow != null)
            {
                targetOfSlow.RemoveDebuffByType(ResistType.RESTRAIN);
                targetOfSlow = null;
            }
        }
    }
    void DenOfThornsCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // A recast replaces the den: the old visual exits, and the pool is reset below rather than
        // added to.
        if (DenOfThornsObject != null)
        {
            DenOfThornsObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
        }
        // Recording the cell at cast time means the den survives a move made earlier in the same
        // turn, but not a move made after casting.
        CurCell = StageObject.Cell;
        // Example: max HP 300 gives a 150-point pool.
        denOfThornsHp = caster.GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat * 0.5f;
        DenOfThornsObject = GameObject.Instantiate(caster.StageObject.EffectPrefabs[1], caster.StageObject.transform.position, Quaternion.identity, caster.StageObject.transform);
    }

    protected override void _OnDeath()
    {
        if (EntangleObject != null)
        {
            EntangleObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
        }
        if (targetOfSlow != null)
        {
            targetOfSlow.RemoveDebuffByType(ResistType.RESTRAIN);
            targetOfSlow = null;
        }
        if (DenOfThornsObject != null)
        {
            denOfThornsHp = 0f;
            DenOfThornsObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
            DenOfThornsObject = null;
        }
        base._OnDeath();
    }
    public override bool StartCombatTurn()
    {
        CurCell = StageObject.Cell;
        RevitalizeTurnsLeft--;
        return base.StartCombatTurn();
    }
    public override void EndOfTurn()
    {
        // Leaving the recorded cell collapses the den and zeroes its pool.
        if (CurCell != StageObject.Cell && DenOfThornsObject != null)
        {
            denOfThornsHp = 0f;
            DenOfThornsObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
            DenOfThornsObject = null;
        }
        base.EndOfTurn();
    }
    protected override int GetHealingSporePassiveAmount()
    {
        if (RevitalizeTurnsLeft > 0)
        {
            // Example: with max HP 250, this gives 100 while Revitalize is active and 50
            // otherwise; the int cast truncates.
            return (int)(GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * 0.4f);
        }
        else
        {
            return (int)(GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * 0.2f);
        }
    }

    /// <summary>
    /// Scores a target as seen from a candidate cell, with 1 as the default.
    /// </summary>
    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName=="WealdereEntangle")
        {
            if (target.HasDebuff(ResistType.RESTRAIN))
            {
                return 0;
            }
            // The result depends on neighbour order. The first neighbour that is either the target
            // itself (0) or another good-guy unit (0.5) decides, and other units are passed over.
            foreach (Cell neighbour in cell.GetValidCellNeighboursWithUnits())
            {
                if (neighbour.Unit.CharacterClass == target)
                {
                    return 0;
                }
                if (neighbour.Unit.CharacterClass.IsGoodGuy)
                {
                    return 0.5f;
                }
            }
        }
        else if (skill.IdName == "WealdereRevitalize")
        {
            // Revitalize scores 0.75 when any good-guy unit is next to the candidate cell.
            foreach (Cell neighbour in cell.GetValidCellNeighboursWithUnits())
            {
                if (neighbour.Unit.CharacterClass.IsGoodGuy)
                {
                    return 0.75f;
                }
            }
        }
        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {

        // Desires are listed in the order Revitalize, Entangle, Headbutt; Den of Thorns is not
        // among them.
        List<AiCombatDesire> aiCombatDesires = new List<AiCombatDesire>() 
        {
            new AiCombatDesire(AiCombatDesireType.BuffSelf,SkillsByName.GetValue("WealdereRevitalize")),
        };
        aiCombatDesires.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("WealdereEntangle")));
        aiCombatDesires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Headbutt")));

        return aiCombatDesires;
    }
}
