/*
 * Shows one guild history entry with its date, renown change and description, and grows the row to
 * fit the description.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuildHistoryListItem : MonoBehaviour
{
    private RectTransform RT;

    [SerializeField] private TextMeshProUGUI Date;
    [SerializeField] private TextMeshProUGUI Renown;
    [SerializeField] private TextMeshProUGUI Text;

    public virtual void Awake()
    {
        RT = GetComponent<RectTransform>();
    }

    public void SetDetails(GuildHistoryNote note)
    {
        Date.SetText(Utility.GetDateString(note.Date));
        Renown.SetText("<sprite name=\"renown\">" + note.RenownChange);
        Text.SetText(note.Description);

        
        // The height is the text's offset from the top, plus its preferred height, plus 5,
        // rounded; for example, an offset of -20 and a height of 40 give 65.
        RT.sizeDelta = new Vector2(RT.sizeDelta.x, Mathf.Round(-Text.GetComponent<RectTransform>().anchoredPosition.y + Text.preferredHeight+5f));
        
    }
}
