/*
 * Click handler that keeps one highlight on among sibling slots. A click clears the Highlight of
 * the ClickHighlightItem on each first grandchild under this object's grandparent, then shows its
 * own Highlight, which starts hidden.
 */
using UnityEngine.EventSystems;

public class ClickHighlightItem : UnityEngine.MonoBehaviour, IPointerClickHandler
{
    public UnityEngine.GameObject Highlight;
    
    
    private void Start()
    {
        Highlight.gameObject.SetActive(false);
    }
    public void OnPointerClick(PointerEventData data)
    {
        UnityEngine.Transform container = transform.parent.parent;
        for (int i = 0; i < container.childCount; i++)
        {
            if (container.GetChild(i).childCount > 0)
            {
                container.GetChild(i).GetChild(0).GetComponent<ClickHighlightItem>().Highlight.SetActive(false);
            }
        }

        Highlight.gameObject.SetActive(true);
    }
}
