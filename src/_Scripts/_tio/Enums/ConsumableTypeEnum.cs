/// <summary>
/// Consumable kind, as the consumables.json "type" names it.
/// </summary>
public enum ConsumableTypeEnum
{
    potion,
    elixir,
    supplies
}
