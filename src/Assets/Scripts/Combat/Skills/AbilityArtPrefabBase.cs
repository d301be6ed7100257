using UnityEngine;

/// <summary>
/// Sits on an ability's effect prefab; its animation events hand the moments of the effect back to the skill
/// that spawned it (Skill): the hit, a misc moment, the hit of the art itself, the end.
/// </summary>
public class AbilityArtPrefabBase : MonoBehaviour
{
    public BaseSkill Skill;

    public void PrepareDamage()
    {
        Skill?.PrepareDamage();
    }

    public void MiscCallback()
    {
        Skill?.MiscCallback();
    }

    public void AdditionalDamageCallback()
    {
        Skill?.AdditionalDamageCallback();
    }

    public void OnAttackAnimComplete()
    {
        Skill?.OnAttackAnimComplete();
    }
}
