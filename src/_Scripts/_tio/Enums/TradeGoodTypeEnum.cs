/// <summary>
/// Four categories of trade goods, from Food through Rare.
/// </summary>
public enum TradeGoodTypeEnum {
    Food,
    Resource,
    Luxury,
    Rare
}
