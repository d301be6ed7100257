/*
 * One history row: a title with its body text placed directly under the title's height.
 */
using TMPro;
using UnityEngine;

public class GuildMemberHistoryListItem : MonoBehaviour
{
  private RectTransform RT;
  [SerializeField]
  private TextMeshProUGUI Title;
  [SerializeField]
  private TextMeshProUGUI Text;

  public virtual void Awake() => this.RT = this.GetComponent<RectTransform>();

  public void SetDetails(string title, string text)
  {
    this.Title.SetText(title);
    // Offsets the text by the title's preferred height, after the new title text is set.
    this.Text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, this.Title.preferredHeight);
    this.Text.SetText(text);
  }
}
