/*
 * Shows an on-screen prompt for one input action: the bound controller icon, or the keyboard
 * binding as text when there is no icon, next to a caption. SetHint records the action name,
 * caption and alignment so the rebind-complete event can run it again, then lays out the image and
 * caption through UpdateTextPosition, which subclasses may replace. Pointer click, enter and exit
 * go through virtual methods that raise the matching EventManager events.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class UiHintObject : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public InputAction Action;

    public string Input;

    [SerializeField]
    public Image Image;

    [SerializeField]
    public TextMeshProUGUI Fallback;

    private string TextDisplay;
    private TextAlignment Alignment;

    public bool AnimateHighlight;

    public void OnPointerClick(PointerEventData eventData)
    {
        MouseClickLogic();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        MouseOverLogic();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        MouseExitLogic();
    }

    public void OnEnable()
    {
        // The handler is subscribed only while enabled, so disabled hints are not redrawn after a
        // rebind; OnDisable removes the same handler.
        TioInputManager.rebindComplete += UpdateUI;
    }

    public void OnDisable()
    {
        TioInputManager.rebindComplete -= UpdateUI;
    }

    private void UpdateUI()
    {
        SetHint(Input, TextDisplay, Alignment);
    }

    public virtual void MouseClickLogic()
    {
        EventManager.Instance.TriggerHintObjectInteractionClick(this);
    }

    public virtual void MouseOverLogic()
    {
        EventManager.Instance.TriggerHintObjectInteractionHoverOver(this);
    }

    public virtual void MouseExitLogic()
    {
        EventManager.Instance.TriggerOnHintObjectInteractionHoverExit(this);
    }

    public virtual void SetHint(string input, string text = "", TextAlignment alignment = TextAlignment.Left)
    {
		// The action is looked up by name in the input actions asset, and Input, TextDisplay and
		// Alignment are kept so UpdateUI can repeat this call.
		Action = TioInputManager.InputActions.asset.FindAction(input);
        Input = input;
        TextDisplay = text;
        Alignment = alignment;

        Sprite icon = TioInputManager.Instance.GetControllerIcon(Action);

        if (icon == null)
        {
            Image.enabled = false;

            if (Fallback != null)
            {
                Fallback.gameObject.SetActive(true);

                // Takes the first binding whose effective path mentions Keyboard. If there is
                // none, FirstOrDefault returns a default binding whose action is null.
                var bind = Action.bindings.FirstOrDefault(d =>d.effectivePath.Contains("Keyboard"));

                if (bind.action != null)
                {
                    Fallback.SetText(bind.ToDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions));
                }
                else
                {
                    // A hint with no icon and no keyboard binding removes itself, and the early
                    // return skips the caption setup.
                    Destroy(gameObject);
                    return;
                }
            }
        }
        else
        {
            if (Fallback != null)
            {
                Fallback.gameObject.SetActive(false);
            }

            // The icon overrides the sprite, and the image resizes to the sprite's native size.
            Image.overrideSprite = icon;
            Image.SetNativeSize();
        }

        TextMeshProUGUI textMesh = GetComponentInChildren<TextMeshProUGUI>();

        textMesh.SetText(text);
        textMesh.ForceMeshUpdate();
        UpdateTextPosition(alignment);
    }

    protected virtual void UpdateTextPosition(TextAlignment alignment)
    {
        TextMeshProUGUI textMesh = GetComponentInChildren<TextMeshProUGUI>();
        Image image = Image;

        switch (alignment)
        {
            case TextAlignment.Left:
                // Left: the caption sits to the right of the icon. For example, a 32-wide icon and
                // a 50-wide caption give x = 38 and a layout width of 50 + 38 + 10 = 98.
                textMesh.rectTransform.anchoredPosition = new Vector2(Mathf.Round(image.preferredWidth + 6f), 0f);
                GetComponent<LayoutElement>().preferredWidth = Mathf.Round(textMesh.preferredWidth + textMesh.rectTransform.anchoredPosition.x + 10f);

                break;
            case TextAlignment.Right:
                RectTransform imgTransform = image.GetComponent<RectTransform>();
                // Right: the caption is right-aligned at the origin and the icon is moved to its
                // left. For example, a 50-wide caption and a 32-wide icon put the icon at -50 - 15
                // - 32 = -97.
                imgTransform.anchoredPosition = new Vector2(Mathf.Round(-textMesh.preferredWidth - 15f - imgTransform.sizeDelta.x), 0f);

                textMesh.alignment = TextAlignmentOptions.Right;
                textMesh.rectTransform.pivot = new Vector2(1, 1);
                textMesh.rectTransform.anchoredPosition = new Vector2(0, 0);

                break;
            case TextAlignment.Center:
                RectTransform imgTransform2 = image.GetComponent<RectTransform>();
                // Center: the icon is placed to the left of the centered caption's left half. For
                // example, a 50-wide caption and a 32-wide icon give -25 - 5 - 32 = -62.
                imgTransform2.anchoredPosition = new Vector2(Mathf.Round(-textMesh.preferredWidth * 0.5f - 5f - imgTransform2.sizeDelta.x), 0f);

                textMesh.alignment = TextAlignmentOptions.Center;
                textMesh.rectTransform.pivot = new Vector2(0.5f, 1);
                textMesh.rectTransform.anchoredPosition = new Vector2(0, 0);

                break;
        }
    }
}
