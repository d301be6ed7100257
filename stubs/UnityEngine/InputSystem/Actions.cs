// Stand-in for the Unity Input System's actions (UnityEngine.InputSystem InputAction, InputActionMap,
// InputActionAsset with FromJson, InputBinding, InputControlScheme, CallbackContext, binding overrides and
// interactive rebinding). Bindings are resolved against the stand-in's Keyboard and Mouse by path
// ("<Keyboard>/escape", "<Mouse>/scroll/y", 2DVector composites). Enabled actions are polled at the start of
// each frame: they raise started and performed when a bound control goes down and canceled when it is let go.
// A rebinding started by PerformInteractiveRebinding completes with the next key the host presses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public struct InputBinding
    {
        [Flags] public enum DisplayStringOptions { DontUseShortDisplayNames = 1, DontOmitDevice = 2, DontIncludeInteractions = 4, IgnoreBindingOverrides = 8 }

        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => !string.IsNullOrEmpty(overridePath) ? overridePath : path;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        internal bool InGroup(string group) =>
            string.IsNullOrEmpty(groups) || (groups.Split(';').Contains(group, StringComparer.OrdinalIgnoreCase));

        /// <summary>The control's display name ("<Keyboard>/leftShift" -> "Left Shift").</summary>
        public string ToDisplayString(DisplayStringOptions options = 0)
        {
            string p = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? path : effectivePath;
            if (string.IsNullOrEmpty(p)) return "";
            int slash = p.IndexOf('/');
            string control = slash >= 0 ? p.Substring(slash + 1) : p;
            return string.Join("/", control.Split('/').Select(Naming.Display));
        }

        public override string ToString() => $"{action}:{effectivePath}";
    }

    public struct InputControlScheme
    {
        public string name { get; internal set; }
        public string bindingGroup { get; internal set; }
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction act;
            internal InputActionPhase ph;
            public InputAction action => act;
            public InputActionPhase phase => ph;
            public InputControl control => act?.activeControl;
            public bool started => ph == InputActionPhase.Started;
            public bool performed => ph == InputActionPhase.Performed;
            public bool canceled => ph == InputActionPhase.Canceled;
            public TValue ReadValue<TValue>() where TValue : struct => act != null ? act.ReadValue<TValue>() : default;
            public bool ReadValueAsButton() => act != null && act.IsPressed();
        }

        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        private bool wasActuated;

        /// <summary>
        /// interactions and processors are accepted but ignored, so a hold or tap interaction or an
        /// invert or scale processor has no effect; Unity applies them.
        /// </summary>
        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.expectedControlType = expectedControlType;
            if (binding != null) AddBinding(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public string expectedControlType { get; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => bindingList;
        public bool enabled { get; private set; }
        public InputControl activeControl { get; private set; }
        public InputActionPhase phase => !enabled ? InputActionPhase.Disabled : wasActuated ? InputActionPhase.Performed : InputActionPhase.Waiting;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void AddBinding(string path, string groups = null) =>
            bindingList.Add(new InputBinding { path = path, groups = groups, action = name });

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            wasActuated = false;
            enabledActions.Add(this);
            InputHostSide.Hook();
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            enabledActions.Remove(this);
            if (wasActuated) { wasActuated = false; canceled?.Invoke(new CallbackContext { act = this, ph = InputActionPhase.Canceled }); }
        }

        /// <summary>The bindings that count now: all, or those in the map's binding mask group.</summary>
        private IEnumerable<int> ActiveBindingIndices()
        {
            string mask = actionMap?.bindingMask?.groups;
            for (int i = 0; i < bindingList.Count; i++)
                if (mask == null || bindingList[i].InGroup(mask)) yield return i;
        }

        private IEnumerable<InputControl> BoundControls()
        {
            foreach (int i in ActiveBindingIndices())
            {
                if (bindingList[i].isComposite) continue;
                InputControl c = Resolve(bindingList[i].effectivePath);
                if (c != null) yield return c;
            }
        }

        /// <summary>"<Keyboard>/escape", "<Mouse>/scroll/y" -> the control; null for devices not present.</summary>
        internal static InputControl Resolve(string path)
        {
            if (string.IsNullOrEmpty(path) || path[0] != '<') return null;
            int close = path.IndexOf('>');
            if (close < 0 || close + 2 > path.Length) return null;
            string device = path.Substring(1, close - 1);
            InputDevice d = device.Equals("Keyboard", StringComparison.OrdinalIgnoreCase) ? Keyboard.current
                : device.Equals("Mouse", StringComparison.OrdinalIgnoreCase) ? (InputDevice)Mouse.current : null;
            // Only Keyboard and Mouse resolve here. A path on any other device, a usage such as
            // {Submit} or a wildcard gives null, so such a binding never actuates; Unity matches
            // these forms against the connected devices.
            return d?[path.Substring(close + 2)];
        }

        private static bool Down(InputControl c) => c is ButtonControl b ? b.isPressed : c.ValueObject is float f ? f != 0f
            : c.ValueObject is Vector2 v && v != Vector2.zero;

        public bool IsPressed() => enabled && BoundControls().Any(Down);
        public bool WasPressedThisFrame() => enabled && BoundControls().Any(c => c is ButtonControl b && b.wasPressedThisFrame);
        public bool WasReleasedThisFrame() => enabled && BoundControls().Any(c => c is ButtonControl b && b.wasReleasedThisFrame);
        /// <summary>
        /// triggered here means a bound button went down this frame. In Unity it means the action
        /// was performed this frame, which for a Value action also happens when its value changes
        /// without any button press.
        /// </summary>
        public bool triggered => WasPressedThisFrame();

        /// <summary>A float (button 0/1 or axis), a Vector2 (a 2DVector composite from its up/down/left/right
        /// keys, or a 2D control such as the mouse scroll) or a bool.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            Vector2 v2 = Vector2.zero; float f = 0f;
            if (enabled)
            {
                var active = new HashSet<int>(ActiveBindingIndices());
                for (int i = 0; i < bindingList.Count; i++)
                {
                    InputBinding b = bindingList[i];
                    if (!active.Contains(i)) continue;
                    if (b.isComposite)
                    {
                        Vector2 c = Vector2.zero;
                        for (int j = i + 1; j < bindingList.Count && bindingList[j].isPartOfComposite; j++)
                        {
                            if (!active.Contains(j) || !(Resolve(bindingList[j].effectivePath) is ButtonControl k) || !k.isPressed) continue;
                            switch ((bindingList[j].name ?? "").ToLowerInvariant())
                            {
                                case "up": c.y += 1; break;
                                case "down": c.y -= 1; break;
                                case "left": c.x -= 1; break;
                                case "right": c.x += 1; break;
                            }
                        }
                        if (c.sqrMagnitude > v2.sqrMagnitude) v2 = c.normalized;
                        continue;
                    }
                    if (b.isPartOfComposite) continue;
                    InputControl ctl = Resolve(b.effectivePath);
                    if (ctl == null) continue;
                    object val = ctl.ValueObject;
                    if (val is float x && Math.Abs(x) > Math.Abs(f)) f = x;
                    if (val is Vector2 y && y.sqrMagnitude > v2.sqrMagnitude) v2 = y;
                }
            }
            // A type other than Vector2, float or bool gives its default, and a mismatched read
            // such as Vector2 from a button gives zero. Unity throws an InvalidOperationException
            // when the requested type does not match the control's value type.
            object r = typeof(TValue) == typeof(Vector2) ? v2 : typeof(TValue) == typeof(float) ? f
                : typeof(TValue) == typeof(bool) ? (object)(f != 0f || v2 != Vector2.zero) : default(TValue);
            return (TValue)r;
        }

        /// <summary>Frame-start poll: started/performed when actuated, canceled when let go.</summary>
        internal void Poll()
        {
            InputControl down = BoundControls().FirstOrDefault(Down);
            bool pressedNow = WasPressedThisFrame();
            if (down != null) activeControl = down;
            // performed is raised once when the action becomes actuated, and again only on a fresh
            // button press while held. Unity raises performed on a Value action each time its
            // value changes, such as every scroll step or change of composite direction.
            if ((down != null && !wasActuated) || (pressedNow && wasActuated))
            {
                wasActuated = true;
                started?.Invoke(new CallbackContext { act = this, ph = InputActionPhase.Started });
                performed?.Invoke(new CallbackContext { act = this, ph = InputActionPhase.Performed });
            }
            else if (down == null && wasActuated)
            {
                wasActuated = false;
                canceled?.Invoke(new CallbackContext { act = this, ph = InputActionPhase.Canceled });
            }
        }

        internal void ResetState() { wasActuated = false; activeControl = null; }

        public InputBinding? GetBindingForControl(InputControl control)
        {
            if (control == null) return null;
            foreach (InputBinding b in bindingList)
                if (!b.isComposite && Resolve(b.effectivePath) == control) return b;
            return null;
        }

        public string GetBindingDisplayString(int bindingIndex, InputBinding.DisplayStringOptions options = 0)
        {
            if (bindingIndex < 0 || bindingIndex >= bindingList.Count) return "";
            if (!bindingList[bindingIndex].isComposite) return bindingList[bindingIndex].ToDisplayString(options);
            var parts = new List<string>();
            for (int j = bindingIndex + 1; j < bindingList.Count && bindingList[j].isPartOfComposite; j++)
                parts.Add(bindingList[j].ToDisplayString(options));
            return string.Join("/", parts);
        }

        public void ApplyBindingOverride(int bindingIndex, string path)
        {
            InputBinding b = bindingList[bindingIndex];
            b.overridePath = path;
            bindingList[bindingIndex] = b;
        }

        public void RemoveBindingOverride(int bindingIndex) => ApplyBindingOverride(bindingIndex, null);
        internal void RemoveAllBindingOverrides() { for (int i = 0; i < bindingList.Count; i++) RemoveBindingOverride(i); }

        public RebindingOperation PerformInteractiveRebinding(int bindingIndex = -1) => new RebindingOperation(this, bindingIndex);

        public override string ToString() => actionMap != null ? actionMap.name + "/" + name : name;

        /// <summary>Waits for the next key the host presses and makes it the binding's override path.</summary>
        public sealed class RebindingOperation : IDisposable
        {
            internal static RebindingOperation pending;
            private readonly InputAction action;
            private readonly int index;
            private Action<RebindingOperation> onComplete, onCancel;
            private readonly List<string> cancelPaths = new List<string>();
            private readonly List<string> excluded = new List<string>();

            internal RebindingOperation(InputAction action, int index) { this.action = action; this.index = index; }

            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }
            public InputControl selectedControl { get; private set; }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { onCancel = callback; return this; }
            public RebindingOperation WithCancelingThrough(string path) { cancelPaths.Add(path); return this; }
            public RebindingOperation WithControlsExcluding(string path) { excluded.Add(path); return this; }

            /// <summary>
            /// Start here takes over from any pending rebinding and does not check the action.
            /// Unity throws an InvalidOperationException when the action being rebound is enabled.
            /// </summary>
            public RebindingOperation Start()
            {
                pending?.Cancel();
                started = true;
                pending = this;
                return this;
            }

            public void Cancel()
            {
                if (pending != this) return;
                pending = null;
                canceled = true;
                onCancel?.Invoke(this);
            }

            /// <summary>The host pressed a key: cancel on a canceling control, else bind the key.</summary>
            internal void OnKey(KeyControl key)
            {
                // Only keyboard keys pressed by the host reach a rebinding, so mouse buttons never
                // complete it; Unity listens to controls on every device unless they are excluded.
                string path = "<Keyboard>/" + key.name;
                if (cancelPaths.Any(p => Resolve(p) == key)) { Cancel(); return; }
                if (excluded.Any(e => path.IndexOf(e, StringComparison.OrdinalIgnoreCase) >= 0)) return;
                pending = null;
                selectedControl = key;
                int i = index >= 0 ? index : 0;
                if (i < action.bindingList.Count) action.ApplyBindingOverride(i, path);
                completed = true;
                onComplete?.Invoke(this);
            }

            public void Dispose() { if (pending == this) pending = null; }
        }
    }

    public class InputActionMap : IEnumerable<InputAction>
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => actionList;
        public IReadOnlyList<InputBinding> bindings => actionList.SelectMany(a => a.bindingList).ToList();
        public IReadOnlyList<InputControlScheme> controlSchemes => asset != null ? asset.controlSchemes : new List<InputControlScheme>();
        public InputBinding? bindingMask { get; set; }
        public bool enabled => actionList.Count > 0 && actionList.All(a => a.enabled);

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlType = null)
        {
            var a = new InputAction(name, type, null, interactions, processors, expectedControlType) { actionMap = this };
            if (binding != null) a.AddBinding(binding, groups);
            actionList.Add(a);
            return a;
        }

        /// <summary>
        /// Only names match, ignoring case; Unity also accepts the action's id.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction a = actionList.FirstOrDefault(x => string.Equals(x.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (a == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            return a;
        }

        public void Enable() { foreach (InputAction a in actionList) a.Enable(); }
        public void Disable() { foreach (InputAction a in actionList) a.Disable(); }
        public void RemoveAllBindingOverrides() { foreach (InputAction a in actionList) a.RemoveAllBindingOverrides(); }

        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => asset != null ? asset.name + ":" + name : name;
    }

    public class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();
        internal readonly List<InputControlScheme> schemes = new List<InputControlScheme>();

        public IReadOnlyList<InputActionMap> actionMaps => maps;
        public IReadOnlyList<InputControlScheme> controlSchemes => schemes;

        /// <summary>Reads an asset: {"name", "maps": [{"name", "actions": [{"name","type","expectedControlType"}],
        /// "bindings": [{"name","path","groups","action","isComposite","isPartOfComposite"}]}],
        /// "controlSchemes": [{"name","bindingGroup"}]}.</summary>
        public static InputActionAsset FromJson(string json)
        {
            // ids, interactions, processors and control-scheme device lists in Unity's
            // .inputactions JSON are skipped here, so a scheme carries only its name and binding
            // group.
            var asset = CreateInstance<InputActionAsset>();
            using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            JsonElement root = doc.RootElement;
            asset.name = Str(root, "name");
            if (root.TryGetProperty("maps", out JsonElement maps))
                foreach (JsonElement m in maps.EnumerateArray())
                {
                    InputActionMap map = asset.AddActionMap(Str(m, "name"));
                    if (m.TryGetProperty("actions", out JsonElement acts))
                        foreach (JsonElement a in acts.EnumerateArray())
                        {
                            Enum.TryParse(Str(a, "type") ?? "Value", true, out InputActionType t);
                            string ect = Str(a, "expectedControlType");
                            map.AddAction(Str(a, "name"), t, expectedControlType: string.IsNullOrEmpty(ect) ? null : ect);
                        }
                    if (m.TryGetProperty("bindings", out JsonElement binds))
                        foreach (JsonElement b in binds.EnumerateArray())
                        {
                            InputAction act = map.FindAction(Str(b, "action"));
                            act?.bindingList.Add(new InputBinding
                            {
                                name = Str(b, "name"), path = Str(b, "path"), groups = Str(b, "groups"), action = act.name,
                                isComposite = Bool(b, "isComposite"), isPartOfComposite = Bool(b, "isPartOfComposite")
                            });
                        }
                }
            if (root.TryGetProperty("controlSchemes", out JsonElement cs))
                foreach (JsonElement s in cs.EnumerateArray())
                    asset.schemes.Add(new InputControlScheme { name = Str(s, "name"), bindingGroup = Str(s, "bindingGroup") });
            return asset;
        }

        private static string Str(JsonElement e, string p) => e.TryGetProperty(p, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        private static bool Bool(JsonElement e, string p) => e.TryGetProperty(p, out JsonElement v) && v.ValueKind == JsonValueKind.True;

        public InputActionMap AddActionMap(string name)
        {
            var m = new InputActionMap(name) { asset = this };
            maps.Add(m);
            return m;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            InputActionMap m = maps.FirstOrDefault(x => string.Equals(x.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (m == null && throwIfNotFound) throw new ArgumentException($"No action map '{nameOrId}'");
            return m;
        }

        /// <summary>An action by name, or "Map/Action".</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction a = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash > 0) a = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            a ??= maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(x => x != null);
            if (a == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}'");
            return a;
        }

        public void Enable() { foreach (InputActionMap m in maps) m.Enable(); }
        public void Disable() { foreach (InputActionMap m in maps) m.Disable(); }

        public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(m => m.actionList).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The Input System's part of the host: key presses from UnityHost and the frame-start poll.</summary>
    internal static class InputHostSide
    {
        private static bool hooked;
        private static int lastFrame = -1;

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            UnityHost.BeforeUpdate.Add(FrameStart);
        }

        /// <summary>Host key press: feeds a pending rebinding, else holds the key down for the next frame.</summary>
        internal static void Press(string key)
        {
            Hook();
            CheckReset();
            string n = Naming.KeyFromHost(key);
            if (n == null || !(Keyboard.current[n] is KeyControl k)) return;
            if (InputAction.RebindingOperation.pending != null) { InputAction.RebindingOperation.pending.OnKey(k); return; }
            k.PressFor(Time.frameCount);
        }

        private static void FrameStart()
        {
            CheckReset();
            lastFrame = Time.frameCount;
            foreach (InputAction a in InputAction.enabledActions.ToArray()) a.Poll();
        }

        /// <summary>Time was reset (UnityHost.Reset): key states of the old run no longer apply.</summary>
        private static void CheckReset()
        {
            if (Time.frameCount >= lastFrame) return;
            foreach (InputControl c in Keyboard.current.children.Values) (c as ButtonControl)?.Clear();
            foreach (InputAction a in InputAction.enabledActions) a.ResetState();
            InputAction.RebindingOperation.pending = null;
            lastFrame = -1;
        }
    }
}
