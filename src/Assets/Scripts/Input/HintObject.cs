/// <summary>
/// A button hint of a screen: the input action (a TioInputAction name) and what it does.
/// </summary>
public class HintObject
{
    public string Input;
    public string Text;

    public HintObject(string action, string text)
    {
        Input = action;
        Text = text;
    }
}
