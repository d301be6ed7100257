// Stand-in for the Unity Input System's devices and controls (UnityEngine.InputSystem Keyboard, Mouse, Gamepad,
// InputControl, ButtonControl/KeyControl, AxisControl, Vector2Control) and its low-level state events
// (UnityEngine.InputSystem.LowLevel). Key state is kept per frame number: a key pressed through
// UnityHost.PressKey is down for the next frame (wasPressedThisFrame, isPressed) and up again in the frame after
// (wasReleasedThisFrame). There is no gamepad; the mouse stays where it is put and its buttons are never down.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly Dictionary<string, InputControl> children = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        public InputControl parent { get; internal set; }
        public string path => parent == null ? "/" + name : parent.path + "/" + name;

        internal T Add<T>(string childName, T c) where T : InputControl
        {
            c.name = childName; c.parent = this; c.device = device;
            children[childName] = c;
            return c;
        }

        /// <summary>The child control at a path below this one ("position/x").</summary>
        public InputControl this[string childPath]
        {
            // Unity's indexer throws KeyNotFoundException when no control matches the path, but
            // this stub returns null for any part that is not found.
            get
            {
                InputControl c = this;
                foreach (string part in childPath.Split('/'))
                    if (c == null || !c.children.TryGetValue(part, out c)) return null;
                return c;
            }
        }

        internal abstract object ValueObject { get; }
        internal virtual void Write(float value) { }

        public override string ToString() => path;
    }

    public abstract class InputControl<TValue> : InputControl
    {
        public abstract TValue ReadValue();
        internal override object ValueObject => ReadValue();
    }

    public abstract class InputDevice : InputControl
    {
        protected InputDevice(string deviceName) { name = deviceName; device = this; }
        internal override object ValueObject => null;
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// Never null in this stub, unlike Unity, where Keyboard.current is null while no keyboard
        /// is present.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        private Keyboard() : base("Keyboard")
        {
            foreach (string k in Naming.KeyNames) Add(k, new KeyControl());
            Add("shift", new AnyOfControl(new[] { this["leftShift"], this["rightShift"] }));
            Add("ctrl", new AnyOfControl(new[] { this["leftCtrl"], this["rightCtrl"] }));
            Add("alt", new AnyOfControl(new[] { this["leftAlt"], this["rightAlt"] }));
            var all = new List<InputControl>();
            foreach (string k in Naming.KeyNames) all.Add(this[k]);
            Add("anyKey", new AnyOfControl(all.ToArray()));
        }

        private ButtonControl K(string n) => (ButtonControl)this[n];
        public ButtonControl anyKey => K("anyKey");
        public ButtonControl shiftKey => K("shift");
        public ButtonControl ctrlKey => K("ctrl");
        public ButtonControl altKey => K("alt");
        public KeyControl spaceKey => (KeyControl)K("space");
        public KeyControl enterKey => (KeyControl)K("enter");
        public KeyControl escapeKey => (KeyControl)K("escape");
        public KeyControl tabKey => (KeyControl)K("tab");
        public KeyControl leftShiftKey => (KeyControl)K("leftShift");
        public KeyControl rightShiftKey => (KeyControl)K("rightShift");
        public KeyControl leftCtrlKey => (KeyControl)K("leftCtrl");
        public KeyControl rightCtrlKey => (KeyControl)K("rightCtrl");
        public KeyControl pageUpKey => (KeyControl)K("pageUp");
        public KeyControl pageDownKey => (KeyControl)K("pageDown");
        public KeyControl endKey => (KeyControl)K("end");
        public KeyControl backquoteKey => (KeyControl)K("backquote");
        public KeyControl kKey => (KeyControl)K("k");
        public KeyControl xKey => (KeyControl)K("x");
        public KeyControl zKey => (KeyControl)K("z");
        public KeyControl f5Key => (KeyControl)K("f5");
        public KeyControl f6Key => (KeyControl)K("f6");
        public KeyControl f10Key => (KeyControl)K("f10");
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; } = new Mouse();

        public Mouse() : base("Mouse")
        {
            position = Add("position", new Vector2Control());
            delta = Add("delta", new Vector2Control());
            scroll = Add("scroll", new Vector2Control());
            leftButton = Add("leftButton", new ButtonControl());
            rightButton = Add("rightButton", new ButtonControl());
            middleButton = Add("middleButton", new ButtonControl());
        }

        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }

        /// <summary>
        /// Here the position control is set at once and no system cursor moves, whereas Unity moves
        /// the operating system's cursor.
        /// </summary>
        public void WarpCursorPosition(Vector2 p) => position.value = p;
    }

    /// <summary>No gamepad is connected.</summary>
    public class Gamepad : InputDevice
    {
        private Gamepad() : base("Gamepad") { }
        /// <summary>
        /// Always null in this stub, unlike Unity, which returns the most recently used gamepad
        /// while one is connected.
        /// </summary>
        public static Gamepad current => null;
    }

    /// <summary>Low-level state changes (UnityEngine.InputSystem.InputSystem).</summary>
    public static class InputSystem
    {
        /// <summary>Applies the control values written into the event: a key written 1 goes down, 0 goes up,
        /// at the next frame.</summary>
        public static void QueueEvent(LowLevel.InputEventPtr eventPtr)
        {
            // Unity copies the event and processes it at its next input update; this stub applies
            // the recorded writes at once and then empties the list, so the event cannot be queued
            // a second time.
            if (eventPtr.writes == null) return;
            foreach (KeyValuePair<InputControl, float> w in eventPtr.writes) w.Key.Write(w.Value);
            eventPtr.writes.Clear();
        }
    }

    internal static class Naming
    {
        public static readonly string[] KeyNames = BuildKeyNames();

        private static string[] BuildKeyNames()
        {
            var l = new List<string>();
            for (char c = 'a'; c <= 'z'; c++) l.Add(c.ToString());
            for (char c = '0'; c <= '9'; c++) l.Add(c.ToString());
            for (int i = 1; i <= 12; i++) l.Add("f" + i);
            for (int i = 0; i <= 9; i++) l.Add("numpad" + i);
            l.AddRange(new[]
            {
                "space", "enter", "escape", "tab", "backspace", "delete", "insert", "home", "end", "pageUp", "pageDown",
                "upArrow", "downArrow", "leftArrow", "rightArrow", "leftShift", "rightShift", "leftCtrl", "rightCtrl",
                "leftAlt", "rightAlt", "capsLock", "quote", "backslash", "slash", "comma", "period", "semicolon",
                "minus", "equals", "backquote", "leftBracket", "rightBracket", "numpadEnter", "numpadPlus", "numpadMinus"
            });
            return l.ToArray();
        }

        /// <summary>Input System control name for a key name given by the host: a control name ("escape",
        /// "leftShift", "a", "1") or a legacy KeyCode name ("Escape", "Return", "Alpha1", "LeftControl", "Keypad5").</summary>
        public static string KeyFromHost(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            string k = key.Trim();
            string lower = k.ToLowerInvariant();
            switch (lower)
            {
                case "return": return "enter";
                case "keypadenter": return "numpadEnter";
                case "leftcontrol": return "leftCtrl";
                case "rightcontrol": return "rightCtrl";
                case "esc": return "escape";
                case "backquote": return "backquote";
                case "leftapple": case "leftcommand": case "leftwindows": return null;
            }
            if (lower.StartsWith("alpha") && lower.Length == 6) return lower.Substring(5);
            if (lower.StartsWith("keypad") && lower.Length == 7) return "numpad" + lower.Substring(6);
            foreach (string n in KeyNames)
                if (string.Equals(n, k, StringComparison.OrdinalIgnoreCase)) return n;
            return null;
        }

        /// <summary>"leftShift" -> "Left Shift", "a" -> "A".</summary>
        public static string Display(string controlName)
        {
            if (string.IsNullOrEmpty(controlName)) return "";
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < controlName.Length; i++)
            {
                char c = controlName[i];
                if (i == 0) sb.Append(char.ToUpperInvariant(c));
                else if (char.IsUpper(c)) sb.Append(' ').Append(c);
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        // Frame numbers (Time.frameCount) at which the button went down and up; -1 = never.
        internal int downFrame = -1, upFrame = -1;

        private static int Now => Time.frameCount;
        public virtual bool isPressed => downFrame >= 0 && Now >= downFrame && (upFrame <= downFrame || Now < upFrame);
        public virtual bool wasPressedThisFrame => downFrame >= 0 && Now == downFrame;
        public virtual bool wasReleasedThisFrame => upFrame >= 0 && Now == upFrame && upFrame > downFrame;
        public override float ReadValue() => isPressed ? 1f : 0f;

        /// <summary>Down for exactly the frame `frame`.</summary>
        internal void PressFor(int frame) { downFrame = frame; upFrame = frame + 1; }

        internal override void Write(float value)
        {
            if (value >= 0.5f) { if (!isPressed) { downFrame = Now + 1; upFrame = -1; } }
            else if (isPressed || downFrame > Now) upFrame = Math.Max(Now + 1, downFrame + 1);
        }

        internal void Clear() { downFrame = upFrame = -1; }
    }

    public class KeyControl : ButtonControl { }

    /// <summary>A synthetic button down while any of its keys is (shift, ctrl, alt, anyKey).</summary>
    internal sealed class AnyOfControl : ButtonControl
    {
        private readonly InputControl[] keys;
        public AnyOfControl(InputControl[] keys) { this.keys = keys; }
        public override bool isPressed => Array.Exists(keys, k => ((ButtonControl)k).isPressed);
        public override bool wasPressedThisFrame => Array.Exists(keys, k => ((ButtonControl)k).wasPressedThisFrame);
        public override bool wasReleasedThisFrame => !isPressed && Array.Exists(keys, k => ((ButtonControl)k).wasReleasedThisFrame);
        internal override void Write(float value) { foreach (InputControl k in keys) k.Write(value); }
    }

    public class AxisControl : InputControl<float>
    {
        internal float value;
        public override float ReadValue() => value;
        internal override void Write(float v) => value = v;
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public Vector2Control()
        {
            x = Add("x", new AxisControl());
            y = Add("y", new AxisControl());
        }
        public AxisControl x { get; }
        public AxisControl y { get; }
        internal Vector2 value { get => new Vector2(x.value, y.value); set { x.value = value.x; y.value = value.y; } }
        public override Vector2 ReadValue() => value;
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    /// <summary>A pending state event: the control values written into it, applied by InputSystem.QueueEvent.</summary>
    public struct InputEventPtr
    {
        internal List<KeyValuePair<InputControl, float>> writes;
    }

    public static class StateEvent
    {
        public static IDisposable From(InputDevice device, out InputEventPtr eventPtr)
        {
            // Unity allocates a state buffer for the device that holds a copy of the device's
            // current state, while this stub starts an empty list of writes and ignores the
            // device.
            eventPtr = new InputEventPtr { writes = new List<KeyValuePair<InputControl, float>>() };
            // In Unity, disposing this value frees the event buffer; here Dispose does nothing.
            return new Nothing();
        }
        private sealed class Nothing : IDisposable { public void Dispose() { } }
    }

    public static class InputControlExtensions
    {
        public static void WriteValueIntoEvent<TValue>(this InputControl control, TValue value, InputEventPtr eventPtr)
        {
            if (control != null && eventPtr.writes != null)
                eventPtr.writes.Add(new KeyValuePair<InputControl, float>(control, Convert.ToSingle(value)));
        }
    }

    public static class InputState
    {
        /// <summary>Puts a mouse (or a 2D control) at a position now.</summary>
        public static void Change(InputControl control, Vector2 value)
        {
            // Unity writes a value into the state of any control, but this stub handles only a
            // Mouse, which it treats as its position, and a Vector2Control, and it ignores every
            // other control.
            if (control is Mouse m) m.position.value = value;
            else if (control is Vector2Control v) v.value = value;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>The software cursor a gamepad drives: a mouse of its own.</summary>
    public class VirtualMouseInput : MonoBehaviour
    {
        /// <summary>
        /// This stub creates a fresh Mouse with the component, whereas Unity adds the virtual mouse
        /// device only when the component is enabled.
        /// </summary>
        public Mouse virtualMouse { get; } = new Mouse();
    }
}
