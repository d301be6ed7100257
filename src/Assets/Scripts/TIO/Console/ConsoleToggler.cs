using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Opens and closes the debug console window ("GUI/ConsoleGUI" under the ConsoleInitializer) with the backquote key,
/// when the debug console is allowed. While it is open, consoleEnabled is set and the game takes no other input.
/// </summary>
public class ConsoleToggler : MonoBehaviour
{
    public static bool consoleEnabled;

    public GameObject ConsoleGui;

    private void Start()
    {
        if (ConsoleGui == null)
        {
            Transform gui = transform.Find("GUI/ConsoleGUI");
            if (gui != null)
                ConsoleGui = gui.gameObject;
        }
    }

    private void Update()
    {
        if (Keyboard.current != null && Keyboard.current.backquoteKey.wasPressedThisFrame && ConsoleInitializer.mAllowDebuggerConsole)
        {
            SetConsoleEnabled(!consoleEnabled);
        }
    }

    public void SetConsoleEnabled(bool enabled)
    {
        consoleEnabled = enabled;
        if (ConsoleGui != null)
            ConsoleGui.SetActive(enabled);
    }

    private void OnDisable()
    {
        consoleEnabled = false;
    }
}
