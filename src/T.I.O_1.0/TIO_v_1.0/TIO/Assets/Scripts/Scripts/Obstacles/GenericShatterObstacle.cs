/*
 * Obstacle that breaks once its health reaches zero and gives subclasses an OnShatter hook.
 * TakeDamage runs OnShatter, the sound, the "Shatter" animation and the hex clear, in that order.
 * For example, health 10 hit for 4 and then 6 shatters on the second hit, and any later hits are
 * ignored.
 */
using UnityEngine;

public class GenericShatterObstacle : CombatGridObstacle
{
    [SerializeField]
    private Animator Anim;

    bool broken = false;
    public override void TakeDamage(float num, bool playSoundOnDestruction)
    {
        if (IsTargettable && !broken)
        {
            Health -= num;
            if (Health <= 0)
            {   
                broken = true;
                OnShatter();
                FModSounds.Instance.PlayOneShot(this.DestructionSound);
                Anim.SetTrigger("Shatter");
                SetHex(null);
            }
        }
    }

    public virtual void OnShatter()
    {
    }
}
