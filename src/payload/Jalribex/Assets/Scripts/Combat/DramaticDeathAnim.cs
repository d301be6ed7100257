using UnityEngine;

// destroy the animation parent
class DramaticDeathAnim : AnimCallbackHelper
{
    public override void DestroyParent()
    {
        // Destroys the whole parent object, taking this one with it.
        Object.Destroy(transform.parent.gameObject);
    }
}
