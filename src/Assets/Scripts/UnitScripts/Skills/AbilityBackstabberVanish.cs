/*
 * Hides the caster from the grid until his next turn, then places him beside a favoured target.
 * DealDamage subscribes OnNextTurn to the start-of-turn event and blinds adjacent IsGoodGuy units.
 * It then stores the old cell in OldCell, frees it and parks the model far off-screen. When the
 * caster's turn starts, OnNextTurn unsubscribes and places him on the first free valid cell beside
 * the most hated party member, or else falls back to the old cell area. DoSkill clears OldCell, so
 * OnCasterDeath only unsubscribes once the hide has run.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AbilityBackstabberVanish : BaseSkill
{
    Cell OldCell;

    public AbilityBackstabberVanish(BaseClass c) : base(c)
    {
        Name = "Vanish";
        mResourceSkillIcon = "";
        Description = " ";
        CanWeCrit = false;
        mDamageType = ResistType.NONE;
        mCooldownRounds = 3;
        mResourceSkillAnimation = "Attack1";
        CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
        PreventMovement = true;
        mRange = 3;
    }

    protected override void DealDamage(float attackStrength)
    {
        // Subscribed here rather than in DoSkill, so the return trigger exists only once the hide
        // actually happens.
        EventManager.Instance.OnStartCombatTurnEvent += OnNextTurn;

        List<Cell> neighbors = mLastUser.StageObject.Cell.GetNeighbours();
        foreach (var neighbor in neighbors)
        {
            Unit unitNb = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(neighbor);
            if (unitNb != null && unitNb.CharacterClass.IsGoodGuy)
            {
                BaseClass unit = unitNb.CharacterClass;
                DebuffBlind db = new DebuffBlind(unit, mLastUser, 1);
                unit.AddDebuff(db);
            }
        }

        // OldCell must be captured before the StageObject's Cell is set to null below, since it is
        // the only link back to the board.
        OldCell = mLastUser.StageObject.Cell;
        mLastUser.RemoveDebuffByType(ResistType.FLANKED);
        mLastUser.StageObject.IsFlanked = false;
        // Freeing the cell and nulling the StageObject's Cell take the caster off the grid; the
        // far-off position only hides the model.
        mLastUser.StageObject.Cell.SetOccupiedObject(null);
        mLastUser.StageObject.Cell = null;
        mLastUser.StageObject.transform.position = new Vector3(-5000, 0, 0);
        OldCell.MarkAsTurnover();
        OldCell.UnMark();
    }

    void OnNextTurn(BaseClass character)
    {
        if (character == mLastUser)
        {
            EventManager.Instance.OnStartCombatTurnEvent -= OnNextTurn;

            // Reappear adjacent to the most hated target
            IList<BaseClass> allChars = PartyManager.Instance.GetCurrentAlivePartySortedByMostHated(mLastUser as BaseEnemy);
            Cell targetCell = null;
            // Walks party members from most to least hated and stops at the first one with a free,
            // valid neighbouring cell. For example, if the top member is surrounded, the second
            // member's first free neighbour is used.
            for(int i = 0; i < allChars.Count; i++)
            {
                if (targetCell != null) // This is a break that leaves our loop
                    break;

                foreach (Cell c in allChars[i].StageObject.Cell.GetNeighbours(true))
                {
                    if (!c.IsTaken && c.ValidHexInCombat)
                    {
                        targetCell = c;
                        break;
                    }
                }
            }

            if (!(targetCell != null))
            {
                // Fallback: take the old cell if it is free, else its first free valid neighbour,
                // else shift OldCell to its first neighbour and try again.
                while (targetCell == null)
                {
                    if (!OldCell.IsTaken)
                    {
                        targetCell = OldCell;
                    }
                    else
                    {
                        List<Cell> neighbors = OldCell.GetNeighbours(true);
                        foreach (Cell c in neighbors)
                        {
                            if (!c.IsTaken && c.ValidHexInCombat)
                            {
                                targetCell = c;
                                break;
                            }
                        }

                        if(targetCell == null)
                        {
                            // If we can't reach our OldCell, find a new old cell
                            OldCell = neighbors[0];
                        }
                    }
                }
            }

            if (targetCell == null)
                Debug.LogWarning("Somehow we vanish and tried to return but couldn't find a valid cell!");

            // The caster occupies the chosen cell before he is revealed.
            mLastUser.StageObject.Cell = targetCell;
            mLastUser.StageObject.Cell.SetOccupiedObject(mLastUser.StageObject);
            (mLastUser as OutlawBackstabber).ShowHim();
        }
    }

    public override void OnCasterDeath()
    {
        // In case he dies while invisible
        if (OldCell != null)
        {
            // A non-null OldCell means the hide ran since the last DoSkill, so the turn handler
            // may still be subscribed; removing a handler that is already gone does nothing for C#
            // events.
            EventManager.Instance.OnStartCombatTurnEvent -= OnNextTurn;
        }

        base.OnCasterDeath();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // Reset so that a death before DealDamage runs leaves the event untouched.
        OldCell = null;
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.VanishOut);
    }
}
