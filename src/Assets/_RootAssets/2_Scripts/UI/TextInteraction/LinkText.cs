/*
 * Makes TextMeshPro link tags in a text interactive. While the pointer is over the text, the link
 * under the cursor is recoloured and gets a hover tooltip, and a click reports whether it hit a
 * link. Pointer enter and exit set a flag that LateUpdate reads each frame. SetLinkToColor
 * recolours a link and also returns the vertex colours it replaced, which a later call to the same
 * method writes back.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LinkText : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    private TextMeshProUGUI Text;
    /// <summary>
    /// Index of the highlighted link in textInfo.linkInfo, or -1 when no link is highlighted.
    /// </summary>
    private int CurrentLink = -1;
    private bool IsMouseOver;
    private Color32 OriginalColor;
    private GameObject HoverText;
    /// <summary>
    /// Holds one snapshot per character of the highlighted link, each taken before that character
    /// was recoloured.
    /// </summary>
    private List<Color32[]> OriginalVertexColors = new List<Color32[]>();
    public delegate void OnClickCallback(bool foundSomething);
    public OnClickCallback ClickCallback;
    /// <summary>
    /// Width passed to the HoverText tooltip; SetTooltipWidth changes it for tooltips made after
    /// the call.
    /// </summary>
    private int toolTipWidth = 350;

    //This is just because I don't want to have to reapply all the codex text appearance to all the clip boards.
    public List<string> OverrideLinkedText = new List<string>();

    public void SetTooltipWidth(int n)
    {
        toolTipWidth = n;
    }

    void Awake()
    {
        Text = GetComponent<TextMeshProUGUI>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Camera cam = CameraAnimManager.GetCamera();
        Vector3 mouse = TioInputManager.Instance.CursorPosition;

        int intersectingLink = TMP_TextUtilities.FindIntersectingLink(Text, mouse, cam);
        
        if (ClickCallback != null)
        {
            // True when the cursor is over a link; FindIntersectingLink returns -1 otherwise.
            ClickCallback(intersectingLink != -1);
        }
    }

    void LateUpdate()
    {
        if(IsMouseOver)
        {
            Camera cam = CameraAnimManager.GetCamera();
            Vector3 mouse = TioInputManager.Instance.CursorPosition;
            bool intersecting = TMP_TextUtilities.IsIntersectingRectTransform(Text.rectTransform, mouse, cam);
            
            // The link lookup runs only when the cursor is inside the text's rect.
            int intersectingLink = intersecting ? TMP_TextUtilities.FindIntersectingLink(Text, mouse, cam) : -1;

            // Leaving a link, or moving to another one, removes the old tooltip and restores the
            // old colours before a new highlight is made.
            if(CurrentLink != -1 && intersectingLink != CurrentLink)
            {
                Destroy(HoverText);

                //reset the color of the last link we intersected
                SetLinkToColor(CurrentLink, (linkIdx, vertIdx) => OriginalVertexColors[linkIdx][vertIdx]);
                OriginalVertexColors.Clear();
                
                CurrentLink = -1;
            }

            if (intersectingLink != -1 && intersectingLink != CurrentLink)
            { 
                HoverText = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/HoverText.prefab"), new Vector3(0f, 0f, 0f), Quaternion.identity);

                // When overrides exist, the link's index selects the override string, so the list
                // needs an entry for every link. Otherwise the text inside the link tag is looked
                // up in the codex.
                var text = OverrideLinkedText.Count > 0 ? OverrideLinkedText[intersectingLink] : CodexDatabase.Instance.GetLinkInfo(Text.textInfo.linkInfo[intersectingLink].GetLinkText()).GetText();

                HoverText.GetComponent<HoverText>().SetText(text, gameObject, toolTipWidth);
                // Parented to the object named Canvas, without keeping its world position.
                HoverText.transform.SetParent(GameObject.Find("Canvas").transform, false);

                CurrentLink = intersectingLink;
                
                OriginalVertexColors = SetLinkToColor(intersectingLink, (_linkIdx, _vertIdx) => { return (Color32) Globals.GlobalStyles.CodexLinkHoverColor; });
            }
        }
        else
        {
            if (CurrentLink != -1)
            {
                Destroy(HoverText);

                //reset the color of the last link we intersected
                SetLinkToColor(CurrentLink, (linkIdx, vertIdx) => OriginalVertexColors[linkIdx][vertIdx]);
                OriginalVertexColors.Clear();

                CurrentLink = -1;
            }
        }
    }

    private List<Color32[]> SetLinkToColor(int linkIndex, System.Func<int, int, Color32> colorForLinkAndVert)
    {
        TMP_LinkInfo linkInfo = Text.textInfo.linkInfo[linkIndex];
        var oldVertColors = new List<Color32[]>();

        // The first argument passed to the colour function is the character's offset within the
        // link, which is how the restore lambda picks the matching snapshot.
        for (int characterIdx = 0; characterIdx < linkInfo.linkTextLength; ++characterIdx)
        {
            var characterIndex = linkInfo.linkTextfirstCharacterIndex + characterIdx;
            var characterInfo = Text.textInfo.characterInfo[characterIndex];

            int meshIndex = characterInfo.materialReferenceIndex;
            int vertexIndex = characterInfo.vertexIndex;

            Color32[] vertexColors = Text.textInfo.meshInfo[meshIndex].colors32;
            // The whole colour array of the character's mesh is cloned before it is changed.
            oldVertColors.Add((Color32[]) vertexColors.Clone());

            // Characters that are not visible have no quad, so their four vertices are left alone.
            if (characterInfo.isVisible)
            {
                vertexColors[vertexIndex + 0] = colorForLinkAndVert(characterIdx, vertexIndex + 0);
                vertexColors[vertexIndex + 1] = colorForLinkAndVert(characterIdx, vertexIndex + 1);
                vertexColors[vertexIndex + 2] = colorForLinkAndVert(characterIdx, vertexIndex + 2);
                vertexColors[vertexIndex + 3] = colorForLinkAndVert(characterIdx, vertexIndex + 3);
            }
        }

        // Pushes the edited colours to the mesh; without this the change would not be drawn.
        Text.UpdateVertexData(TMP_VertexDataUpdateFlags.All);

        return oldVertColors;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsMouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsMouseOver = false;
    }
}
