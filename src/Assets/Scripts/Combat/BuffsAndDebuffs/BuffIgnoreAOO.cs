/// <summary>Evasive Footing: Moving does not provoke attacks of opportunity (BaseClass tests it by UniqueNameId "IgnoreAOO").</summary>
public class BuffIgnoreAOO : BuffBase
{
    public BuffIgnoreAOO(BaseClass character, int roundsToLast) : base(character, null, roundsToLast)
    {
        Name = "Evasive Footing";
        UniqueNameId = "IgnoreAOO";
        Description = "Moving does not provoke attacks of opportunity";
    }
}
