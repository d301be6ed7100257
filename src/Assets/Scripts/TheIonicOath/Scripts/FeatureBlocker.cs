/// <summary>
/// Whether a game feature (e.g. leaving the city) is open to the player; the quest script (SetFeatureEnabled) closes it
/// with the reason shown to the player and when it opens again.
/// </summary>
public class FeatureBlocker
{
    public FeatureNameEnum Feature;
    public bool Enabled = true;
    public string ReasonForBeingDisabled = "";
    public string WhenToEnable = "";

    public FeatureBlocker(FeatureNameEnum feature)
    {
        Feature = feature;
    }

    public bool CheckIfEnabled()
    {
        return Enabled;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(Enabled);
        writer.Write(ReasonForBeingDisabled);
        writer.Write(WhenToEnable);
    }

    public void LoadData(ES2Reader reader)
    {
        Enabled = reader.Read<bool>();
        ReasonForBeingDisabled = reader.Read<string>();
        WhenToEnable = reader.Read<string>();
    }
}
