// How a skill needs to see its target.
public enum LineOfSightType
{
    LOS_REQUIRED,
    LOS_NOT_REQUIRED,
    // only obstacles that fully block vision stop the skill
    LOS_ONLY_FULL_BLOCKED,
    // partial cover is ignored (no partial line of sight penalty)
    LOS_PARTIAL_TREATED_AS_NOTHING
}
