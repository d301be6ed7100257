/// <summary>A screen that lists a character's abilities with AbilityIcons (level up, ability and upgrade screens).</summary>
public interface AbilityIconHelper
{
    PlayerBaseClass GetCurrentCharacter();
    void RefreshScreen();
    void OnAbilitySelected(PlayerSkill skill);
    void MouseOver(PlayerSkill skill);
    void MouseExit(PlayerSkill skill);
    void AbilityUpgraded(PlayerSkill skill);
    void NextAbility();
    void PrevAbility();
    void SetAbility(BaseClass character, PlayerSkill skill, AbilityIconHelper screen);
}
