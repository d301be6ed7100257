/*
 * Base behaviour for a scripted-event text row. On Awake it clears IsAnimating, searches upward
 * from its parent for the nearest TioScrollRect, and caches its own RectTransform so that
 * GetHeight can read the row's current height.
 */
using UnityEngine;
using TMPro;


using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ScriptedEventTextBase : MonoBehaviour
{
    //--------------------------------------
    // Variables:
    //----------------------------------------------
    public RectTransform RT;
    public TioScrollRect TioSR;
    [SerializeField]
    protected TextMeshProUGUI Text;

    public virtual bool IsAnimating { get; set; }



    //--------------------------------------------
    // MonoBehaviors:
    //--------------------------------------------
    public virtual void Awake()
    {
        IsAnimating = false;
        Transform parent = transform.parent;
        if (parent != null)
        {
            // Checks the parent and then up to four further ancestors. The search stops at the
            // first TioScrollRect or at the hierarchy root, so TioSR stays null if neither yields
            // one.
            for (int i = 0; i < 5; i++)
            {
                TioSR = parent.GetComponent<TioScrollRect>();
                if (TioSR != null || parent.parent == null)
                {
                    break;
                }
                parent = parent.parent;
            }
        }
       
        RT = GetComponent<RectTransform>();
    }

    public float GetHeight()
    {
        return RT.sizeDelta.y;
    }
}
