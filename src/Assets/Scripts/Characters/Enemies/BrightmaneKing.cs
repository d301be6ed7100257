/*
 * Defines a Brightmane melee enemy whose constructor passes the overridable BrightmaneType to
 * Setup, which picks the name and extra skills. Type 0 adds King's Call and the channelled
 * Lightwell, and type 1 adds Hunter's Call. Every type has Frenzy (also its attack of
 * opportunity), Lightrend and Holy Rebuke. GainDefBuff stacks a defence buff; on the fourth stack
 * it blocks the end of the round, waits, then fires Holy Rebuke at an adjacent good-guy cell, and
 * the rebuke's animation callback lifts the block. Holy Rebuke starts a countdown that
 * StartCombatTurn decrements. While it is positive, the AI considers calls and Lightwell, and a
 * death leaves a healing pickup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BrightmaneKing : BaseEnemy
{
    protected virtual int BrightmaneType { get { return 0; } }
    /// <summary>
    /// Counts Frenzy hits with a non-null damage result this turn; StartCombatTurn and EndOfTurn
    /// reset it.
    /// </summary>
    int AttacksHitPerTurn = 0;
    /// <summary>
    /// Set to 3 by RebukeCallback and decremented each turn start. Starting at -2 keeps the AI's
    /// call and Lightwell branch and the death pickup off until a rebuke has run.
    /// </summary>
    int RoundsOfRebuke = -2;
    int RebukeCooldown;
    /// <summary>
    /// UI handle for the current defence stack; null when no stack is active.
    /// </summary>
    BuffDebuffMouseOverUI defBuff;
    SimpleSkillWithCallback Lightwell;
    SimpleSkillWithCallback HolyRebuke;
    /// <summary>
    /// Handle from AddEndOfRoundBlock, released by EndofRebukeAnim.
    /// </summary>
    ShortGuid blocker;
    public override FModEvents BasicWeaponSfx { get { return FModEvents.Count; } }
    public void GainDefBuff()
    {
        // The stack count is read back from the old buff's Value. The old buff is shut down and
        // removed from the UI before any replacement is made.
        int curStacks = 0;
        if (defBuff != null)
        {
            curStacks = defBuff.BufforDebuffObj.Value;
            defBuff.BufforDebuffObj.Shutdown();
            CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.RemoveBuffDebuff(defBuff.BufforDebuffObj);
        }
        BuffDefense b;
        // A fourth stack fires Holy Rebuke instead of adding a buff. Clearing defBuff makes the
        // next call start again from zero stacks.
        if (curStacks + 1 == 4)
        {
            // Holds the round open until EndofRebukeAnim removes this block.
            blocker = CombatEngineTIO.Instance.AddEndOfRoundBlock("DoingHolyRebuke");
            SystemsManager.Instance.StartChildCoroutine(DoRebukeOnDelay());
            defBuff = null;
            return;
        }
        else
        {
            // The multiplier grows 0.2 per stack: 1.2 at one stack, 1.4 at two and 1.6 at three.
            b = new BuffDefense(this, null, 99999, 1.0f + 0.2f * (curStacks + 1));
        }
        // Value stores the stack count so the next call can read it. Example: at two stacks
        // curStacks is 2, giving multiplier 1.6 and Value 3; the next call sees 3 + 1 == 4 and
        // rebukes.
        b.Value = 1 + curStacks;
        defBuff = CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.AddBuff(b);
    }
    IEnumerator DoRebukeOnDelay()
    {
        yield return new WaitForSeconds(0.8f);
        Cell target = null;
        // Later matches overwrite earlier ones, so the last adjacent good-guy cell in neighbour
        // order wins. If none is adjacent, target stays null and DoSkill still runs with null.
        foreach (Cell holyRebukeCell in StageObject.Cell.GetValidCellNeighbours())
        {
            Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(holyRebukeCell);
            if (u != null && u.CharacterClass.IsGoodGuy)
            {
                target = holyRebukeCell;
            }
        }
        HolyRebuke.DoSkill(this, target);
        if (target != null)
        {
            GameObject holyEffect = GameObject.Instantiate(StageObject.EffectPrefabs[2], target.transform.position, Quaternion.identity);
            holyEffect.GetComponentInChildren<AbilityArtPrefabBase>().Skill = HolyRebuke;
            holyEffect.transform.SetParent(CombatEngineTIO.Instance.CellGrid.Floor);
        }
    }
    public BrightmaneKing()
    {
        // Virtual dispatch lets a subclass's BrightmaneType reach Setup.
        Setup(BrightmaneType);
    }
    void Instance_OnTakeDamageAndSurvived(BaseClass character)
    {
    }

    protected override void _OnDeath()
    {
        // The cell is read before base._OnDeath runs, and the pickup is placed there.
        Cell c = StageObject.Cell;
        // Undoes the subscription made in Setup.
        EventManager.Instance.OnTakeDamageAndSurvived -= Instance_OnTakeDamageAndSurvived;
        base._OnDeath();
        // Dying while the rebuke countdown is positive leaves a healing pickup on the death cell.
        if (RoundsOfRebuke > 0)
        {
            GameObject go = GameObject.Instantiate(StageObject.EffectPrefabs[1], c.transform.position, Quaternion.identity);
            go.transform.SetParent(CombatEngineTIO.Instance.CellGrid.Floor);
            CombatGridCollectable cgc = go.GetComponent<CombatGridCollectable>();
            cgc.OnCollectSound = FModEvents.GrapplerHealingTranceEnd;
            cgc.SetHex(c as MyHexagon);
            cgc.OnEnterCellCallback = HealFromLingeringRebuke;
        }
    }
    /// <summary>
    /// Example: a unit entering with max HP 150 heals 30. SetHex(null) then detaches the pickup, so
    /// one unit collects it.
    /// </summary>
    public static void HealFromLingeringRebuke(Cell c, BaseClass bc, CombatGridCollectable cgo)
    {
        bc.HealSelf(Utility.RoundToInt((float)bc.GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat * 0.2f));
        cgo.SetHex(null);
    }

    protected void Setup(int type)
    {
        // Paired with the unsubscribe in _OnDeath.
        EventManager.Instance.OnTakeDamageAndSurvived += Instance_OnTakeDamageAndSurvived;
        mCanBeHitWithAttackOfOpportunity = false;
        TypeOfBrightmane = type;
        switch (type)
        {
            case 0:
                ClassName = "BrightmaneKing";
                break;
            case 1: ClassName = "BrightmaneHunter"; break;
            case 2: ClassName = "BrightmaneCub"; break;

        }

        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.PIERCING;
        SimpleSkillWithCallback ssFrenzy = new SimpleSkillWithCallback("Frenzy", this);
        ssFrenzy.InitWeaponAttack(ResistType.SLASHING, "Frenzy", "", 0.0000f, FModEvents.BrightmaneFrenzy, "", 1, "Attack0", OnFrenzy, SkillTypeClassification.MELEE_DMG);
        ssFrenzy.OnHitLandedSound = FModEvents.HeavyImpact;
        mSkills.Add(ssFrenzy);
        // Frenzy also serves as the attack of opportunity, so those hits add to AttacksHitPerTurn
        // too.
        AttackOfOpportunitySkill = ssFrenzy;
        SimpleSkillWithCallback ssLightrend = new SimpleSkillWithCallback("Lightrend", this);
        ssLightrend.InitWeaponAttack(ResistType.SLASHING, "Lightrend", "", 0.000f, FModEvents.BrightmaneLightrend, "", 1, "Attack1", LightrendCallback, SkillTypeClassification.MELEE_DMG);
        ssLightrend.OnHitLandedSound = FModEvents.HeavyImpact;
        ssLightrend.CooldownRounds = 3;
        mSkills.Add(ssLightrend);

        if (type == 0)
        {
            SimpleSkillWithCallback ssKingsCall = new SimpleSkillWithCallback("KingsCall", this);
            ssKingsCall.InitWeaponAttack(ResistType.NONE, "King's Call", "", 0f, FModEvents.BrightmaneHuntersCall, "", 1, "Attack2", KingsCallCallback, SkillTypeClassification.BUFF_SELF);
            ssKingsCall.CanWeCrit = false;
            ssKingsCall.PanToTargetOnUse = ssKingsCall.ShowTargettingOnCell = false;
            ssKingsCall.CooldownRounds = 5;
            mSkills.Add(ssKingsCall);

            Lightwell = new SimpleSkillWithCallback("LightwellChannel", this);
            Lightwell.InitWeaponAttack(ResistType.NONE, "Lightwell", "", 0.0f, FModEvents.BrightmaneLightwellIntro, "", 1, "Channel0", LightwellChannel, SkillTypeClassification.SPELL_BUFF);
            // Lightwell runs on the "Channel0" animator bool, which StartCombatTurn reads to keep
            // healing each turn.
            Lightwell.AnimationIsBool = true;
            Lightwell.ChannelTurnLength = 5;
            Lightwell.CooldownRounds = 5;
            Lightwell.PanToTargetOnUse = Lightwell.ShowTargettingOnCell = false;
            Lightwell.CanWeCrit = false;
            mSkills.Add(Lightwell);
        }
        else if (type == 1)
        {
            SimpleSkillWithCallback ssHuntersCall = new SimpleSkillWithCallback("HuntersCall", this);
            ssHuntersCall.InitWeaponAttack(ResistType.NONE, "Hunter's Call", "", 0f, FModEvents.BrightmaneHuntersCall, "", 1, "Attack2", HuntersCallCallback, SkillTypeClassification.BUFF_SELF);
            ssHuntersCall.CanWeCrit = false;
            ssHuntersCall.CooldownRounds = 5;
            ssHuntersCall.PanToTargetOnUse = ssHuntersCall.ShowTargettingOnCell = false;
            mSkills.Add(ssHuntersCall);

        }

        HolyRebuke = new SimpleSkillWithCallback("HolyRebuke", this);
        // No AI desire names HolyRebuke; DoRebukeOnDelay runs it.
        HolyRebuke.InitWeaponAttack(ResistType.NONE, "Holy Rebuke", "", 0.000f, FModEvents.BrightmaneHolyRebuke, "", 99, "Attack3", RebukeCallback, SkillTypeClassification.RANGE_DMG);
        // EndofRebukeAnim restores the camera and releases the round block; RebukeDamageCb deals
        // the 1.25x damage.
        HolyRebuke.MiscCB = EndofRebukeAnim;
        HolyRebuke.AdditionalDamageCB = RebukeDamageCb;
        HolyRebuke.ExtraSound = FModEvents.BrightmaneRebukeHit;
        mSkills.Add(HolyRebuke);

        ClassDescription = "<elementdark></elementdark>Human";
        PreferredCol = CombatPositionCol.FRONT;
        VoicePack.OnTakeDamage = FModEvents.NullbeastHit;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.BodyFallDown;
    }
    public void EndofRebukeAnim(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        CameraAnimManager.Instance.Effects.ZoomOut();
        CameraAnimManager.Instance.Effects.TiltShiftOff();
        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(blocker);
    }
    public void RebukeDamageCb(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        if (target != null)
        {
            s.ApplyDmgToTarget(1.25f, target.StageObject);
        }
    }
    public void RebukeCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        RebukeCooldown = 3;
        RoundsOfRebuke = 3;
    }
    public void KingsCallCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        foreach (BaseClass brightmane in CombatEngineTIO.Instance.GetEnemies())
        {
            // The first test already matches Hunter and Cub, since both derive from
            // BrightmaneKing.
            if (brightmane is BrightmaneKing || brightmane is BrightmaneHunter || brightmane is BrightmaneCub)
            {
                ApplyCallBuff(brightmane);
            }
        }
    }
    private void ApplyCallBuff(BaseClass character)
    {
        // A 1.25 attack multiplier, shown as "25% ATK".
        character.AddBuff(new BuffAttack(character, null, 3, 1.25f));
        character.AddStatusText("25% ATK " + Utility.UpIcon);

        GameObject go = GameObject.Instantiate(StageObject.EffectPrefabs[0], character.StageObject.Cell.transform.position, Quaternion.identity);
        go.transform.SetParent(CombatEngineTIO.Instance.CellGrid.Floor);
    }
    public void HuntersCallCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        foreach (BaseClass brightmane in CombatEngineTIO.Instance.GetEnemies())
        {
            if (brightmane is BrightmaneKing || brightmane is BrightmaneHunter || brightmane is BrightmaneCub)
            {
                // Distance at most 1 covers this unit at distance 0 and its neighbours.
                if (brightmane.StageObject.Cell.GetDistance(this.StageObject.Cell) <= 1)
                {
                    ApplyCallBuff(brightmane);
                }
            }
        }
    }
    public void LightwellChannel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        ChannelingHeal();
    }
    void ChannelingHeal()
    {
        // Example: max HP 200 heals 40.
        int healAmt = (int)GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat;
        healAmt = Utility.RoundToInt((float)healAmt * 0.2f);
        HealSelf(healAmt);
    }

    public void LightrendCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        if (target != null)
        {
            // The blind follows only a non-null damage result.
            if (s.ApplyDmgToTarget(1.0f, target.StageObject) != null)
            {
                target.AddDebuff(new DebuffBlind(target, this, 3));
            }
        }
    }
    public void OnFrenzy(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        if (target != null)
        {
            // Each Frenzy hit uses a 0.333 multiplier. From the third hit with a non-null result
            // this turn onward, each such hit also adds a bleed.
            if (s.ApplyDmgToTarget(0.333f, target.StageObject) != null)
            {
                AttacksHitPerTurn++;
                if (AttacksHitPerTurn >= 3)
                {
                    target.AddDebuff(new DebuffBleed(target, this, 3));
                }

            }
        }
    }

    private int TypeOfBrightmane;
    public override bool StartCombatTurn()
    {
        AttacksHitPerTurn = 0;
        if (RebukeCooldown > 0)
        {
            RebukeCooldown--;
        }
        // The channel state is read before RoundsOfRebuke is decremented.
        bool channellingLightwell = GetAnimator().GetBool("Channel0");
        RoundsOfRebuke--;
        if (channellingLightwell)
        {
            // The channel animation ends once the countdown reaches zero, but this turn's heal
            // below still applies.
            if (RoundsOfRebuke <= 0)
            {
                GetAnimator().SetBool("Channel0", false);
                GetAnimator().SetTrigger("PlayExtraAnim0");
            }
            Lightwell.IsCurrentlyChanneling = false;
            ChannelingHeal();
        }
        // The channelling flag is forwarded to the base overload.
        return base.StartCombatTurn(channellingLightwell);
    }

    void RemoveDefBuff()
    {
        // defBuff must be non-null here.
        defBuff.BufforDebuffObj.Shutdown();
        CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(defBuff.BufforDebuffObj);
        defBuff = null;
    }
    public override void EndOfTurn()
    {
        base.EndOfTurn();
        AttacksHitPerTurn = 0;
    }

    public override int GetPreferredDistance(BaseSkill skill)
    {
        // Asks for adjacent range for every skill.
        return 1;
    }
    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> aiCombatDesires = new List<AiCombatDesire>();
        if (RoundsOfRebuke>0)
        {
            int numOtherBrightmanes = 0;
            foreach (BaseClass enemy in CombatEngineTIO.Instance.GetEnemies())
            {
                // For the King, every Brightmane returned by GetEnemies counts. Other types count
                // only those exactly one cell away.
                if ((enemy is BrightmaneKing || enemy is BrightmaneHunter || enemy is BrightmaneCub) && (TypeOfBrightmane==0 || enemy.StageObject.Cell.GetDistance(StageObject.Cell) == 1))
                {
                    numOtherBrightmanes++;
                }
            }
            
            // Random.Range(int, int) excludes its maximum, giving 0 to 99. Example: with 2
            // Brightmanes the threshold is 45, a 45% chance.
            int chance = UnityEngine.Random.Range(0, 100);
            if (chance < 25 + (numOtherBrightmanes * 10))
            {
                if (TypeOfBrightmane == 0)
                {
                    aiCombatDesires.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("KingsCall")));
                }
                else
                {
                    aiCombatDesires.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("HuntersCall")));
                }
            }
            chance = UnityEngine.Random.Range(0, 100);
            // Lightwell also needs HP below 65%. Example: with 1 Brightmane the threshold is 35.
            if (chance < 20 + (numOtherBrightmanes * 15) && GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 0.65f)
            {
                aiCombatDesires.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, SkillsByName.GetValue("LightwellChannel")));
            }
        }
        int lightrendChance = UnityEngine.Random.Range(0, 100);
        // Lightrend is added half the time, and Frenzy is always added last.
        if (lightrendChance < 50)
        {
            aiCombatDesires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Lightrend")));
        }
        aiCombatDesires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Frenzy")));
        return aiCombatDesires;
    }
}
