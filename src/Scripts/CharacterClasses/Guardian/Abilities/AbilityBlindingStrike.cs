/*
 * Deals spell damage to one target and blinds it. DoSkill schedules DoAnimation. PrepareDamage
 * spawns the strike effect and hands this skill to the effect's AbilityArtPrefabBase.
 * AdditionalDamageCallback resolves the hit against the unit or obstacle on mLastCellTargetted.
 * With upgrade (1,2), a target that is channelling also has its cast interrupted.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityBlindingStrike : PlayerSkill
{
    public AbilityBlindingStrike(BaseClass c) : base(c)
    {
        IdName = "BlindingStrike";
        mResourceSkillAnimation = "Attack4";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.2f);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DURATION, 1f); // +1 duration
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DURATION, 1f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
    }

    public override void AdditionalDamageCallback()
    {
        // When the target cell is empty, the strike goes to the obstacles on it instead.
        if (CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted) != null)
        {
            BaseClass unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;

            // A blocked or dodged hit skips the damage, the interrupt, the blind and the blood.
            if (!CheckForBlockOrDodge(unit))
            {
                float value = GetDamageAmount(mLastUser, mDamageStrength);
                bool isCrit = false;

                if(_CheckForCrit(mLastUser, unit))
                {
                    isCrit = true;
                    value = GetCritDamageAmount(value);
                }

                // Upgrade (1,2) interrupts a channelling target before damage is applied, passing
                // CHARM and SLEEP as the resist types.
                if (CheckForUpgrade(1, 2) && unit.IsChanneling())
                {
                    List<ResistType> list = new List<ResistType> { ResistType.CHARM, ResistType.SLEEP };

                    unit.InterruptCasting(list);
                }

                unit.TakeDamage(this, mDamageType, value, mLastUser, isCrit);

                // The blind lasts 1 plus GetAdditionalDuration, so if that returns 1 the blind
                // lasts 2.
                DebuffBlind blind = new DebuffBlind(unit, mLastUser, 1 + UpgradeData.GetAdditionalDuration());
                unit.AddDebuff(blind);

                // The blood effect only plays for units that can bleed.
                if (unit.CanBleed)
                {
                    CombatEngineTIO.Instance.CharacterHitByAttack(unit, mLastTarget.CharacterClass, BLOOD_EFFECT.SMALL_AMOUNT, ResistType.SLASHING);
                }
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.GuardianBlindingStrike);
    }

    public override void PrepareDamage()
    {
        if (mLastTarget != null)
        {
            // The effect is spawned at the target's centre, and only when mLastTarget is set; with
            // no target nothing is created.
            GameObject obj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Guardian/BlindingStrike/BlindingStrike.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacter().position, Quaternion.identity);

            // The prefab's first child must carry AbilityArtPrefabBase, because the GetComponent
            // result is used without a null check.
            obj.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }
}
