/// <summary>
/// Ambition levels Low (0) through Gifted (3); Count equals 4.
/// </summary>
public enum SkillAmbition
{
	Low,
	Normal,
	High,
	Gifted,
	Count
}
