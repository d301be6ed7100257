// What the skill bar's info line asks the player to pick (SkillbarUI.UpdateInfoBar); None hides it.
public enum InfoBarDetailEnum
{
    None,
    SelectTarget,
    SelectEmptyCell,
    NoValidTarget,
    SelectAlly,
    SelectDestination,
    SelectDirection,
    SelectLocation
}
