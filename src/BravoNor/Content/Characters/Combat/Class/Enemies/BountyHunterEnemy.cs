/*
 * Defines a melee bounty hunter enemy with a delayed grenade, a charge and a sweep. Subdue throws
 * a grenade along an arc. A turn-start event handler then counts turns and disables everyone
 * around the landing cell when the count runs out. The static GrenadeInUse flag is shared by all
 * bounty hunters, so only one grenade can be live at a time, and the AI offers Subdue only while
 * it is clear. Pursue runs two coroutines together: one knocks aside and hits units in the path,
 * and the other moves the hunter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BountyHunterEnemy : BaseEnemy
{
    /// <summary>
    /// Static, so it is shared by every bounty hunter. Throwing sets it, and detonation or the
    /// thrower's death releases it.
    /// </summary>
    public static bool GrenadeInUse = false;
    GameObject GrenadeObject = null;

    /// <summary>
    /// Turn-start countdown until detonation, and the cell the grenade sits on. Both are set by
    /// Subdue and cleared when it goes off.
    /// </summary>
    int subdueCounter = 0;
    Cell grenadeCell = null;


    protected override bool CanShowViolentDeath
    {
        get
        {
            return true;
        }
    }
    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.GenericSwing;
        }
    }
    public BountyHunterEnemy() : base()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;

        this.CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.CRUSHING;
        WeaponAttack attack = new WeaponAttack(this);
        attack.InitWeaponAttack(ResistType.PIERCING, "Disarm", "", 1f, 1f, FModEvents.SwordImpale, "", 1, "Attack0", OnDisarm);
        mSkills.Add(attack);

        SimpleSkillWithCallback attack1 = new SimpleSkillWithCallback("Subdue", this);
        attack1.InitWeaponAttack(ResistType.FORCE, "Subdue", "", 0f, FModEvents.ThrowSomething, "", 3, "Attack1", OnSubdue, SkillTypeClassification.RANGE_DMG);
        attack1.CooldownRounds = 3;
        attack1.ShowTargettingOnCell = false;
        attack1.CanWeCrit = false;

        mSkills.Add(attack1);


        SimpleSkillWithCallback attack2 = new SimpleSkillWithCallback("Pursue", this);
        attack2.InitWeaponAttack(ResistType.PIERCING, "Pursue", "", 0f, FModEvents.BountyHunterPursue, "", 3, "Attack3", OnPursue, SkillTypeClassification.MELEE_DMG);
        attack2.CooldownRounds = 2;
        attack2.ShowTargettingOnCell = false;
        mSkills.Add(attack2);

        SimpleSkillWithCallback attack3 = new SimpleSkillWithCallback("SteelSweep", this);
        attack3.InitWeaponAttack(ResistType.PIERCING, "Steel Sweep", "", 0f, FModEvents.ValkyrieSweepingSpear, "", 1, "Attack2", OnSteelSweep, SkillTypeClassification.MELEE_DMG);
        attack3.CooldownRounds = 2;
        attack3.ShowTargettingOnCell = false;
        mSkills.Add(attack3);

        ClassName = "BountyHunter";
        ClassDescription = "";

        PreferredCol = CombatPositionCol.FRONT;
    }

    /// <summary>
    /// Silences whoever the hit lands on. Returning 0 adds no extra damage.
    /// </summary>
    public float OnDisarm(BaseClass target, bool didWeCrit, float damageDealt)
    {
        DebuffSilence silence = new DebuffSilence(target);
        target.AddDebuff(silence);
        return 0;
    }

    public void OnSubdue(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The handler is subscribed here and removed either on detonation or on death, so a
        // grenade armed in one place is always torn down in one of those two.
        this.subdueCounter = 4;
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
        SystemsManager.Instance.StartChildCoroutine(_throwGrenade(s,caster,target.StageObject.Cell));
    }

    /// <summary>
    /// Unsubscribes, removes any grenade still in the scene and frees the shared flag before the
    /// base death logic, so another hunter can throw.
    /// </summary>
    protected override void _OnDeath()
    {
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;

        if (this.GrenadeObject != null)
        {
            UnityEngine.Object.Destroy(this.GrenadeObject);
        }
        GrenadeInUse = false;
        base._OnDeath();
    }

    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        // Post-decrement makes the check compare before counting down. Starting from 4, the first
        // four turn starts only count down, and the fifth turn start after Subdue sets it off.
        if(this.subdueCounter-- == 0)
        {
            if (IsAlive)
            {
                // The blast covers the landing cell and its valid neighbours.
                List<Cell> cells = grenadeCell.GetValidCellNeighbours();
                cells.Add(grenadeCell);

                foreach (Cell c in cells)
                {
                    if (c.Unit != null)
                    {
                        DebuffDisabled bomb = new DebuffDisabled(c.Unit.CharacterClass);
                        c.Unit.CharacterClass.AddDebuff(bomb);

                        // If the unit whose turn is just starting is caught in the blast, that
                        // turn is skipped as well.
                        if (user == c.Unit.CharacterClass)
                        {
                            user.SkipNextCombatTurn = true;
                        }
                    }
                }

                FModSounds.Instance.PlayOneShot(FModEvents.BountyHunterSubdueBomb);
                this.GrenadeObject.GetComponentInChildren<Animator>().SetTrigger("Exit");
            }
            // Cleanup runs even when the hunter is dead, so the handler, cell and shared flag are
            // always reset after the countdown ends.
            this.GrenadeObject = null;
            EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
            this.grenadeCell = null;
            GrenadeInUse = false;
        }
    }

    /// <summary>
    /// Chooses the landing cell, then flies the grenade there over 0.65 seconds.
    /// </summary>
    IEnumerator _throwGrenade(SimpleSkillWithCallback s, BaseClass caster, Cell targetCell)
    {
        GrenadeInUse = true;
        Cell cellToAttack = null;

        int highestNumber = 0;
        // Picks the free neighbour of the target with the most adjacent opponents that is not
        // already an affected tile. Since highestNumber starts at 0, a cell needs at least one
        // opponent, and ties keep the first one found.
        foreach (Cell c in targetCell.GetValidCellNeighboursNotOccupied())
        {
            if (!c.IsTaken && CombatEngineTIO.Instance.EffectedTiles.Find(cd => cd.OurCell == c) == null)
            {
                int numberOfUnits = c.GetNeighbourOpponents(true, caster.StageObject.Cell).Count;
                if (numberOfUnits > highestNumber)
                {
                    highestNumber = numberOfUnits;
                    cellToAttack = c;
                }
            }
        }

        // If no neighbour qualifies, the grenade falls back to the grid cell closest to the
        // target's position.
        if (cellToAttack == null)
        {
            cellToAttack = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(targetCell.transform.position);
        }

        TinyTween.FloatTween timeTween = new TinyTween.FloatTween();
        timeTween.Start(0, 1, 0.65f, TinyTween.ScaleFuncs.Linear);

        Vector3 throwPosition = caster.StageObject.CharacterObject.transform.Find("thrownPosition").transform.position;
        // The control point is the midpoint between hand and cell, raised 250 units, which gives
        // the arc its height.
        Vector3 heightOfArc = (throwPosition + (cellToAttack.transform.position - throwPosition) * .5f) + new Vector3(0, 250, 0);

        // Flips the grenade sprite when the landing cell is left of the hunter.
        float xScale = cellToAttack.transform.position.x < caster.StageObject.transform.position.x ? -1 : 1;

        this.GrenadeObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(@"Prefabs/Combat/CharacterAbilities/Enemies/BountyHunterEnemy/Grenade.prefab"));
        this.GrenadeObject.transform.position = throwPosition;
        this.GrenadeObject.transform.localScale = new Vector3(xScale, 1, 1);
        // The cell is stored before the flight, so the countdown has a cell to use even if it ends
        // while the grenade is still in the air.
        this.grenadeCell = cellToAttack;

        while (timeTween.State == TinyTween.TweenState.Running)
        {
            timeTween.Update(Time.deltaTime);
            // Nested lerps form a quadratic Bezier. At t = 0.5 the position is 0.25 of the start,
            // 0.5 of the control point and 0.25 of the landing cell.
            Vector3 startCurvePosition = Vector3.Lerp(throwPosition, heightOfArc, timeTween.CurrentValue);
            Vector3 endCurvePosition = Vector3.Lerp(heightOfArc, cellToAttack.transform.position, timeTween.CurrentValue);

            this.GrenadeObject.transform.position = Vector3.Lerp(startCurvePosition, endCurvePosition, timeTween.CurrentValue);

            yield return null;
        }

        // On landing, the grenade switches to its idle loop until the "Exit" trigger at
        // detonation.
        this.GrenadeObject.GetComponentInChildren<Animator>().SetTrigger("AltLoop");
    }


    public void OnPursue(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        HexDirection direction = Hexagon.GetHexDirection(caster.StageObject.Cell, target.StageObject.Cell);
        Cell cellToChange = caster.StageObject.Cell.GetCelInDirection(direction);

        List<Unit> unitsInBetween = new List<Unit>();

        // Walks up to three cells from the hunter toward the target, collecting any units on them.
        // It stops on the target's cell if that comes first. Otherwise cellToChange ends one cell
        // past the third.
        for (int i = 0;i < 3;++i)
        {
            if(cellToChange.Unit != null)
            {
                unitsInBetween.Add(cellToChange.Unit);
            }

            if(cellToChange == target.StageObject.Cell)
            {
                break;
            }

            cellToChange = cellToChange.GetCelInDirection(direction);
        }

        // Both coroutines start in the same frame, so the path units are hit and knocked aside
        // while the hunter moves to cellToChange.
        SystemsManager.Instance.StartChildCoroutine(doPursueAttacks(s, unitsInBetween));
        SystemsManager.Instance.StartChildCoroutine(doPursue(s, caster, target, cellToChange,unitsInBetween));
        

    }

    IEnumerator doPursueAttacks(SimpleSkillWithCallback s, List<Unit> cellsInBetween)
    {
        for(int i = 0;i < cellsInBetween.Count; ++i)
        {
            if(cellsInBetween[i] != null)
            {
                FModSounds.Instance.PlayOneShot(FModEvents.SwordImpale);
                cellsInBetween[i].KnockbackCharacterToTheSide(this.StageObject.Cell, false, true);
                s.ApplyDmgToTarget(1, cellsInBetween[i]);
            }
            // Yielding a float pauses only until the next frame, so each unit is hit one frame
            // after the last.
            yield return 0.025f;
        }
    }
    IEnumerator doPursue(SimpleSkillWithCallback s, BaseClass caster, BaseClass target, Cell c, List<Unit> unitsInBetween)
    {
        // Starts a 0.1-second move, waits that long, and then plays the finishing animation.
        caster.StageObject.ForceMoveToNewLocationGradually(c, 0.1f, false, true);
        yield return new WaitForSeconds(0.1f);
        caster.SetTriggerAnim("PlayExtraAnim0", true);
    }

    public void OnSteelSweep(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        List<Cell> cells = caster.StageObject.Cell.GetValidCellNeighbours();
        // The skipped cell is chosen by facing: UP_LEFT when facing right, DOWN_RIGHT otherwise.
        // Every other neighbour takes damage, including empty cells.
        Cell cellToNotHit = StageObject.Cell.GetCelInDirection(this.StageObject.IsFacingRight ? HexDirection.UP_LEFT : HexDirection.DOWN_RIGHT);//To the left.

        foreach (Cell c in cells)
        {
            if (c != cellToNotHit)
            {
                s.ApplyDmgToTarget(1, c);
            }
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        // Scores Subdue by the same landing-cell choice the throw uses, at 0.6 per opponent around
        // the best cell. For example, two opponents score 1.2, and no valid cell scores 0.
        if (skill.IdName == "Subdue")
        {
            float viability = 0;

            Cell cellToAttack = null;

            foreach (Cell c in target.StageObject.Cell.GetValidCellNeighboursNotOccupied())
            {
                if (!c.IsTaken && CombatEngineTIO.Instance.EffectedTiles.Find(cd => cd.OurCell == c) == null)
                {
                    int numberOfUnits = c.GetNeighbourOpponents(true, StageObject.Cell).Count;
                    if (numberOfUnits > viability)
                    {
                        viability = numberOfUnits;
                        cellToAttack = c;
                    }
                }
            }

            if (cellToAttack == null || viability == 0)
            {
                return 0;
            }

            return viability * 0.6f;
        }
        else if(skill.IdName == "Pursue")
        {
            return TioAiPlayer.CellValueForChargeAndReplaceCellWithSelf(skill, cell, target, 2);
        }
        else if (skill.IdName == "SteelSweep")
        {
            int unitsThatGetHit = 0;
            // The skipped cell is picked by whether the target lies left of the candidate cell. It
            // is found from the hunter's current cell.
            Cell cellToNotHit = StageObject.Cell.GetCelInDirection(target.StageObject.Cell.transform.position.x < cell.transform.position.x ? HexDirection.UP_LEFT : HexDirection.DOWN_RIGHT);//To the left.

            foreach (Cell c in cell.GetValidCellNeighbours())
            {
                if (c != null && c.Unit != null && c.Unit.CharacterClass.IsGoodGuy && c != cellToNotHit)
                {
                    ++unitsThatGetHit;
                }
            }

            // Counts the good guys that the sweep would hit from the candidate cell. Fewer than 2
            // scores 0, 2 scores 0.5, 3 scores 1, and 4 to 6 score 10.
            switch (unitsThatGetHit)
            {
                case 2:
                    return 0.5f;
                case 3:
                    return 1;
                case 4:
                case 5:
                case 6:
                    return 10f;
                default:
                    return 0;
            }
        }
        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> desires = new List<AiCombatDesire>();
        // Subdue is offered only while no bounty hunter has a grenade live.
        if (GrenadeInUse == false)
        {
            desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Subdue"), 1));
        }
        desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Pursue"), 1));
        desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("SteelSweep"), 1));
        desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Disarm"), 1));


        return desires;
    }
}
