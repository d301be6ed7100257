/// <summary>
/// Effects an OnDamageMod applies to each victim: burning or marking.
/// </summary>
public enum OnDamageModTypes
{
    BURN_FOR_X_ROUNDS,
    MARK_FOR_X_ROUNDS,
}
