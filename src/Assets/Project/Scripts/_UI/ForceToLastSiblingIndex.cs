using UnityEngine;

/// <summary>
/// Keeps its object drawn above its siblings (last in the parent's child order) while PushToLastIndex is set.
/// </summary>
public class ForceToLastSiblingIndex : MonoBehaviour
{
    public bool PushToLastIndex;

    private void LateUpdate()
    {
        if (PushToLastIndex && transform.parent != null && transform.GetSiblingIndex() != transform.parent.childCount - 1)
        {
            transform.SetAsLastSibling();
        }
    }
}
