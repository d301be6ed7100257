/// <summary>
/// Callbacks for item UI: selection with an equip flag, mouse enter and exit, and repair.
/// </summary>
public interface IEquipmentItemSelectable
{
    void ItemSelected(Item item, bool equipItem);
    void MouseOver(Item item);
    void MouseExit(Item item);
    void ItemRepaired(Item item);
}
