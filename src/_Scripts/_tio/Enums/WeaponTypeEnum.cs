/// <summary>
/// Eight weapon kinds; TOTAL equals 8, their count, and is no weapon.
/// </summary>
public enum WeaponTypeEnum {
    polearm,
    sword,
    twoHandedSword,
    bow,
    fistWeapon,
    lute,
    wand,
    staff,
    TOTAL
}
