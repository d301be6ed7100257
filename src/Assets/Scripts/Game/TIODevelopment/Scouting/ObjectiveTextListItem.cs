/*
 * Fills in one objective row. It parses the objective text and replaces its tags, places the
 * details 20 to the right and 5 below that text, sizes the row to fit both, and shows either the
 * success image or the fail image.
 */
using UnityEngine;
using TMPro;

public class ObjectiveTextListItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Text;
    [SerializeField]
    private TextMeshProUGUI Details;
    [SerializeField]
    private GameObject SuccessImage;
    [SerializeField]
    private GameObject FailImage;

    public void SetQuestObjective(string text, string details, bool pass)
    {
        text = ScriptedSceneUiPanel.ParseText(text);
        text = Utility.ReplaceTagsInStringForDialogue(text);

        Text.SetText(text);
        Text.UpdateVertexData();

        RectTransform detailsRt = Details.GetComponent<RectTransform>();
        detailsRt.anchoredPosition = new Vector2(20, -Text.preferredHeight - 5);

        Details.SetText(details);
        Details.UpdateVertexData();

        RectTransform rt = GetComponent<RectTransform>();
        // The row's height is the details' offset plus their height: text 30 high puts the details
        // at y -35, and details 40 high make the row 75.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, -(detailsRt.anchoredPosition.y) + Details.preferredHeight);

        SuccessImage.SetActive(pass);
        FailImage.SetActive(!pass);
    }
}
