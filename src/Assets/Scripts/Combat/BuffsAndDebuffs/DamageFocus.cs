/// <summary>Character is forced to take the damage aimed at the holder (SourceOfDamage Type) for TotalRounds rounds.</summary>
public class DamageFocus
{
    public BaseClass Character;
    public int TotalRounds;
    public int CurrentRounds;
    public bool CanOverrideFocusCharacter;
    public SourceOfDamage Type;
}
