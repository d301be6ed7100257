/// <summary>
/// None is the only declared member, so default(CharacterGoalEnum) is None.
/// </summary>
public enum CharacterGoalEnum
{
    None,
}
