// What an enemy wants to do with a skill; the AI uses BuffUnit skills on allies and the others on the party.
public enum AiCombatDesireType
{
	/// <summary>
	/// None is 0, so a field that is never assigned holds None.
	/// </summary>
	None,
	MeleeAttack,
	RangeAttack,
	SpellAttack,
	BuffUnit,
	BuffSelf,
	SummonUnit
}
