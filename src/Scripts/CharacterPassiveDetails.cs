/// <summary>
/// Holds a passive type with two numbers; the constructor replaces VarNum2's field default of 5
/// with num2, which defaults to 0.
/// </summary>
public class CharacterPassiveDetails
{
    public CharacterPassiveEnum Passive;
    public int VarNum = 0;
    public int VarNum2 = 5;

    public CharacterPassiveDetails(CharacterPassiveEnum type, int num1 = 0, int num2 = 0)
    {
        Passive = type;
        VarNum = num1;
        VarNum2 = num2;
    }
}
