/*
 * Lowers one chosen stat for a set number of rounds under a caller-given name, description and
 * icon. The percent path passes amount as a factor, and the flat path passes it as a flat change.
 */
using CharacterEnums;
/// <summary>A named debuff that changes one stat: by a factor when isPercent, else by a flat amount.</summary>
public class DebuffGenericStatMod : DebuffBase
{
    private readonly CharacterSubStats mStat;
    private readonly float mAmount;
    private readonly bool mIsPercent;

    public DebuffGenericStatMod(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, float amount, string name, string description,
        CharacterSubStats stat, bool isPercent = true, string icon = "genericDebuff") : base(character, secondaryCharacter, roundsToLast, ResistType.NONE)
    {
        Name = name;
        UniqueNameId = name;
        Description = description;
        ResourceIcon = icon;
        mStat = stat;
        mAmount = amount;
        mIsPercent = isPercent;
    }

    public override void DoInitialEffects()
    {
        base.DoInitialEffects();
        // NUM_STATS serves as "no stat": the debuff then shows its icon but changes nothing.
        if (mStat != CharacterSubStats.NUM_STATS)
        {
            if (mIsPercent)
            {
                AddStatMod(mStat, 0, mAmount);
            }
            else
            {
                // The amount is negated and truncated toward zero, so 2.7 gives a flat change of
                // -2.
                AddStatMod(mStat, -(int)mAmount, 0f);
            }
        }
    }
}
