/*
 * Handles one popup button. Pointer events play sounds, highlight the label on hover, report the
 * button's Index to its GenPop and call the click and hover callbacks that the spawning code sets.
 * Awake caches the child label and its starting color, which SetText and the hover handlers rely
 * on.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using FMODUnity;


public class PopupButtonObject : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private TextMeshProUGUI mText;
    private PopupManager.PopupButtonCallback mCallback;
    private PopupManager.PopupButtonCallback mHoverCallback;

    private Color mDefaultColor = new Color(1f, 1f, 1f); //ffffff
    private Color mHighlightColor = Utility.HexToColor(0x80A170); //80A170
    public FModEvents MouseOverSound = FModEvents.MouseOverButton;
    public FModEvents MouseClickSound = FModEvents.ClickButton;
    public GenPop Popup;
    public int Index;

    public void Awake()
    {
        // Resets both sounds to the defaults, replacing any values set in the inspector.
        MouseOverSound = FModEvents.MouseOverButton;
        MouseClickSound = FModEvents.ClickButton;
        mText = GetComponentInChildren<TextMeshProUGUI>();
        // The label's own color replaces the white initial value, and OnPointerExit restores it.
        mDefaultColor = mText.color;
    }

    public void SetText(string txt)
    {
        mText.SetText(txt);
    }

    public void SetCallback(PopupManager.PopupButtonCallback cb)
    {
        mCallback = cb;
    }

    public void SetHoverCallback(PopupManager.PopupButtonCallback cb)
    {
        mHoverCallback = cb;
    }

    public void Shutdown()
    {
        mCallback = null;
        // The click callback is cleared before the deferred Destroy, so a click in the same frame
        // does nothing.
        Destroy(gameObject);
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        // FModEvents.Count means no sound. The click sound also needs a callback, so a button
        // without one is silent.
        if(MouseClickSound != FModEvents.Count && mCallback != null)
        {
            FModSounds.Instance.PlayOneShot(MouseClickSound);
        }
        if (mCallback != null)
        {
            mCallback();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (MouseOverSound != FModEvents.Count)
        {
            FModSounds.Instance.PlayOneShot(MouseOverSound);
        }
        mText.color = mHighlightColor;
        if (Popup != null)
        {
            // Hovering makes this button the popup's current choice.
            Popup.CurChoice = Index;
        }
        if (mHoverCallback != null)
        {
            mHoverCallback();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mText.color = mDefaultColor;
    }
}
