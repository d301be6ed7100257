/// <summary>
/// None is value 2, not 0, so an unset field reads as RevoltSuccess.
/// </summary>
public enum ReasonForNewHouse
{
    RevoltSuccess, //If you need to make a new house because of the revolution, use this
    NewRulerAppointedFromDifferentHouse, //If you need to make a new house for any other reason, use this
    None,
    TooManyHoldings,
    AppeaseVassals,
}
