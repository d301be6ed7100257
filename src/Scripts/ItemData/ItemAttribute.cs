/// <summary>
/// An effect of an item as the loot tables write it ("RestoreHP:10" is name RestoreHP, value 10).
/// </summary>
public class ItemAttribute
{
    public string attributeName;
    public int attributeValue;

    public ItemAttribute(string attributeName, int attributeValue)
    {
        this.attributeName = attributeName;
        this.attributeValue = attributeValue;
    }
}
