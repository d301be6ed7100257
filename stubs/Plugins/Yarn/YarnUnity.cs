// Stand-in for Yarn Spinner's Unity layer (namespace Yarn.Unity): the DialogueRunner loads every `.yarn` script under
// StreamingAssets when it starts, runs a node on request and hands its lines, options and commands to the
// DialogueUIBehaviour on the same object. A command runs the [YarnCommand("name")] method of that name on the
// runner's own GameObject (the parameter count picks among same-named methods), or, Yarn-style
// `<<name objectName args>>`, on the GameObject called objectName; `<<wait seconds>>` waits; any other command goes
// to the UI's RunCommand. Variables live in the VariableStorageBehaviour on the same object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Yarn.Unity
{
    /// <summary>
    /// Steps the Dialogue's results in one coroutine and waits on the UI for each line and option
    /// set. A command is first matched to a [YarnCommand] method, found by reflection and cached
    /// per component type, then to the built-in wait, and only then handed to the UI's RunCommand.
    /// An exception from the Dialogue ends the run, but DialogueComplete is still called.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class YarnCommandAttribute : Attribute
    {
        public string commandString;
        public YarnCommandAttribute(string commandString) { this.commandString = commandString; }
    }

    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public virtual IEnumerator DialogueStarted() { yield break; }
        public abstract IEnumerator RunLine(Line line);
        public abstract IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser);
        public abstract IEnumerator RunCommand(Command command);
        public virtual IEnumerator DialogueComplete() { yield break; }
    }

    public abstract class VariableStorageBehaviour : MonoBehaviour, VariableStorage
    {
        public abstract Value GetValue(string variableName);
        public abstract void SetValue(string variableName, Value value);
        public virtual void SetValue(string variableName, string stringValue) => SetValue(variableName, new Value(stringValue));
        public virtual void SetValue(string variableName, float floatValue) => SetValue(variableName, new Value(floatValue));
        public virtual void SetValue(string variableName, bool boolValue) => SetValue(variableName, new Value(boolValue));
        public abstract void Clear();
        public abstract void ResetToDefaults();
    }

    public class DialogueRunner : MonoBehaviour
    {
        public VariableStorageBehaviour variableStorage;
        public DialogueUIBehaviour dialogueUI;

        private Dialogue _dialogue;

        public bool isDialogueRunning { get; private set; }

        public Dialogue dialogue
        {
            get
            {
                if (_dialogue == null)
                {
                    if (variableStorage == null) variableStorage = GetComponent<VariableStorageBehaviour>();
                    _dialogue = new Dialogue(variableStorage);
                }
                return _dialogue;
            }
        }

        private void Start()
        {
            Dialogue d = dialogue;
            string root = Application.streamingAssetsPath;
            string[] files = Directory.Exists(root) ? Directory.GetFiles(root, "*.yarn", SearchOption.AllDirectories) : new string[0];
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                try { d.LoadString(File.ReadAllText(file), file); }
                catch (FormatException e) { Debug.LogError(e.Message); }
            }
            d.program ??= new Program();
            Debug.Log("Yarn: " + d.program.nodes.Count + " nodes loaded from " + files.Length + " script(s)");
        }

        public void StartDialogue(string startNode)
        {
            if (dialogueUI == null) dialogueUI = GetComponent<DialogueUIBehaviour>();
            StartCoroutine(RunDialogue(startNode));
        }

        private IEnumerator RunDialogue(string startNode)
        {
            isDialogueRunning = true;
            yield return StartCoroutine(dialogueUI.DialogueStarted());
            IEnumerator<Dialogue.RunnerResult> steps = dialogue.Run(startNode).GetEnumerator();
            while (true)
            {
                bool more;
                try { more = steps.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.Message); break; }
                if (!more) break;
                switch (steps.Current)
                {
                    case Dialogue.LineResult line:
                        yield return StartCoroutine(dialogueUI.RunLine(line.line));
                        break;
                    case Dialogue.OptionSetResult options:
                        yield return StartCoroutine(dialogueUI.RunOptions(options.options, options.setSelectedOptionDelegate));
                        break;
                    case Dialogue.CommandResult command:
                        IEnumerator wait = DispatchCommand(command.command.text, out bool handled);
                        if (!handled) wait = dialogueUI.RunCommand(command.command);
                        if (wait != null) yield return StartCoroutine(wait);
                        break;
                }
            }
            isDialogueRunning = false;
            yield return StartCoroutine(dialogueUI.DialogueComplete());
        }

        // Runs a command's [YarnCommand] method; returns what to wait on (a coroutine it returned, or a wait), if anything.
        private IEnumerator DispatchCommand(string text, out bool handled)
        {
            List<string> words = Regex.Matches(text, @"""([^""]*)""|(\S+)").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            handled = true;
            string name = words[0];
            string[] args = words.Skip(1).ToArray();
            if (TryInvoke(gameObject, name, args, out object result)) return AsWait(result);
            if (args.Length > 0)
            {
                GameObject target = GameObject.Find(args[0]);
                if (target != null && TryInvoke(target, name, args.Skip(1).ToArray(), out result)) return AsWait(result);
            }
            if (name == "wait" && args.Length == 1 && float.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                return Wait(seconds);
            handled = false;
            return null;
        }

        private static IEnumerator Wait(float seconds) { yield return new WaitForSeconds(seconds); }

        // A command method that returns a coroutine (or a started Coroutine) is waited for.
        private static IEnumerator AsWait(object result) => result is Coroutine c ? WaitFor(c) : result as IEnumerator;

        private static IEnumerator WaitFor(Coroutine coroutine) { yield return coroutine; }

        private static bool TryInvoke(GameObject target, string name, string[] args, out object result)
        {
            result = null;
            foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
            {
                List<MethodInfo> methods = CommandMethods(component.GetType(), name);
                if (methods.Count == 0) continue;
                MethodInfo method = methods.Find(m => m.GetParameters().Length == args.Length);
                if (method == null)
                {
                    Debug.LogError("Yarn: command " + name + " takes " + string.Join(" or ", methods.Select(m => m.GetParameters().Length)) + " arguments, given " + args.Length);
                    return true;
                }
                ParameterInfo[] parameters = method.GetParameters();
                object[] values = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                    values[i] = parameters[i].ParameterType == typeof(string) ? args[i] : Convert.ChangeType(args[i], parameters[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                try { result = method.Invoke(component, values); }
                catch (TargetInvocationException e) { Debug.LogError("Yarn: command " + name + " failed: " + e.InnerException); }
                return true;
            }
            return false;
        }

        private static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> commandCache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

        private static List<MethodInfo> CommandMethods(Type type, string name)
        {
            if (!commandCache.TryGetValue(type, out var commands))
            {
                commands = new Dictionary<string, List<MethodInfo>>();
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    foreach (YarnCommandAttribute a in m.GetCustomAttributes<YarnCommandAttribute>())
                    {
                        if (!commands.TryGetValue(a.commandString, out var list)) commands[a.commandString] = list = new List<MethodInfo>();
                        list.Add(m);
                    }
                commandCache[type] = commands;
            }
            return commands.TryGetValue(name, out var found) ? found : new List<MethodInfo>();
        }
    }
}
