using UnityEngine;

/// <summary>
/// Receives an animation's end event to remove the effect object. Animators carrying one keep playing while
/// the rest of the scene is paused for a dramatic death.
/// </summary>
public class AnimCallbackHelper : MonoBehaviour
{
    public virtual void DestroyParent()
    {
        Destroy(gameObject);
    }
}
