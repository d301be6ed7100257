/// <summary>
/// Queued training jobs: the character, a trait category to learn or a specific trait to remove,
/// and the job's day span.
/// </summary>
public class CharacterLearningTraitObject
{
    public BaseClass Character;
    public CharacterTraitCategory Trait;
    public int StartDay;
    public int LastDay;
}

public class CharacterRemovingTraitObject
{
    public BaseClass Character;
    public CharacterTrait Trait;
    public int StartDay;
    public int LastDay;
}
