// A plot type as the data file gives it; SimPlotData turns the names into enums.
public class SimPlotDataJsonObject
{
    /// <summary>
    /// Plot category name as text; the empty default means the file gave none.
    /// </summary>
    public string SimPlotCategory = "";
    public int RequiredTargetOpinion;
    public int RequiredSchemingValue;
    public int NumAllowedAtOnce;
    public int GlobalYearCooldown;
    public int PersonalYearCooldown;
    public int SuccessChancePlotterSchemingValue;
    public int SuccessChanceSchemingValueMultiplier;
    public int WealthPlotterChangeOnSuccess;
    public int WealthPlotterChangeOnFailure;
    public int WealthTargetChangeOnSuccess;
    public int WealthTargetChangeOnFailure;
    /// <summary>
    /// These two default to empty arrays, while the trait and quest arrays below stay null when the
    /// file omits them.
    /// </summary>
    public string[] DisqualifyingTraits = new string[0];
    public string[] RequiredWealthCategory = new string[0];
    public string[] TraitsThatAddToSuccessChance;
    public string[] TraitsThatSubtractSuccessChance;
    public string[] QuestNodes;
    public string[] QuestsFromSuccess;
    public string[] QuestsFromFailure;
}
