/*
 * Places fire traps on empty cells and springs them when a unit steps onto one. mTargettedCell and
 * mPentagram are parallel lists, with index i of each belonging to the same trap: DoSkill adds the
 * cell and DealDamage adds its visual. OnCellEntered stays subscribed while traps exist. It moves
 * the entering unit onto the trap cell, damages it, throws it to a random free neighbour and
 * removes that trap. Reset clears every trap and visual when combat ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityReturnToCinder : PlayerSkill
{
    /// <summary>
    /// Trap cells, oldest first, capped at 1, or 2 with (0,0).
    /// </summary>
    List<Cell> mTargettedCell = new List<Cell>();
    /// <summary>
    /// Trap visuals, kept index-aligned with mTargettedCell.
    /// </summary>
    List<GameObject> mPentagram = new List<GameObject>();
    public AbilityReturnToCinder(BaseClass c) : base(c)
    {
        IdName = "ReturnToCinder";

        mCanOnlyTargetEmptyCell = CanTargetEmptyCell = true;
        CanWeCrit = false;

        mResourceSkillAnimation = "Attack1";

        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        SkillBarInfoType = InfoBarDetailEnum.SelectLocation;
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);

        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1.0f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // Remove listeners for previous listener when skill was triggered
        RemoveListeners();
        // Subscribing right after the removal keeps each handler registered once, however many
        // times the skill is cast.
        EventManager.Instance.OnEnterCombatCellEvent += OnCellEntered;
        EventManager.Instance.OnCombatEnd += OnCombatOver;

        mTargettedCell.Add(mLastCellTargetted);
        mLastCellTargetted.ContainsTurnEndingTrap = true;

        // When the cap is exceeded, the oldest trap is removed. For example, with (0,0) a third
        // trap clears the first cell's flag and destroys its visual. The new cell's visual is not
        // yet in mPentagram at this point, so index 0 still names the same trap in both lists.
        int maxTraps = UpgradeData.GetUpgrade(0, 0).IsUnlocked ? 2 : 1;
        if (mTargettedCell.Count > maxTraps)
        {
            mTargettedCell[0].ContainsTurnEndingTrap = false;
            GameObject.Destroy(mPentagram[0]);
            mTargettedCell.RemoveAt(0);
            mPentagram.RemoveAt(0);
        }

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    private void OnCombatOver(EndOfCombatReason reason)
    {
        Reset();
    }

    /// <summary>
    /// Spawns the visual on the newest trap cell, parented to it, so it pairs with the last entry
    /// of mTargettedCell.
    /// </summary>
    protected override void DealDamage(float attackStrength)
    {
        mPentagram.Add(GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Pyrolancer/ReturnToCinder/ReturnToCinder.prefab"),
            mTargettedCell[mTargettedCell.Count - 1].transform.position, Quaternion.identity, mTargettedCell[mTargettedCell.Count - 1].transform));
    }

    /// <summary>
    /// Receives every cell entry during combat; only an entry onto a trap cell does anything.
    /// </summary>
    public void OnCellEntered(Cell combatCell, BaseClass obj)
    {
        if (obj != null)
        {
            for (int i = 0; i < mTargettedCell.Count; ++i)
            {
                if (combatCell == mTargettedCell[i])
                {
                    // With (1,1), allies pass over traps without springing them; otherwise any
                    // unit springs them. (1,0) slows the unit for 1, except during a forced
                    // tutorial.
                    if (!CheckForUpgrade(1, 1) || !obj.IsGoodGuy)
                    {
                        if (CheckForUpgrade(1, 0) && CombatEngineTIO.Instance.IsForcedTutorialActive == false)
                        {
                            obj.AddDebuff(new DebuffSlow(obj, null, 1));
                        }

                        mLastTarget = obj.StageObject.CharacterUnit;

                        // The unit's recorded cell is released and hidden. Then its cell is set to
                        // the trap cell, which it occupies only if it is alive.
                        mLastTarget.Cell.MarkAsTurnover();
                        mLastTarget.Cell.HideAll();
                        mLastTarget.Cell.SetOccupiedObject(null);
                        mLastTarget.Cell = combatCell;
                        if (mLastTarget.CharacterClass.IsAlive)
                        {
                            mLastTarget.Cell.SetOccupiedObject(mLastTarget.CharacterClass.StageObject);
                        }

                        Unit unit = obj.StageObject.CharacterUnit;
                        mPentagram[i].transform.GetChild(0).GetComponent<Animator>().SetTrigger("Exit");
                        FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerReturnToCinderExplosion);
                        EventManager.Instance.TriggerCastElementTypeOnCell(combatCell, ElementType.FIRE);

                        if (unit != null)
                        {
                            if (!CheckForBlockOrDodge(unit.CharacterClass))
                            {
                                // Trap damage uses mDamageStrength with no attack-strength factor.
                                float damageAmount = GetDamageAmount(mLastUser, mDamageStrength);
                                bool crit = false;
                                if (_CheckForCrit(mLastUser, mLastTarget.CharacterClass, 0.0f))
                                {
                                    crit = true;
                                    damageAmount = GetCritDamageAmount(damageAmount);
                                }

                                unit.CharacterClass.TakeDamage(this, mDamageType, damageAmount, mLastUser, crit);

                                // After a hit that is not blocked or dodged, the unit moves over
                                // 0.2 seconds to a random adjacent cell, if one is found and free.
                                Cell jumpToCell = CombatEngineTIO.Instance.CellGrid.GetRandomAdjacentCell(unit.Cell, false, true);
                                if (jumpToCell != null && jumpToCell.IsTaken == false)
                                {
                                    mLastTarget.CharacterClass.StageObject.MoveToNewLocationGradually(jumpToCell, 0.2f, false, false, 0.05f, 0, true);
                                }
                            }
                        }
                        else
                        {
                            DealDamageToObstacles(combatCell as MyHexagon);
                        }

                        // The trap is spent. Both list entries are removed at the same index, and
                        // i-- stops the loop from skipping the entry that shifts into slot i. The
                        // visual leaves the list after its Exit trigger and is not destroyed here.
                        mTargettedCell[i].ContainsTurnEndingTrap = false;
                        mTargettedCell[i].DidTurnEndingTrapTrigger = true;
                        mPentagram.RemoveAt(i);
                        mTargettedCell.RemoveAt(i--);
                        // With no traps left, the handlers are unsubscribed until the next cast.
                        if (mTargettedCell.Count == 0)
                        {
                            RemoveListeners();
                        }
                    }
                }
            }
        }
    }

    private void RemoveListeners()
    {
        EventManager.Instance.OnEnterCombatCellEvent -= OnCellEntered;
        EventManager.Instance.OnCombatEnd -= OnCombatOver;
    }

    private void Reset()
    {
        // Clears every trap flag, unsubscribes the handlers and destroys every visual, leaving
        // empty lists for the next combat.
        for(int i = 0; i < mTargettedCell.Count; ++i)
        {
            mTargettedCell[i].ContainsTurnEndingTrap = false;
        }
        mTargettedCell = new List<Cell>();
        RemoveListeners();

        for(int i = 0; i < mPentagram.Count; ++i)
        {
            Object.Destroy(mPentagram[i]);
        }
        mPentagram = new List<GameObject>();
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerReturnToCinder);
    }
}
