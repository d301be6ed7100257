/*
 * Defines an arcing frost attack that slows or freezes whoever it damages, plus an ice terrain
 * cell type that registers itself in a shared static list. GetTargettedCells picks the arc on the
 * caster's left or right, and DealDamage attacks it. InformFinalDamageAmountDealt adds the
 * follow-up debuff to each damaged target. IceTerrainCell keeps IceCells in step with which ice
 * cells are enabled, and Frostcall reads that list.
 */
using System.Collections.Generic;

public class AbilityHoarwulfFrostBreath : BaseSkill
{
    public AbilityHoarwulfFrostBreath(BaseClass c) : base(c)
    {
        IdName = "FrostBreath";
        Name = "Frost Breath";
        mResourceSkillIcon = "";
        Description = " ";
        mDamageType = ResistType.FREEZE;
        mDamageStrength = 1.0f;
        mCooldownRounds = 2;
        mResourceSkillAnimation = "Attack1";
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        mRange = 1;
    }
    public override void InformFinalDamageAmountDealt(BaseClass target, float amount)
    {
        base.InformFinalDamageAmountDealt(target, amount);

        // Freeze with stacking, but specifically NOT adding the 'frostbite' debuff. That is for player uses only
        if (target.HasDebuff(ResistType.SLOW) || target.HasDebuff(ResistType.FREEZE))
        {
            // Slow is removed before freezing, so the target ends frozen without slow; a target
            // that is already frozen gets another frozen debuff.
            target.RemoveDebuffByType(ResistType.SLOW);
            target.AddDebuff(new DebuffFrozen(target, null, 2));
        }
        // Slow if we didnt get frost
        else
        {
            // A first hit on an unaffected target gives slow with duration 3, and a second hit
            // then freezes.
            target.AddDebuff(new DebuffSlow(target, null, 3));
        }
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        // The arc is taken from the caster's neighbour in direction 3 when the target is right of
        // the caster on x, else direction 0.
        return GetNeighborCellsInArc(targetCell.transform.position.x > castingCell.transform.position.x ? castingCell.GetCelInDirection(3) : castingCell.GetCelInDirection(0));
    }

    protected override void DealDamage(float attackStrength)
    {
        // The sound plays only when DoAttackAdjacentCells returns at least one hit target.
        if (DoAttackAdjacentCells(1f, 0.3f).Count > 0)
            FModSounds.Instance.PlayOneShot(FModEvents.Count, mLastUser.StageObject.transform.position);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HoarwulfFrostBreath);
    }
}

internal class IceTerrainCell : AvoidCell
{
    /// <summary>
    /// Static, so it spans all instances, and entries leave only through OnDisable or a direct
    /// removal such as Frostcall's.
    /// </summary>
    public static List<IceTerrainCell> IceCells = new List<IceTerrainCell>();

    public override void OnEnable()
    {
        base.OnEnable();

        // Each enabled ice cell joins the list; Unity pairs this with OnDisable, which takes it
        // out again.
        IceCells.Add(this);
        FadeIn();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        IceCells.Remove(this);
    }
}
