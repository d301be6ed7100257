/*
 * Marks the targeted enemy and gives the user a TrueSight buff, and deals no damage. DealDamage
 * holds all the effects, and upgrades scale the mark length, spirit gain, buff strength and buff
 * length. The ability can't be blocked or dodged and cannot crit.
 */
using UnityEngine;

public class AbilityTrueSight : PlayerSkill
{
    public override bool HasAttackPower
    {
        get
        {
            return false;
        }
    }

    public AbilityTrueSight(BaseClass c) : base(c)
    {
        IdName = "TrueSight";
        CanTargetEmptyCell = false;
        mResourceSkillAnimation = "Attack5";
        CanWeCrit = false;
        IsDodgeOrBlockable = false;
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DEBUFF;
        RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
    }

    protected override void DealDamage(float attackStrength)
    {
        // The unit comes from the grid. If none is found, the mark is skipped but the user still
        // gets the spirit and the buff.
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);

        if(unit != null)
        {
            // The mark lasts 3 turns with upgrade (1,0), otherwise 2.
            int turns = (CheckForUpgrade(1, 0) ? 3 : 2);

            unit.CharacterClass.AddDebuff(new DebuffMarked(unit.CharacterClass, null, turns));
        }

        if (CheckForUpgrade(1, 1))
        {
            // Upgrade (1,1) gives the user 2 spirit per cast, whether or not a unit was marked.
            mLastUser.ModifySpirit(2);
        }

        // Buff strength is 1.5 with upgrade (1,2), else 1.25. Buff length is 3 with upgrade (0,1),
        // else 2. With both upgrades this builds BuffTrueSight(user, 3, 1.5).
        float buffValue = CheckForUpgrade(1, 2) ? 1.5f : 1.25f;
        int length = CheckForUpgrade(0, 1) ? 3 : 2;

        mLastUser.AddBuff(new BuffTrueSight(mLastUser, length, buffValue));
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // The animation starts 0.1 s after the base call.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HuntressTrueSight);
    }
}
