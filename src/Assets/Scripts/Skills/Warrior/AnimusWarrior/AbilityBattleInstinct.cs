/*
 * Runs a timed self-stance for the caster, with the turn count tracked in ActiveTurnsLeft. DoSkill
 * marks the skill unusable and turns the stance on through ToggleBattleInstinct. It then sets the
 * turn counter and subscribes to end-of-turn and combat-end events. ToggleBattleInstinct(true)
 * applies the main buff plus whichever named upgrades are unlocked, and
 * ToggleBattleInstinct(false) drops listeners and makes the skill usable again. The end-of-turn
 * handler decrements the counter on the caster's turns, credited kills increment it, combat end
 * zeroes it, and OnSelectedOnTaskBar refuses selection while it is positive.
 */
using System.Linq;
using UnityEngine;

public class AbilityBattleInstinct : PlayerSkill {
    public override bool HasAttackPower { get { return false; } }


    // This will store the length of the ability which gets refilled by kill any enemy.
    BuffIgnoreFlank FlankBuff;
    /// <summary>
    /// The BuffBattleInstinct applied by the last activation, kept so the next toggle can remove it
    /// before anything else happens.
    /// </summary>
    BuffBattleInstinct buff;
    /// <summary>
    /// Turns left before the stance switches off. DoSkill sets it to 3 plus the upgrade duration,
    /// each credited kill adds one while the kill listener is subscribed, and combat end resets it
    /// to 0.
    /// </summary>
    int ActiveTurnsLeft;
    public AbilityBattleInstinct(BaseClass c) : base(c) {
        IdName = "BattleInstinct";

        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        ForUseOnAlly = true;
        CanTargetSelf = true;

        CanWeCrit = false;
        IsDodgeOrBlockable = false;
        mResourceSkillAnimation = "Attack1";

        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";

        SkillBarInfoType = InfoBarDetailEnum.None;
    }

    /// <summary>
    /// Clears the field after removal, so a second call does nothing.
    /// </summary>
    void RemoveFlankBuff() {
        if (FlankBuff != null) {
            mLastUser.RemoveBuff(FlankBuff);
            FlankBuff = null;
        }
    }

    public override void PostInit() {
        base.PostInit();
        // Named effects set here are read back later by string through CustomUpgradeCheck in
        // ToggleBattleInstinct, so the names must match exactly.
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DURATION, 1.0f, 1);

        UpgradeData.GetUpgrade(0, 1).SetEffect("PowerIncrease");

