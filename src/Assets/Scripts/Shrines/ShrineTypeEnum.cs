/// <summary>
/// Four shrine types; ChooseBoon is 0 and so it is the default.
/// </summary>
public enum ShrineTypeEnum
{
    ChooseBoon,
    MakeSacrifice,
    Event,
    Challenge
}
