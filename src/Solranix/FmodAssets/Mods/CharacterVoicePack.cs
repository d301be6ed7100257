/// <summary>
/// Holds a voice pack's id, display name and damage sound events. FModEvents.Count means no sound,
/// and Copy returns a field-by-field duplicate.
/// </summary>
public class CharacterVoicePack
{
    public VoicePackName Id;
    public string Name;

    public CharacterVoicePack Copy()
    {
        return new CharacterVoicePack()
        {
            Id = Id,
            Name = Name,
            OnTakeDamage = OnTakeDamage,
            OnDealDamage0 = OnDealDamage0,
            OnDealDamage1 = OnDealDamage1,
        };
    }


    public FModEvents OnTakeDamage = FModEvents.Count;
    public FModEvents OnDealDamage0 = FModEvents.Count;
    public FModEvents OnDealDamage1 = FModEvents.Count;
}
