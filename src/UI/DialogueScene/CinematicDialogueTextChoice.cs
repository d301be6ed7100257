/*
 * Makes one dialogue choice line clickable: hovering switches the text to a blue highlight and
 * back, and a click sends the choice index to QuestAndDialogueLoader.
 */
using Leguar.TotalJSON;
using TMPro;
using TIO.Quests;
using UnityEngine;
using UnityEngine.EventSystems;


public class CinematicDialogueTextChoice : MonoBehaviour, IPointerClickHandler, IPointerDownHandler,
    IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
    TextMeshProUGUI mText;
    Color mDefaultColor = new Color(1.0f, 1.0f, 1.0f);
    Color mHighlightColor = new Color(0.3098039f, 0.5882353f, 0.7529412f);

    public void Awake()
    {
        mText = GetComponent<TextMeshProUGUI>();
        // The component's colour replaces the white field default, so leaving the line restores
        // whatever colour the text was given.
        mDefaultColor = mText.color;
    }

    public void Shutdown()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The index comes from the object name, e.g. "TextChoice2" selects option 2, and int.Parse
        // throws if the rest of the name is not a number. Any other name selects option 0.
        if (gameObject.name.Contains("TextChoice"))
        {
            QuestAndDialogueLoader.Instance.SetOption(int.Parse(this.gameObject.name.Replace("TextChoice", "")));
        }
        else
        {
            QuestAndDialogueLoader.Instance.SetOption(0);
        }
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

    public void SetText(string text)
    {
        mText.SetText(text);
    }
}
