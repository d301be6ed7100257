/*
 * A data record for one remembered event: where and when it happened, who was involved, the
 * affinity at that time, its importance, and a window of dates for recalling it.
 */
using UnityEngine;

public class LongTermMemory
{
	public string LocationOfMemory;
	public TileSetType TilesetOfMemory;
    public float Importance;
	public BaseClass OtherPerson;
	public float AffinityAtTimeOfMemory;
	public int DateOfMemory;
	public int MinDateBeforeRecall;
	public int MaxDateBeforeRecall;
	public string MemoryType;
	public string MemoryScriptedEvent;
	public string MemoryDescription;

	public LongTermMemory()
	{
	}
}
