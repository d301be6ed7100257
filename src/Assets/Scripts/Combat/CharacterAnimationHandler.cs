using UnityEngine;

/// <summary>
/// Sits on a character's animated render object. The attack animations' events call these methods, which hand them
/// to the combat engine (and so to the ability being used).
/// </summary>
public class CharacterAnimationHandler : MonoBehaviour
{
    // Alternative materials for the character's sprite (e.g. a stealth shader).
    public Material[] ExtraMaterials;

    // The skill whose animation is playing.
    public BaseSkill AssociatedSkill;

    public void OnAttackLanded()
    {
        CombatEngineTIO.Instance.OnAttackLanded();
    }

    public void OnCharacterVoicePlay()
    {
        CombatEngineTIO.Instance.OnCharacterVoicePlay();
    }

    public void OnMiscCallbackForAbility()
    {
        CombatEngineTIO.Instance.OnMiscCallbackForAbility();
    }

    public void OnPlayAudio()
    {
        CombatEngineTIO.Instance.OnPlayAudio();
    }

    public void OnPlayGetHitAudio()
    {
        CombatEngineTIO.Instance.OnPlayGetHitAudio();
    }

    public void OnAnimComplete()
    {
        AssociatedSkill = null;
        CombatEngineTIO.Instance.OnAttackAnimComplete();
    }

    // The death animation's last event: the fight may go on (CombatEngineTIO waits on WaitingOnDeathAnim).
    public void OnDeathAnimComplete()
    {
        CombatEngineTIO.WaitingOnDeathAnim = false;
    }
}
