/// <summary>
/// ANY is value 0, so an unset makeup reads as ANY.
/// </summary>
public enum PartyMakeupEnum
{
    ANY,
    SAME_PARTY,
    TARGET,
    ENTIRE_PARTY,
    TARGET_AND_RAND_ALLY, // ally of target can be anyone
    TARGET_AND_RAND_GOOD_ALLY,
    TARGET_AND_RAND_EVIL_ALLY,
    TARGET_AND_RAND_FRIENDLY_ALLY,
    TARGET_AND_RAND_HATED_ALLY,
    TARGET_AND_TWO_RANDOM_ALLY,// this is for kidnapping. the target, the ally and a second person in the party
    TARGET_AND_TWO_GOOD_ALLIGNED_ALLY,// the randomly selected ally is one of the 2 memebers with the highest alignment
    TWO_NON_TARGET_RAND_FRIENDLY_ALLY,
    TWO_NON_TARGET_RAND_ALLY, // this is for murdering & stealing because stealing now more or less works like murder
    TARGET_AND_RAND_GREAT_FRIENDS_ALLY,
    /// <summary>
    /// TOTAL is 14, the member count. Add new members above it so that count stays true.
    /// </summary>
    TOTAL
}
