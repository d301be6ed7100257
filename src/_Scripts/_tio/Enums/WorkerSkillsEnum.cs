/// <summary>
/// Ten worker skills; Count equals 10, their count, and is no skill.
/// </summary>
public enum WorkerSkillsEnum
{
	Physician,
	Apothecary,
	Surgeon,
	Stablemaster,
	Armorer,
	Trader,
	Merchant,
	Weaponsmith,
	Artificer,
	OfficerTraining,
	Count
}
