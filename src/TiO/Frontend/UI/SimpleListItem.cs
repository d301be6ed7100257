/*
 * Grid list entry with an arbitrary data object and a text label that subclasses can reuse or
 * override.
 */
using TMPro;
using UnityEngine.UI;

public class SimpleListItem : GridListItem
{
    public object Data;

    [UnityEngine.SerializeField]
    protected TextMeshProUGUI Text;

    public virtual void SetText(string text)
    {
        Text.SetText(text);
    }
}
