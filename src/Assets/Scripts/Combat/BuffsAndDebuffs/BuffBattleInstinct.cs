/*
 * Timed buff that multiplies attack and critical damage through stat mods. When hyperfocused, it
 * also holds one count of the owner's debuff-resistance lock from construction until shutdown.
 */
using CharacterEnums;

/// <summary>
/// Battle Instinct: damage and critical damage multiplied; Hyperfocused makes the Pugilist resist all debuffs.
/// A kill extends it (ExtendLength).
/// </summary>
public class BuffBattleInstinct : BuffBase
{
    private readonly bool mHyperfocused;

    public BuffBattleInstinct(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, float damageMultiplier, float powerMultiplier, bool hyperfocused)
        : base(character, secondaryCharacter, roundsToLast)
    {
        Name = "Battle Instinct";
        UniqueNameId = "BattleInstinct";
        Description = "Attack x" + damageMultiplier + ", critical damage x" + powerMultiplier + (hyperfocused ? ", resists all debuffs" : "");
        AddStatMod(CharacterSubStats.ATK, 0, damageMultiplier);
        AddStatMod(CharacterSubStats.CRIT_DAMAGE, 0, powerMultiplier);
        mHyperfocused = hyperfocused;
        if (mHyperfocused)
        {
            // The lock is a counter, so overlapping sources stack; OnShutdown gives back only this
            // one count.
            Character.ResistAllDebuffsLock++;
        }
    }

    public void ExtendLength(int rounds)
    {
        // Adds to the total rather than resetting CurrentRound, so extending a 3-round buff by 2
        // gives 5.
        RoundsToLast += rounds;
    }

    protected override void OnShutdown()
    {
        if (mHyperfocused)
        {
            Character.ResistAllDebuffsLock--;
        }
    }
}
