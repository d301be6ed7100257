// Encounter strength; DifficultyOptionsScreen casts the selector index to it, so the order matters.
public enum EncounterDifficultyMode
{
	/// <summary>
	/// Selector index 0 gives EASY, 1 NORMAL and 2 HARD; inserting a member before HARD shifts
	/// those indices.
	/// </summary>
	EASY,
	NORMAL,
	HARD
}
