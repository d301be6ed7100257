using System.Collections.Generic;

public class CharacterTraitTypeDescriptorObject
{
    /// <summary>
    /// The CharacterTraitType this object describes. 
    /// </summary>
    public CharacterTraitTypeDescriptor Type;

    /// <summary>
    /// The inverse of the CharacterTraitType this object describes.
    /// </summary>
    public CharacterTraitTypeDescriptor InverseType;

    /// <summary>
    /// Starts as an empty list, so callers can add traits without a null check.
    /// </summary>
    public List<CharacterTrait> Traits = new List<CharacterTrait>();
}
