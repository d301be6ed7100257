/*
 * Shows a tooltip that follows the cursor while its screen element stays active. SetText fills the
 * text, destroys any other objects tagged Tooltip, and caps the box width at 500. Update destroys
 * the tooltip once its element is gone or inactive; otherwise it places the box above the cursor
 * and keeps it inside screen margins scaled from a 1920x1080 reference.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HoverText : MonoBehaviour
{
    protected RectTransform RT;
    public TextMeshProUGUI mText;
    public GameObject ScreenElement;
    public ContentSizeFitter Csf;
    public ContentSizeFitter Csf2;

    public void Awake()
    {
        // Parks the tooltip far off-screen until Update first positions it.
        RT = GetComponent<RectTransform>();
        RT.anchoredPosition = new Vector2(-1000, -3000);
    }

    public virtual void SetText(string txt, GameObject go, int width = 250)
    {
        // Empty or null text, or a missing text component, destroys the tooltip instead of showing
        // it.
        if (txt == "" || mText == null || txt == null)
        {
            Destroy(gameObject);
            return;
        }

        GameObject[] hover = GameObject.FindGameObjectsWithTag("Tooltip");

        for (int i = 0; i < hover.Length; i++)
        {
            if (hover[i] != gameObject)
            {
                Destroy(hover[i]);
            }
        }
        ScreenElement = go;
        mText.SetText(txt);
        // Forces a layout pass so that sizeDelta reflects the new text before the width check.
        Canvas.ForceUpdateCanvases();
        if(RT.sizeDelta.x > 500) // For the spider heart trait, we needed hover text that was taller and wider.
        {
            Csf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            Csf2.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            RT.sizeDelta = new Vector2(500, RT.sizeDelta.y);
            mText.rectTransform.sizeDelta = new Vector2(500, RT.sizeDelta.y);
            Canvas.ForceUpdateCanvases();
        }
    }

    private void Update()
    {
        if (ScreenElement == null || !ScreenElement.activeInHierarchy)
        {
            Destroy(gameObject);
            return;
        }

        Vector2 cursor_pos = TioInputManager.Instance.CursorPosition;
        float xpos = cursor_pos.x;
        float ypos = cursor_pos.y + 30;

        float screen_size_factor_width = Screen.width / 1920f;
        float screen_size_factor_height = Screen.height / 1080f;

        // If the box would pass the top edge, it moves below the cursor by 100 scaled units plus
        // its scaled height. For example, at 1080p with a height of 200, ypos drops by 300.
        if (ypos > Screen.height - RT.sizeDelta.y * screen_size_factor_height)
        ypos -= 100 * screen_size_factor_height + RT.sizeDelta.y * screen_size_factor_height;

        // The x position is clamped so the box keeps a margin of 20 units, scaled to screen width,
        // from either side of the screen.
        if (cursor_pos.x - RT.sizeDelta.x * .5f < (20 * screen_size_factor_width))
        {
            xpos = (20 * screen_size_factor_width) + RT.sizeDelta.x * screen_size_factor_width * .5f;
        } else if (cursor_pos.x + (RT.sizeDelta.x * screen_size_factor_width * .5f) > Screen.width - (20 * screen_size_factor_width))
        {
            xpos = Screen.width - (20 * screen_size_factor_width) - RT.sizeDelta.x * screen_size_factor_width * .5f;
        }
        
        RT.position = new Vector2(xpos, ypos);
    }
}
