/*
 * An OutlawMarksman that drops the inherited ChargeAttack skill. Its AI offers only the inherited
 * Quickdraw skill, as a range attack.
 */
using System.Collections.Generic;

public class MercArcher : OutlawMarksman
{
    public MercArcher()
    {
		mSkills.RemoveAll((d) => d.IdName == "ChargeAttack");
		ClassName = "MercArcher";
		ClassDescription = "<elementdark>Dark</elementdark> Archer";
	}
    public override List<AiCombatDesire> DoCombatAi()
    {
		return new List<AiCombatDesire>
		{
		new AiCombatDesire(AiCombatDesireType.RangeAttack, Utility.GetValue(SkillsByName, "Quickdraw"))
		};
	}
}
