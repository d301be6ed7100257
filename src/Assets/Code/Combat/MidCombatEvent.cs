// A scripted event shown when combat reaches the given round.
public class MidCombatEvent
{
    public int round;
    public string eventName;
}
