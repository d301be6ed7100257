// Something to run at the start of a character's turn, after that character has started NumTurnsToWaitToCall turns.
public class CombatActionOnAnotherTurn
{
    public delegate void CombatActionCallback(BaseClass character, BaseClass secondaryCharacter);

    public ShortGuid ID = ShortGuid.NewGuid();
    public BaseClass Character;
    public BaseClass SecondaryCharacter;
    public int CurTurn;
    public int NumTurnsToWaitToCall;
    public CombatActionCallback FunctionToCall;
}
