/// <summary>
/// Four restrictions on houses, rulers and religion; their order sets each value's integer.
/// </summary>
public enum AiLogicFrozenEnum
{
    HouseCannotBecomeInvolvedInWar,
    HouseCannotLoseLand,
    RulerCannotDie,
    ReligionLocked
}
