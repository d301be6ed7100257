/// <summary>
/// Five age bands and two sex requirements that a quest can place on a party.
/// </summary>
public enum QuestPartyRequirement
{
    AGE_UNDER_21,
    AGE_UNDER_30,
    AGE_OVER_30,
    AGE_OVER_50,
    AGE_OVER_70,
    SEX_MALE,
    SEX_FEMALE
}
