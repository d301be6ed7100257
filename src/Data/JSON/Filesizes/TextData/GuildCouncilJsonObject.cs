/*
 * Three council role types of identical shape, each with a description, a sex and level values.
 * CouncilSuggestion turns a suggestion's Type string into a GuildReportStatus and copies its delay
 * and text.
 */
using System;

public class GuildCouncilBattlemasterJson
{
    public string Description;
    public string Sex;
    public int[] Levels;
}

public class GuildCouncilEmissaryJson
{
    public string Description;
    public string Sex;
    public int[] Levels;
}

public class GuildCouncilSpymasterJson
{
    public string Description;
    public string Sex;
    public int[] Levels;
}
public class CouncilSuggestionJson
{
    public string Type;
    public int DelayUntilRepeat;
    public string Text;
}

public class CouncilSuggestion
{
    public GuildReportStatus Type;
    public int DelayUntilRepeat;
    /// <summary>
    /// The constructor never sets this, so it starts at 0.
    /// </summary>
    public int NextDayAvailable;
    public string Text;
    public CouncilSuggestion(CouncilSuggestionJson c)
    {
        // The type string is converted with Utility.GetEnumFromString.
        Type = Utility.GetEnumFromString<GuildReportStatus>(c.Type);
        DelayUntilRepeat = c.DelayUntilRepeat;
        Text = c.Text;
    }
}
