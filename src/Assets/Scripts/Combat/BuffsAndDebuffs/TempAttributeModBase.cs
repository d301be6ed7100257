/// <summary>
/// What the combat HUD shows of a temporary effect on a character (buff, debuff, damage booster...):
/// its name, description, icon or icon prefab, and a number drawn on the icon (stacks, shield left...).
/// </summary>
public class TempAttributeModBase
{
    public string Name = "";
    public string Description = "";
    // sprite name under BuffBase.RESOURCE_STATUS_FOLDER
    public string ResourceIcon = "genericBuff";
    // when set, "Prefabs/UI/Combat/Buffs/<ResourcePrefab>/<ResourcePrefab>.prefab" is shown instead of the icon
    public string ResourcePrefab = "";

    public int Value { get; set; }
}
