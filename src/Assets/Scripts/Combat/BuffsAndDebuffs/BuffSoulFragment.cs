/// <summary>Soul fragments held by a boss; Value is the count shown on the icon.</summary>
public class BuffSoulFragment : BuffBase
{
    public BuffSoulFragment(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast)
    {
        Name = "Soul Fragments";
        UniqueNameId = "SoulFragment";
        Description = "Soul fragments gathered";
    }
}
