/*
 * Speeds up the caster and adjacent units that are not IsGoodGuy, then puts the caster into the
 * combat engine's front-of-order slot. Every buff applied here has value 5 on SPD and duration 1.
 */
using UnityEngine;

public class AbilityChiefNoQuarter : BaseSkill
{
    public AbilityChiefNoQuarter(BaseClass c) : base(c)
    {
        Name = "No Quarter";
        mResourceSkillIcon = "";
        IdName = "NoQuarter";
        Description = " ";
        PreventMovement = true;
        mDamageType = ResistType.NONE;
        mResourceSkillAnimation = "Attack2";
        CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
        CooldownRounds = 4;
        CanWeCrit = false;
    }

    protected override void DealDamage(float attackStrength)
    {
        foreach (Cell c in mLastUser.StageObject.Cell.GetValidCellNeighboursWithUnits())
        {
            // Only neighbouring units with IsGoodGuy false get the buff.
            if (!c.Unit.CharacterClass.IsGoodGuy)
            {
                // Each buff carries 5 for SPD with duration 1, shown as a plus 5 speed.
                c.Unit.CharacterClass.AddBuff(new BuffGenericStatMod(c.Unit.CharacterClass, null, 1, 5f, "Increased Speed", "Speed Increased by 5", CharacterEnums.CharacterSubStats.SPD, false));
            }
        }

        mLastUser.AddBuff(new BuffGenericStatMod(mLastUser, null, 1, 5f, "Increased Speed", "Speed Increased by 5", CharacterEnums.CharacterSubStats.SPD, false));
        // Writing ForceToFrontOfOrder replaces whatever unit it held before with the caster.
        CombatEngineTIO.Instance.ForceToFrontOfOrder = mLastUser;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.OutlawChiefNoQuarter);
    }
}
