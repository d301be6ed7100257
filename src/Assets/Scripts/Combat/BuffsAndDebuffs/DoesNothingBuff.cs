/// <summary>An icon with a name and description that explains a passive; it changes nothing itself.</summary>
public class DoesNothingBuff : BuffBase
{
    public DoesNothingBuff(BaseClass character, int roundsToLast, string name, string description, string icon) : base(character, null, roundsToLast)
    {
        Name = name;
        UniqueNameId = name;
        Description = description;
        ResourceIcon = icon;
    }
}
