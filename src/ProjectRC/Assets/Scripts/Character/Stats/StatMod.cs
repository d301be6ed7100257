/*
 * Timed stat modifier carrying a flat amount and a multiplier; the stat holding it calls
 * OnStartTurn and OnEndTurn and removes it when either returns true.
 */
using UnityEngine;

public class StatMod
{
    public int CurRound;
    public int RoundsToLast = 1;

    public int ModNumAmount = 0;
    public float ModPercentAmount = 1;

    public ShortGuid id;

    public bool HasBeenHereSinceStartOfTurn;

    public StatMod(int totalRounds,int amount,float percent)
    {
        id = ShortGuid.NewGuid();

        RoundsToLast = totalRounds;
        ModNumAmount = amount;
        ModPercentAmount = percent;
    }

    public bool OnStartTurn()
    {
        HasBeenHereSinceStartOfTurn = true;
        return false;
    }

    public bool OnEndTurn()
    {
        //checks to see if the mod should expire
        if (HasBeenHereSinceStartOfTurn && RoundsToLast != -1)
        {
            // Only turns that began with the mod present are counted; RoundsToLast -1 never
            // expires, and RoundsToLast 2 expires on the second counted end of turn.
            if (++CurRound >= RoundsToLast)
            {
                return true;
            }
        }
        return false;
    }
}
