/// <summary>
/// World event entry: an id, display text, icon, effect lists, an optional follow-up event with a
/// chance that defaults to 1, a duration, and a destroyed-region flag that defaults to true.
/// </summary>
public class WorldEventDataJson
{
    public string EventId;
    public string Name = "";
    public string Description = "";
    public string EventIcon = "";

    public string[] Effects;
    public string CanLeadToEvent;
    public float ChanceToLeadToEvent = 1;
    public string[] TradeGoodEffects;
    public string[] MissionsGenerated;
    public string[] EncountersGenerated;
    public int Duration;
    public bool AllowDuringDestroyedRegion = true;
}
