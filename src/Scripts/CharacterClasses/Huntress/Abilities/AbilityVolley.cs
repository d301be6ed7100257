/*
 * Channels for several turns, then fires one arrow at each cell in a straight line from the caster
 * toward the chosen neighbour. DoSkill starts the channel and passes the turn after one second. It
 * also subscribes to the knock-out, death and combat-end events so a downed caster or a finished
 * fight ends the channel. When FinishChanneling finds the channel still live, _unleash plays the
 * shot and doAttackArrows rebuilds the line into targetsOfVolley and fires the arrows. Each
 * MiscCallback resolves the next cell by CurIndexOfVolley, and after the last one the turn passes
 * again. Reset, reached from the death, knock-out, combat-end, interrupt and finish paths, clears
 * the channel flag and removes the handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityVolley : PlayerSkill
{
    /// <summary>
    /// Cells the arrows resolve against, in firing order; doAttackArrows fills the list and
    /// MiscCallback consumes it.
    /// </summary>
    private List<Cell> targetsOfVolley = new List<Cell>();
    /// <summary>
    /// Index of the next cell MiscCallback resolves; doAttackArrows sets it to 0 and each callback
    /// advances it once.
    /// </summary>
    private int CurIndexOfVolley;

    public AbilityVolley(BaseClass c) : base(c)
    {
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;

        IdName = "Volley";
        Description = "";
        CanWeCrit = true;
        CanTargetEmptyCell = true;
        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel1";
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";
        // The player picks a direction, not a cell: targets are neighbours and the line follows
        // their direction.
        SkillBarInfoType = InfoBarDetailEnum.SelectDirection;
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
    }

    public override int LengthOfChannel
    {
        get
        {
            // The channel lasts 4 with upgrade (1,1), otherwise 5, and the value is passed to
            // StartChanneling.
            if(CheckForUpgrade(1, 1))
            {
                return 4;
            }
            else
            {
                return 5;
            }
        }
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.QuiverAndPullBow);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        targetsOfVolley = new List<Cell>();

        // _unleash switches the animation to a non-bool Attack6, so each cast restores the channel
        // settings before base.DoSkill.
        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel1";
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        IsCurrentlyChanneling = true;

        CombatEngineTIO.Instance.StartChanneling(user, LengthOfChannel);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);

        // The caster's turn ends one second after the channel starts.
        SystemsManager.Instance.StartChildCoroutine(_delayStart());

        // Each cast adds these handlers, so Reset must run once per channel to remove them;
        // otherwise a later cast would stack a second set.
        EventManager.Instance.OnCharacterKnockedOutEvent += DispellChannel;
        EventManager.Instance.OnCharacterDiedEvent += OnDied;
        EventManager.Instance.OnCombatEnd += EndOfCombat;
    }

    void OnDied(BaseClass bc, Cell c)
    {
        // The death event carries an extra cell argument, which is dropped; death is then handled
        // like a knock-out.
        DispellChannel(bc);
    }

    void DispellChannel(BaseClass bc)
    {
        // These events fire for any character, so only the caster's own fall ends the channel.
        if(bc == mLastUser)
        {
            Reset();
        }
    }

    void EndOfCombat(EndOfCombatReason reason)
    {
        Reset();
    }

    void Reset()
    {
        Caster.SetAnimBool("Channel1", false, true);
        IsCurrentlyChanneling = false;
        EventManager.Instance.OnCharacterKnockedOutEvent -= DispellChannel;
        EventManager.Instance.OnCharacterDiedEvent -= OnDied;
        EventManager.Instance.OnCombatEnd -= EndOfCombat;
    }

    IEnumerator _delayStart()
    {
        yield return new WaitForSeconds(1f);

        CombatEngineTIO.Instance.GoToNextTurn(mLastUser);
    }

    public override void InterruptCasting()
    {
        base.InterruptCasting();

        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel1";
        IsCurrentlyChanneling = false;

        Reset();
    }

    protected override bool FinishChanneling()
    {
        base.FinishChanneling();

        // IsCurrentlyChanneling is still true only if no Reset or interrupt cleared it during the
        // channel; otherwise only the channel pose is dropped. The method always returns true.
        if (IsCurrentlyChanneling)
        {
            SystemsManager.Instance.StartChildCoroutine(_unleash());
        }
        else
        {
            Caster.SetAnimBool("Channel1", false, true);
            AnimationIsBool = false;
            Reset();
        }

        return true;
    }

    IEnumerator _unleash()
    {
        // The arrows are released 0.75 s after the channel finishes.
        yield return new WaitForSeconds(0.75f);

        FModSounds.Instance.PlayOneShot(FModEvents.ArrowShot);

        // The ability is queued with the combat engine and switched to the Attack6 shot before
        // DoAnimation, so the release plays instead of the channel loop.
        CombatEngineTIO.Instance.SetQueuedAbility(this);
        mResourceSkillAnimation = "Attack6";

        AnimationIsBool = false;
        Caster.SetAnimBool("Channel1", false, true);
        IsCurrentlyChanneling = false;

        DoAnimation();

        SystemsManager.Instance.StartChildCoroutine(doAttackArrows());
    }

    public override void MiscCallback()
    {
        base.MiscCallback();

        // This guard skips callbacks past the end of the list, which would otherwise index out of
        // range.
        if(CurIndexOfVolley < targetsOfVolley.Count)
        {
            Cell volleyCell = targetsOfVolley[CurIndexOfVolley++];
            Unit unit = volleyCell.Unit;

            // Allies are already removed from the list, but the IsGoodGuy test still guards the
            // hit. A blocked or dodged enemy falls to the else branch and, with no obstacle there,
            // plays the ground sound.
            if (unit != null && !unit.CharacterClass.IsGoodGuy && !CheckForBlockOrDodge(unit.CharacterClass))
            {
                float value = GetDamageAmount(mLastUser, mDamageStrength);
                bool isCrit = false;

                if (_CheckForCrit(mLastUser, unit.CharacterClass))
                {
                    isCrit = true;
                    value = GetCritDamageAmount(value);
                }

                // Range(0, 100) on ints returns 0 to 99, and values 0 to 25 pass. So with upgrade
                // (1,2), each hit has 26 in 100 chances to force a knock-out.
                bool forceKO = (CheckForUpgrade(1, 2) && UnityEngine.Random.Range(0, 100) <= 25) ? true : false;

                unit.CharacterClass.TakeDamage(this, null, mDamageType, value, mLastUser, isCrit, false, true, forceKO);
            }
            else
            {
                // Obstacles take a flat 100 rather than the computed damage.
                if ((volleyCell as MyHexagon).Obstacle != null)
                {
                    (volleyCell as MyHexagon).Obstacle.TakeDamage(100f);
                }
                else
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.StabGround);
                }
            }
        }

        // After the last cell is resolved, the turn passes 0.7 s later; this also fires when the
        // list is empty.
        if(CurIndexOfVolley >= targetsOfVolley.Count)
        {
            SystemsManager.Instance.StartChildCoroutine(_delayEnd());
        }
    }

    IEnumerator _delayEnd()
    {
        yield return new WaitForSeconds(0.7f);

        CombatEngineTIO.Instance.GoToNextTurn(mLastUser);
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        // This is the direction from the caster to the chosen cell; the line starts at the
        // caster's neighbour in that direction.
        HexDirection dir = MyHexagon.GetHexDirection(castingCell, targetCell);

        List<Cell> returnCells = new List<Cell>();

        Cell cellInLine = castingCell.GetCelInDirection(dir);

        while (cellInLine != null && cellInLine.ValidHexInCombat)
        {
            returnCells.Add(cellInLine);

            // A cell with a full obstacle stays in the list so it takes an arrow, but the line
            // ends there.
            if((cellInLine as MyHexagon).Obstacle != null && (cellInLine as MyHexagon).Obstacle.ObstructionType == ObstructionTypeEnum.FULL)
            {
                break;
            }
           
            cellInLine = cellInLine.GetCelInDirection(dir);
        }

        returnCells.RemoveAll((Cell c) => c.Unit != null && c.Unit.CharacterClass.IsGoodGuy); // remove allies from the skill

        // Only enemies get a preview, each estimated against the same chosen target cell.
        if (showDamagePreview)
        {
            foreach (Cell c in returnCells)
            {
                if (c.Unit != null && !c.Unit.CharacterClass.IsGoodGuy)
                {
                    float dmg = EstimatePotentialDamageFromAttack(c, castingCell, 1f, targetCell);

                    c.Unit.CharacterClass.UpdateDamagePreview(dmg);
                }
            }
        }

        return returnCells;
    }

    public override List<Cell> GetTargettableCells(Unit unit)
    {
        List<Cell> neighbours = unit.Cell.GetNeighbours();

        // Null neighbours are dropped first so the MyHexagon cast below never meets null.
        neighbours.RemoveAll((c) => c == null);

        for (int i = 0; i < neighbours.Count; i++)
        {
            if ((neighbours[i] as MyHexagon).Obstacle != null && (neighbours[i] as MyHexagon).Obstacle.ObstructionType == ObstructionTypeEnum.FULL)
            {
                // i-- checks the same index again after RemoveAt, since the next cell has shifted
                // into it; e.g. with full obstacles at 0 and 1, both get removed.
                neighbours.RemoveAt(i--);
            }
        }

        return neighbours;
    }

    IEnumerator doAttackArrows()
    {
        CurIndexOfVolley = 0;
        // The line is rebuilt at release from the caster's current cell, so it reflects the board
        // after the channel, not at cast time.
        targetsOfVolley = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);

        float scaleX = mLastUser.StageObject.IsFacingRight ? 1 : -1;

        for (int i = 0; i < targetsOfVolley.Count; i++)
        {
            // Each arrow starts 700 above its cell and 200 behind in the facing direction; facing
            // right, a cell at (x, y) gives a start of (x - 200, y + 700).
            Vector3 startPoint = targetsOfVolley[i].transform.position + new Vector3(-200f * scaleX, 700f, 0f);
            Unit possibleEnemyStandingOnCRCell = targetsOfVolley[i].Unit;

            // Arrows aim at a standing unit's centre, or at the cell itself when it is empty. The
            // caster must be a Huntress for the shot call below.
            Vector3 target = (possibleEnemyStandingOnCRCell == null) ? targetsOfVolley[i].transform.position : possibleEnemyStandingOnCRCell.CharacterClass.StageObject.GetCenterOfCharacterWorldPos();
            FModSounds.Instance.PlayOneShot(FModEvents.LightWoosh);

            (mLastUser as Huntress).TriggerShootArrowAtTargetAnim(startPoint, target, this, 1f);
            yield return new WaitForSeconds(0.075f); // this is to stagger the arrows shot a little more
        }

        // Reset runs after the last arrow is launched and its stagger has passed.
        Reset();
    }
}
