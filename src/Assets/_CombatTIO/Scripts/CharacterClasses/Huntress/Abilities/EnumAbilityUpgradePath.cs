/// <summary>
/// Two upgrade paths an ability can take: PATH_A or PATH_B.
/// </summary>
public enum EnumAbilityUpgradePath
{
    PATH_A,
    PATH_B,
}
