// The difficulty presets offered by DifficultyOptionsScreen, saved with DifficultyOptions and shown in the save headers.
public enum DifficultyPresetEnum
{
	Adventurer,
	Mercenary,
	BattleHardened,
	Warlord,
	Custom
}