        UpgradeData.GetUpgrade(1, 0).SetEffect("Anticipation");

        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(1, 2).SetEffect("PowerAura");

        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 0).SetEffect("Anticipation2");

        UpgradeData.GetUpgrade(2, 1).SetEffect("HighThreat");

        UpgradeData.GetUpgrade(2, 2).SetEffect("Shockwave");

        UpgradeData.GetUpgrade(2, 3).SetEffect("Hyperfocused");

        UpgradeData.GetUpgrade(3, 0).SetEffect("Resilience");

        UpgradeData.GetUpgrade(3, 1).SetEffect("AndrenalineRush");
    }

    void ToggleBattleInstinct(bool active) {
        // The hard cast requires the caster to be a Pugilist, otherwise it throws
        // InvalidCastException.
        Pugilist pugg = (Pugilist)Caster;
        pugg.BattleInstinctActivated = active;
        // Shows or hides the child object named "Instinct" to match the flag. Find returns null if
        // the child is missing, which would throw here.
        pugg.StageObject.CharacterObject.transform.Find("Instinct").gameObject.SetActive(pugg.BattleInstinctActivated);


        // This runs on both paths, so a repeat activation replaces the buff instead of stacking a
        // second one.
        if (buff != null) {
            pugg.RemoveBuff(buff);
            buff = null;
        }
        if (active) {
            SetUsable(false, "Already In Use");
            FModSounds.Instance.PlayOneShot(FModEvents.GrapplerBattleInstinct);
            if (UpgradeData.CustomUpgradeCheck("AndrenalineRush")) {
                // Subscribed only with this upgrade. The off path unsubscribes unconditionally,
                // and removing an unsubscribed handler from a C# event does nothing.
                EventManager.Instance.OnCharacterDiedEvent += Instance_OnCharacterDiedEvent;
            }

            if (UpgradeData.CustomUpgradeCheck("Anticipation2")) {
                pugg.BonusDodgeValFor1Time = 9999999f;
            }
            if (UpgradeData.CustomUpgradeCheck("Resilience")) {
                RemoveFlankBuff();
                // Any earlier flank buff is removed first, so only one is held at a time. It lasts
                // 2 turns plus the upgrade duration.
                FlankBuff = new BuffIgnoreFlank(mLastUser, null, 2 + UpgradeData.GetAdditionalDuration());
                mLastUser.AddBuff(FlankBuff);
            }










            // Example: with Anticipation, DmgMod = 1.5 + 0.25 = 1.75, and without it 1.5. PowMod
            // works the same way with PowerIncrease.
            float DmgMod = 1.5f + (UpgradeData.CustomUpgradeCheck("Anticipation") ? 0.25f : 0);
            float PowMod = 1.5f + (UpgradeData.CustomUpgradeCheck("PowerIncrease") ? 0.25f : 0);

            // The buff lasts 2 plus the extra turns, while DoSkill starts the counter at 3 plus
            // the same extra.
            buff = new BuffBattleInstinct(pugg, null, 2 + UpgradeData.GetAdditionalDuration(), DmgMod, PowMod, UpgradeData.CustomUpgradeCheck("Hyperfocused"));
            pugg.AddBuff(buff);

            var PowerAura = UpgradeData.CustomUpgradeCheck("PowerAura");
            var HighThreat = UpgradeData.CustomUpgradeCheck("HighThreat");
            var Shockwave = UpgradeData.CustomUpgradeCheck("Shockwave");

            // Neighbour cells are scanned only when at least one area upgrade is held.
            if (PowerAura || HighThreat || Shockwave) {
                var list = mLastUser.StageObject.Cell.GetValidCellNeighbours();
                foreach (var e in list) {
                    var unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(e);
                    if (unit != null) {
                        // An ally gets a one-turn 1.25 attack buff only under PowerAura. An ally
                        // without PowerAura fails the else-if too, so it is left untouched.
                        if (PowerAura && unit.CharacterClass.IsGoodGuy) {
                            var boost = new BuffAttack(unit.CharacterClass, null, 1, 1.25f);
                            unit.CharacterClass.AddBuff(boost);
                        } else if (!unit.CharacterClass.IsGoodGuy) {

                            if (HighThreat) {
                                unit.CharacterClass.AddTaunted(1, 1, TauntType.ANY, Caster);
                            }

                            if (Shockwave) {
                                unit.CharacterClass.AddDebuff(new DebuffStaggered(unit.CharacterClass, null, 1), false);
                            }
                        }
                    }
                }
            }


        } else {
            // The off path undoes the activation side effects and re-enables the skill.
            RemoveFlankBuff();
            EventManager.Instance.OnCharacterDiedEvent -= Instance_OnCharacterDiedEvent;
            EventManager.Instance.RemoveEndOfTurnCombatListener(Instance_OnStartCombatTurnEvent);
            SetUsable(true);
            FModSounds.Instance.PlayOneShot(FModEvents.GrapplerBattleInstinctOff);
        }
    }

    void Instance_OnCharacterDiedEvent(BaseClass character, Cell cell) {
        // Only deaths that DidWeKill credits to the last user count. Each one adds a turn to the
        // counter and one to the live buff.
        if (mLastUser.DidWeKill(character)) {
            ActiveTurnsLeft++;
            // The buff is found in the user's current buffs rather than through the field.
            var bs = mLastUser.CurrentBuffs.FirstOrDefault(d => d is BuffBattleInstinct) as BuffBattleInstinct;
            if (bs != null) {
                bs.ExtendLength(1);
            }
        }
    }

    public override void OnPlayAudio() {
    }

    public override void OnCasterDeath() {
        // Stops the counter from ticking after the caster dies.
        EventManager.Instance.RemoveEndOfTurnCombatListener(Instance_OnStartCombatTurnEvent);
        base.OnCasterDeath();
    }

    public override bool OnSelectedOnTaskBar(BaseClass user) {
        // Returning false blocks re-selection while a stance is still counting down.
        if(ActiveTurnsLeft > 0) {
            return false;
        }
        return base.OnSelectedOnTaskBar(user);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength) {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SetUsable(false, "Already In Use");
        // Old subscriptions are removed before new ones are added, so recasting never registers a
        // handler twice.
        EventManager.Instance.RemoveEndOfTurnCombatListener(Instance_OnStartCombatTurnEvent);
        EventManager.Instance.OnCombatEnd -= Instance_OnCombatEnd;
        ToggleBattleInstinct(true);
        // The counter is set after the toggle.
        ActiveTurnsLeft = 3 + UpgradeData.GetAdditionalDuration();
        EventManager.Instance.AddEndOfTurnCombatListener(Instance_OnStartCombatTurnEvent);
        EventManager.Instance.OnCombatEnd += Instance_OnCombatEnd;

        // The animation is started by method name after a 0.1 second delay.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    void Instance_OnCombatEnd(EndOfCombatReason reason) {
        // Zeroing the counter lets OnSelectedOnTaskBar allow selection again. The handler then
        // unsubscribes itself.
        ActiveTurnsLeft = 0;
        EventManager.Instance.OnCombatEnd -= Instance_OnCombatEnd;
    }

    void Instance_OnStartCombatTurnEvent(BaseClass user) {
        // This is registered as an end-of-turn listener, and only the last user's turns count.
        // Example: with the counter at 3, the stance ends after the user's third turn if they are
        // alive.
        if (user == mLastUser) {
            ActiveTurnsLeft--;
            if (ActiveTurnsLeft <= 0 && mLastUser.IsAlive) {
                ToggleBattleInstinct(false);
            }
        }
    }
}
