/// <summary>
/// Ten named loyalty events, from Recruited to UniqueScriptedEvent.
/// </summary>
public enum LoyaltyEvents
{
    Recruited,
    Bonus,
    BuyRoundAtInn,
    ContractUpdated,
    Fatigued,
    FromSpiritAdjustment,
    NotPayingEmployees,
    QuestComplete,
    QuestFailed,
    UniqueScriptedEvent,
}
