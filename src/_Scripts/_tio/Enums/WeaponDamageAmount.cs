/// <summary>
/// Seven damage tiers by value, from BARELY_ANY at 0 to DEVASTATING at 6.
/// </summary>
public enum WeaponDamageAmount
{
	BARELY_ANY,
	LOW,
	MID_LOW,
	MID,
	MID_HIGH,
	HIGH,
	DEVASTATING
}
