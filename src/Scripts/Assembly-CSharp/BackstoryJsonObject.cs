/*
 * Holds one backstory entry as public fields for JSON mapping; its arrays start empty rather than
 * null, and DaysUntilRepeatable defaults to 2400, which is twenty 120-day years.
 */
using Newtonsoft.Json;
using Pathfinding.Serialization.JsonFx;

public class BackstoryJsonObject
{
	public string Id;
	public string Category;
	public float ProbabilityWeight;
	public string Goal;
	public string[] StoryPrereq = new string[0];
	public string[] OtherPrereq = new string[0];
	public string[] Text = new string[0];
	public int DaysUntilRepeatable = 120 * 20;
	public string[] LoyaltyQuest = new string[0];
	public string[] Traits = new string[0];
	public string[] TraitType = new string[0];
}
