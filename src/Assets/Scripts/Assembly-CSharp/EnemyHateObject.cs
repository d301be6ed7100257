// How much an enemy hates one character: CurrentHate lasts the fight, TempHate is cleared every turn.
public class EnemyHateObject
{
	public BaseClass Character;
	public float CurrentHate;
	public float TempHate;
}
