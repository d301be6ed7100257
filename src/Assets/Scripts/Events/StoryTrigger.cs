/*
 * Records a story trigger id with three free string slots, stamping the creation day from the
 * world's day counter.
 */
using UnityEngine;

class StoryTrigger
{
    public StoryTriggerEnum TriggerId { get; private set; }
    public string VarA;
    public string VarB;
    public string VarC;
    public int DateOccured { get; private set; }

    public StoryTrigger(StoryTriggerEnum id)
    {
        TriggerId = id;
        DateOccured = WorldInfo.Instance.CurrentDaySinceStartOfTime;
    }
}
