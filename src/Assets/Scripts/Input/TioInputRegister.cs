/// <summary>
/// One action a screen listens to, as kept in TioInputManager.InputRegistry.
/// </summary>
public class TioInputRegister
{
    public string Action;
    public TioInputManager.InputHandler Callback;
    public InputHandlerBase Obj;
    public bool Buffered;
}
