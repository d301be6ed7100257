/*
 * Makes a UI Text element react to the pointer like a selectable choice. It tints the text with a
 * highlight color on hover and restores its starting color when the pointer leaves; pointer down
 * and up only log.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class DialogueTextChoice : MonoBehaviour
            , IPointerClickHandler
  , IPointerDownHandler
  , IPointerUpHandler
  , IPointerEnterHandler
  , IPointerExitHandler
{
    private Text mText;

    private Color mDefaultColor = new Color(1, 1, 1);
    private Color mHighlightColor = new Color(0.30980393f, 0.5882353f, 0.7529412f);

    public void Awake()
     {
        mText = GetComponent<Text>();
        // Captures the color set on the prefab, so pointer exit restores that color rather than
        // the white from the field initializer.
        mDefaultColor = mText.color;


    }

    public void Shutdown()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.LogError("We just tried to select the choice " + this.name + " but after removing Dialoguer we haven't fixed this part! We don't know what to do! Look at button selection in QuestAndDialogueLoader probably");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("Down");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("Up");
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mText.color = mHighlightColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mText.color = mDefaultColor;
    }
}
