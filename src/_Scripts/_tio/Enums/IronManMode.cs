// Ironman setting of a campaign: index 0/1 of the ironman selector in DifficultyOptionsScreen.
public enum IronManMode
{
	OFF,
	ENABLED
}
