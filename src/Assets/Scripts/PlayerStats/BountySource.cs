/// <summary>
/// Five bounty source kinds: individual, realm, religion, merchant, or other.
/// </summary>
public enum BountySource
{
    INDIVIDUAL,
    REALM,
    RELIGION,
    MERCHANT,
    OTHER
}
