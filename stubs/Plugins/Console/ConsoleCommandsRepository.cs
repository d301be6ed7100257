// Stand-in for the debug console asset's command repository: commands are registered by name with a callback
// `string Cmd(params string[] args)`; a typed line is split into a command and its arguments (whitespace-separated,
// "double quotes" keep spaces), the callback runs, and the line and its answer go to the ConsoleLog.
using System;
using System.Collections.Generic;
using System.Text;

public class ConsoleCommandsRepository
{
    public delegate string ConsoleCommandCallback(params string[] args);

    private static ConsoleCommandsRepository instance;
    private readonly Dictionary<string, ConsoleCommandCallback> repository = new Dictionary<string, ConsoleCommandCallback>();

    public static ConsoleCommandsRepository Instance => instance ??= new ConsoleCommandsRepository();

    public void RegisterCommand(string command, ConsoleCommandCallback callback)
    {
        repository[command] = callback;
    }

    public bool HasCommand(string command) => repository.ContainsKey(command);

    public string ExecuteCommand(string command, string[] args)
    {
        if (!repository.TryGetValue(command, out ConsoleCommandCallback callback))
            return "Command " + command + " not found.";
        try
        {
            return callback(args);
        }
        catch (Exception e)
        {
            return "Command " + command + " failed: " + e.Message;
        }
    }

    // Runs one typed line and logs it with its answer; returns the answer.
    public string ExecuteLine(string line)
    {
        List<string> words = Split(line);
        if (words.Count == 0) return "";
        string answer = ExecuteCommand(words[0], words.GetRange(1, words.Count - 1).ToArray());
        ConsoleLog.Instance.Log("> " + line);
        if (!string.IsNullOrEmpty(answer)) ConsoleLog.Instance.Log(answer);
        return answer;
    }

    private static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line)
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (any) words.Add(word.ToString());
                word.Clear(); any = false;
            }
            else { word.Append(c); any = true; }
        }
        if (any) words.Add(word.ToString());
        return words;
    }
}
