/// <summary>
/// Kinds of non-player character; Merchant is the only member.
/// </summary>
public enum NpcType
{
    Merchant,
}
