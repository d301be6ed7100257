/*
 * Pairs a character with the body part hit in an encounter, with TOTAL as the default part, and
 * holds a base injury's name, description, day counters and the character bound by Init.
 */
using UnityEngine;

// Stores the hit location in the encounter
public class RecentInjuryStatus
{
    public BaseClass Character;
    public BodyPartLocationEnum Part = BodyPartLocationEnum.TOTAL;
}


public class BaseInjury
{
    protected string mName, mDescription;
    protected int mNumDaysTillHealed;
    protected int mNumDaysWithInjury;
    protected BaseClass mCharacter;

    public string Name => mName;
    public string Description => mDescription;

    public void Init(BaseClass c)
    {
        mCharacter = c;
    }
}
