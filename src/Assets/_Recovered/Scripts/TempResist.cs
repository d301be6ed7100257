/*
 * A Resist that also records a total round count and a current round counter.
 */
using System;

public class TempResist : Resist {
    public TempResist(ResistType type, int numRounds) {
        this.Type = type;
        this.TotalRounds = numRounds;
    }

    public int CurrentRound;

    public int TotalRounds = 1;
}
