// What ends an encounter in victory: defeating every enemy, or (Escape) getting the party off the field.
public enum CombatEncounterGoal
{
    DefeatEnemies,
    Escape
}
