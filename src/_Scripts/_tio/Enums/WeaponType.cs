/// <summary>
/// Two weapon kinds, bow and lance, with values 0 and 1.
/// </summary>
public enum WeaponType
{
	Bow,
	Lance
}
