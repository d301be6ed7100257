using CharacterEnums;

/// <summary>Champion's Order: the ordered ally's attack is multiplied for its next rounds.</summary>
public class BuffChampionsOrder : BuffBase
{
    public BuffChampionsOrder(BaseClass character, int duration, float attackMultiplier, int rounds) : base(character, null, UnityEngine.Mathf.Max(duration, rounds))
    {
        Name = "Champion's Order";
        UniqueNameId = "ChampionsOrder";
        Description = "Attack increased by " + UnityEngine.Mathf.RoundToInt((attackMultiplier - 1f) * 100f) + "%";
        AddStatMod(CharacterSubStats.ATK, 0, attackMultiplier);
    }
}
