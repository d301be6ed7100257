// Stand-in for Unity's legacy Input: a key pressed through UnityHost.PressKey is down for the next frame only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // a KeyCode name, any case, or a single digit
        internal static void Press(string name)
        {
            if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
            if (Enum.TryParse(name, true, out KeyCode k) && Enum.IsDefined(typeof(KeyCode), k)) queued.Add(k);
        }

        internal static void BeginFrame()
        {
            down.UnionWith(queued);
            queued.Clear();
        }

        internal static void EndFrame() => down.Clear();

        internal static void Reset() { queued.Clear(); down.Clear(); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
    }
}
