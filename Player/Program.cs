// The start: stands in for the Unity player. It builds the first scene (the one holding Boot), tells the Unity
// stand-in what each scene and prefab the game loads holds (Scenes.cs, Prefabs.cs), runs the frame loop and hands
// typed lines from standard input to the game. The game's log goes to standard output.
//
// Typed input, one line at a time:
//   /click <name or path>          click the active object so named, like a mouse click (Button, Toggle, handlers);
//                                  a path is matched at its end, e.g. /click CreditsContainer/Close; name#n is
//                                  the n-th active one in tree order, e.g. /click MapTileNormal(Clone)#2; with no
//                                  object so named, the one showing that text, e.g. /click New Save (a popup button)
//   /hover <name or path>          move the pointer onto that object (found as for /click) and leave it there
//   /key <Key>                     press a key for one frame (Space, Return, Escape, BackQuote, A, 1, ...)
//   /type <name or path> <text>    put text in the input field on (or under) that object
//   /wait [frames]                 run that many frames (default 50, one second of game time)
//   /waitfor <name or path>        run until an active object so named exists (at most 3000 frames)
//   /screen                        print the texts the screen shows (object path: text)
//   /quit                          end the run
//   anything else                  a line for the game's own debug console, e.g. `giveCoin 500`; the console is on
//                                  when the game's Options.json (in the data folder below) has DebugEnabled "True".
// Each click, key, typed text or console line is followed by one frame. Piped input runs only on the frames the
// lines ask for, so a run repeats exactly; at the end of input the game runs on until it quits or IRONOATH_FRAMES
// frames (default 1000) have run, and the screen texts are printed. From a terminal the game runs on by itself between typed lines.
// Application.persistentDataPath (saves, Options.json) is $IRONOATH_DATA, else ~/.ironoath.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace IronOath.Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Environment.GetEnvironmentVariable("IRONOATH_DATA");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ironoath");
            Directory.CreateDirectory(data);
            Application.persistentDataPath = data;
            int.TryParse(Environment.GetEnvironmentVariable("IRONOATH_FRAMES"), out int endFrames);
            if (endFrames <= 0) endFrames = 1000;

            Start();

            if (Console.IsInputRedirected)
            {
                string line;
                while (!UnityHost.QuitRequested && (line = Console.ReadLine()) != null)
                    Handle(line);
            }
            else
            {
                var lines = new BlockingCollection<string>();
                var reader = new Thread(() =>
                {
                    string l;
                    while ((l = Console.ReadLine()) != null) lines.Add(l);
                    lines.CompleteAdding();
                }) { IsBackground = true };
                reader.Start();
                while (!UnityHost.QuitRequested && !lines.IsCompleted)
                {
                    if (lines.TryTake(out string line, 20)) Handle(line);
                    else UnityHost.Step();
                }
            }
            UnityHost.Run(endFrames);
            PrintScreen();
            return 0;
        }

        /// <summary>Registers what the scenes and prefabs hold and loads the first scene.</summary>
        public static void Start()
        {
            Scenes.Register();
            Prefabs.Register();
            SceneManager.LoadScene(Scenes.Boot);
            UnityHost.Step();
        }

        // Like Unity, an exception from the game's handlers is logged and the run goes on.
        public static void Handle(string line)
        {
            try { Dispatch(line); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Dispatch(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return;
            if (!line.StartsWith("/"))
            {
                if (ConsoleInitializer.mAllowDebuggerConsole) ConsoleCommandsRepository.Instance.ExecuteLine(line);
                else Console.WriteLine("the debug console is off: Options.json has DebugEnabled \"False\"");
                UnityHost.Step();
                return;
            }
            string[] w = line.Substring(1).Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string cmd = w.Length > 0 ? w[0].ToLowerInvariant() : "", rest = w.Length > 1 ? w[1].Trim() : "";
            switch (cmd)
            {
                case "click":
                    GameObject go = FindActive(rest) ?? FindByText(rest);
                    if (go == null) Console.WriteLine("no active object " + rest);
                    else if (!UnityHost.Click(go)) Console.WriteLine(rest + " takes no click");
                    break;
                case "hover":
                    GameObject over = FindActive(rest) ?? FindByText(rest);
                    if (over == null) Console.WriteLine("no active object " + rest);
                    else UnityHost.Hover(over);
                    break;
                case "key":
                    UnityHost.PressKey(rest);
                    break;
                case "type":
                    Type(rest);
                    break;
                case "wait":
                    UnityHost.Run(int.TryParse(rest, out int n) ? n : 50);
                    return;
                case "waitfor":
                    if (!UnityHost.RunUntil(() => FindActive(rest) != null, 3000)) Console.WriteLine("no " + rest + " after 3000 frames");
                    return;
                case "screen":
                    PrintScreen();
                    return;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("unknown host command /" + cmd + " (/click /hover /key /type /wait /waitfor /screen /quit)");
                    return;
            }
            UnityHost.Step();
        }

        static void Type(string rest)
        {
            int sp = rest.IndexOf(' ');
            GameObject go = FindActive(sp < 0 ? rest : rest.Substring(0, sp));
            string text = sp < 0 ? "" : rest.Substring(sp + 1);
            InputField field = go == null ? null : go.GetComponentInChildren<InputField>();
            if (field != null) field.text = text;
            else Console.WriteLine("no input field at " + rest);
        }

        /// <summary>The last active object showing exactly `text` (a button's label, e.g. a popup's "Cancel").</summary>
        public static GameObject FindByText(string text)
        {
            GameObject found = null;
            foreach (GameObject g in UnityHost.AllGameObjects())
            {
                if (!g.activeInHierarchy) continue;
                TMPro.TMP_Text tmp = g.GetComponent<TMPro.TMP_Text>();
                Text t = g.GetComponent<Text>();
                if ((tmp != null && tmp.text == text) || (t != null && t.text == text)) found = g;
            }
            return found;
        }

        /// <summary>The last active object in tree order (the newest, topmost one) whose name is `name`, or whose
        /// path ends with `name` when it holds a '/'; else the same ignoring case. `name#n`: the n-th (any case).</summary>
        public static GameObject FindActive(string name)
        {
            GameObject exact = null, loose = null;
            int hash = name.LastIndexOf('#'), nth = 0;   // name#n: the n-th such object in tree order (n from 1)
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
            foreach (GameObject g in UnityHost.AllGameObjects())
            {
                if (!g.activeInHierarchy) continue;
                string s = name.Contains("/") ? PathOf(g) : g.name;
                if (nth > 0) { if ((s.Equals(name, StringComparison.OrdinalIgnoreCase) || s.EndsWith("/" + name,
                    StringComparison.OrdinalIgnoreCase)) && --nth == 0) return g; }
                else if (s == name || s.EndsWith("/" + name)) exact = g;
                else if (string.Equals(s, name, StringComparison.OrdinalIgnoreCase)
                    || s.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase)) loose = g;
            }
            return exact ?? loose;
        }

        static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
            return p;
        }

        public static void PrintScreen()
        {
            Console.WriteLine("--- screen ---");
            foreach ((string path, string text) in UnityHost.ScreenTexts())
                Console.WriteLine(path + ": " + text.Replace("\n", "\n    "));
            Console.WriteLine("--------------");
        }
    }
}
