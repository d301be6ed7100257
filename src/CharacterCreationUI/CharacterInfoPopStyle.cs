/// <summary>
/// Lists two styles, selecting a trait category or removing a trait.
/// </summary>
public enum CharacterInfoPopStyle
{
    SelectTraitCategory,
    RemoveTrait,
}
