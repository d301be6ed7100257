/*
 * A dialogue entry: a catalyst and trigger, text lines, timing, priority and filters on party,
 * personality, class and relationship.
 */
using UnityEngine;

public class DynamicDialogueJsonObject
{
    public string Catalyst = "NONE";
    public string UniqueName = "";
    public string MetaData = "";
    public string QuestName = "";
    public string Trigger;
    public string PartyMakeupReq = "ANY";
    public string[] Text;
    public bool FireImmediately = true;
    public int AutoAdvanceTime = 4;
    /// <summary>
    /// The three day counters default to -1, while priority defaults to 1 and auto-advance time
    /// defaults to 4.
    /// </summary>
    public int DaysUntilRepeat = -1;
    public int DaysUntilExpiration = -1;
    public int DayDelayForTrigger = -1;
    public int Priority = 1;
    public bool ClearQueueOnFinish = true;
    public string TargetPersonality;
    public string OtherPersonality;
    public bool CurrentGuildMembersOnly;
    public bool IsNewRelationship;
    /// <summary>
    /// These arrays default to empty, whereas Text and the personality strings stay null when
    /// absent.
    /// </summary>
    public string[] ClassReq = new string[0];
    public string[] CatalystTriggerTags = new string[0];
    public string[] ToolTip = new string[0];
}
