using System.Collections.Generic;

// A ruler trait as read from WorldSim/traits.json; PopulationManager fills in the enum fields and attribute mods.
public class RulerTraits
{
    public string Name = "";
    public string Category = "";
    public string[] ConflictingTraits = new string[0];
    public string[] AttributeEffect = new string[0];

    public RulerTraitsEnum Type;
    public RulerTraitCategory CategoryEnum;
    public List<RulerTraitsEnum> ConflictingTraitEnums = new List<RulerTraitsEnum>();
    public List<AttributeMod> AttributeMods = new List<AttributeMod>();
}
