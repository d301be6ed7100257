/// <summary>
/// Pairs a string array of tags with a string array of items, both null unless assigned.
/// </summary>
public class MerchantJsonObject
{
    public string[] Tags;
    public string[] Items;
}
