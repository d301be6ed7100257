/// <summary>
/// A portrait layer name together with its compatible bases and its tags.
/// </summary>
public class CharacterPortraitObjectJson
{
    public string Layer;
    public string[] CompatibleBase;
    public string[] Tags;
}
