// Stand-in for the debug console asset's log: keeps every logged line (what the console window shows)
// and prints it to the standard output through Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public class ConsoleLog
{
    private static ConsoleLog instance;

    public static ConsoleLog Instance => instance ??= new ConsoleLog();

    public List<string> Lines { get; } = new List<string>();

    public void Log(string message)
    {
        Lines.Add(message);
        Debug.Log("[console] " + message);
    }
}
