/// <summary>
/// Eleven skill classes; NONE is the last value (10), not the default 0.
/// </summary>
public enum SkillTypeClassification
{
    MELEE_DMG,
    RANGE_DMG,
    SPELL_DMG,
    SPELL_BUFF,
    BUFF_SELF,
    SPELL_DEBUFF,
    SPELL_REMOVE_DEBUFF,
    HEAL,
    SUMMON_UNIT, //factory
    MOVE,
    NONE//cleansed
}
