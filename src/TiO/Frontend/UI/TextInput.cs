/*
 * Wraps a legacy InputField with a label and placeholder. SetLabel installs a listener that
 * filters the text and then runs a callback; the other methods set or read the text, report focus,
 * and grey out the label and text when disabled.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextInput : MonoBehaviour
{
    [SerializeField]
    private Text Text;

    [SerializeField]
    private TextMeshProUGUI Label;

    [SerializeField]
	private UnityEngine.UI.Text PlaceholderText;

    [SerializeField]
    private UnityEngine.UI.InputField InputField;

    public delegate void CallbackInputChanged();


    public void SetLabel(string label, string placeholder, CallbackInputChanged cb)
    {
        Label.SetText(label);
        PlaceholderText.text = placeholder;

        // Without a callback no listener is added, so the character filter does not run either.
        if (cb != null)
        {
            InputField.onValueChanged.AddListener(delegate
            {
                // Removes every character other than ASCII letters, digits, space, comma, period,
                // exclamation mark and apostrophe; for example, "Ann-Marie #2" becomes "AnnMarie
                // 2".
                InputField.text = Regex.Replace(InputField.text, "[^a-zA-Z0-9 ,.!']", "");

                if (cb != null)
                {
                    cb();
                }
            });
        }
    }

    public bool HasFocus
    {
        get
        {
            return InputField.isFocused;
        }
    }

    public void SetDisplayText(string text)
    {
        InputField.text = text;
    }

    public string GetDisplayText()
    {
        // Returns the displayed text component's string, not InputField.text, after marking it
        // dirty for a rebuild.
        InputField.textComponent.SetAllDirty();
        return InputField.textComponent.text;
    }

    public void SetEnabled(bool enabled)
    {
        if (enabled)
        {
            Label.color = Utility.HexToColor(0xe0dbca);
            Text.color = Utility.HexToColor(0x9f9583);
        }
        else
        {
            Label.color = Color.gray;
            Text.color = Color.gray;
        }
    }
}
