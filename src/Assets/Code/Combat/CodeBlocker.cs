/// <summary>
/// A reason the combat round may not end yet (CombatEngineTIO.AddEndOfRoundBlock); removed again by its guid.
/// </summary>
public class CodeBlocker
{
    public ShortGuid guid = ShortGuid.NewGuid();
    public string reason = "";
}
