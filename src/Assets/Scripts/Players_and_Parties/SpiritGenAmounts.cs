/*
 * Maps each combat or party action to a fixed spirit change, read through one lazily created
 * shared instance. Positive entries raise spirit and negative ones lower it. GetSpiritFromAction
 * only reads the table and never changes it.
 */
using System.Collections.Generic;

/// <summary>How much spirit (morale) a party member gains or loses for each combat action.</summary>
public class SpiritGenAmounts
{
    private static SpiritGenAmounts _instance;
    /// <summary>
    /// Built on the first read of Instance; every caller then shares this one table.
    /// </summary>
    public static SpiritGenAmounts Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SpiritGenAmounts();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Example entries: DEATH gives -15 and PASS_TURN gives 1. An action left out of this table
    /// counts as a change of zero.
    /// </summary>
    private readonly Dictionary<SpiritChangeAction, int> mAmounts = new Dictionary<SpiritChangeAction, int>
    {
        { SpiritChangeAction.AMBUSHING_AN_ENEMY, 10 },
        { SpiritChangeAction.OBJECTIVE_COMPLETE, 10 },
        { SpiritChangeAction.WINNING_BATTLE, 10 },
        { SpiritChangeAction.REGAIN_CONSCIOUSNESS, 5 },
        { SpiritChangeAction.MADE_KILLING_BLOW, 5 },
        { SpiritChangeAction.GOT_A_CRITICAL_HIT, 3 },
        { SpiritChangeAction.HEAL_RECEIVED, 2 },
        { SpiritChangeAction.CONDITION_REMOVED, 2 },
        { SpiritChangeAction.DODGE_ATTACK, 2 },
        { SpiritChangeAction.DODGE_NEAR_DEATH_ATTACK, 5 },
        { SpiritChangeAction.BEEN_AMBUSHED, -10 },
        { SpiritChangeAction.DEATH, -15 },
        { SpiritChangeAction.RUNNING_AWAY_FROM_BATTLE, -10 },
        { SpiritChangeAction.FALLING_UNCONSCIOUS, -10 },
        { SpiritChangeAction.RECEIVED_CRITICAL_HIT, -3 },
        { SpiritChangeAction.INJURY_RECEIVED, -5 },
        { SpiritChangeAction.TEMP_ALLY_DIES, -5 },
        { SpiritChangeAction.CHANNEL_INTERRUPTED, -3 },
        { SpiritChangeAction.BEING_FLANKED, -2 },
        { SpiritChangeAction.MISS_ATTACK, -1 },
        { SpiritChangeAction.DISARM_TRAP, 3 },
        { SpiritChangeAction.HIT_BY_TRAP, -3 },
        { SpiritChangeAction.RESTING, 5 },
        { SpiritChangeAction.PASS_TURN, 1 },
        { SpiritChangeAction.NORMAL_ATTACK, 1 },
        { SpiritChangeAction.EXPLORE_BONUS, 2 },
        { SpiritChangeAction.POSITIVE_PARTY_INTERACTION, 3 },
        { SpiritChangeAction.NEGATIVE_PARTY_INTERACTION, -3 },
        { SpiritChangeAction.COUGHT_DISEASE, -5 },
    };

    public int GetSpiritFromAction(SpiritChangeAction action)
    {
        int amount;
        // TryGetValue means an unlisted action returns 0, a neutral change, instead of throwing
        // KeyNotFoundException.
        return mAmounts.TryGetValue(action, out amount) ? amount : 0;
    }
}
