using Pathfinding;
using UnityEngine;

//used as a marker by the AI - avoids the need for modifications
public class TravelpathBlocker : MonoBehaviour
{
    /// <summary>
    /// Hides the marker sprite at runtime, and the object stays active.
    /// </summary>
    protected virtual void Start()
    {
        SpriteRenderer render = gameObject.GetComponent<SpriteRenderer>();
        if (render)
        {
            render.enabled = false;
        }
    }
}
