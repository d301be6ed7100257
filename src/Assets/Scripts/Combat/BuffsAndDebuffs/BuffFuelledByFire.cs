/// <summary>The Pyrolancer's passive shown as a buff: 5% attack per burning enemy or cell next to him (Value = stacks).</summary>
public class BuffFuelledByFire : BuffBase
{
    public BuffFuelledByFire(Pyrolancer character) : base(character, null, -1)
    {
        Name = "Fuelled by Fire";
        UniqueNameId = "FuelledByFire";
        ResourceIcon = "burning";
        Value = (int)character.GetPassiveCount();
        Description = "Attack Power increased by " + UnityEngine.Mathf.RoundToInt(Value * 5f) + "%";
    }
}
