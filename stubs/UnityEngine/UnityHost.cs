// The host API of the Unity stand-in (not Unity API): the start and the tests drive the frame loop, say what each
// scene and prefab holds, and press keys through it. The UI part (Click, ScreenTexts) is in UnityHost.Ui.cs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        /// Seconds of game time each frame advances (unscaled).
        public static float FrameStep = 0.02f;
        public static bool QuitRequested;
        static bool quitDone;

        /// Hooks run at the start of each frame (before Start/Update) and at its end (after deferred Destroy).
        public static readonly List<Action> BeforeUpdate = new List<Action>();
        public static readonly List<Action> AfterFrame = new List<Action>();

        internal static readonly List<KeyValuePair<string, Action>> sceneBuilds = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<string, Func<GameObject>>> prefabBuilds = new List<KeyValuePair<string, Func<GameObject>>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// One frame: scene loads, Start, FixedUpdate, Update, coroutines, Invoke timers, LateUpdate,
        /// end-of-frame coroutines, deferred Destroy; then Time advances by FrameStep.
        public static void Step()
        {
            SceneManager.RunPending();
            foreach (Action a in BeforeUpdate.ToArray()) a();
            Input.BeginFrame();
            Engine.Frame();
            foreach (Action a in AfterFrame.ToArray()) a();
            Input.EndFrame();
            if (QuitRequested && !quitDone) { quitDone = true; Engine.Quit(); }
            Time.Advance();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                if (QuitRequested) break;
                Step();
            }
            return done();
        }

        /// What SceneManager.LoadScene(name) builds; the build index is the order of registration.
        public static void RegisterScene(string name, Action build)
        {
            int i = sceneBuilds.FindIndex(p => p.Key == name);
            if (i >= 0) sceneBuilds[i] = new KeyValuePair<string, Action>(name, build);
            else sceneBuilds.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// What Resources.Load / AssetBundle.LoadAsset(path or its last segment) return: built once, as an inactive
        /// template outside every scene.
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilds.Add(new KeyValuePair<string, Func<GameObject>>(Key(path), build));
            prefabs.Clear();   // later lookups see the new registration
        }

        static string Key(string path)
        {
            string p = path.Replace('\\', '/').Trim('/');
            string ext = Path.GetExtension(p);
            if (ext.Length > 0 && ext.Length <= 5) p = p.Substring(0, p.Length - ext.Length);
            return p.ToLowerInvariant();
        }
        static string Last(string key) => key.Substring(key.LastIndexOf('/') + 1);

        // the registration for a key: the same path, else one path ending the other, else the same last segment
        static int FindPrefab(string key)
        {
            int i = prefabBuilds.FindLastIndex(p => p.Key == key);
            if (i < 0) i = prefabBuilds.FindLastIndex(p => key.EndsWith("/" + p.Key) || p.Key.EndsWith("/" + key));
            if (i < 0) i = prefabBuilds.FindLastIndex(p => Last(p.Key) == Last(key));
            return i;
        }

        /// The prefab template for a path; an unregistered path gives a blank placeholder prefab.
        internal static GameObject Prefab(string path)
        {
            string key = Key(path);
            if (prefabs.TryGetValue(key, out GameObject g) && !g.destroyed) return g;
            int i = FindPrefab(key);
            if (i < 0) g = Engine.PlaceholderPrefab(Path.GetFileNameWithoutExtension(path));
            else
            {
                Engine.buildingPrefab++;
                try { g = prefabBuilds[i].Value(); }
                finally { Engine.buildingPrefab--; }
                if (g.tr.parentT == null && !g.prefabAsset) Engine.roots.Remove(g);
                g.prefabAsset = true;
            }
            return prefabs[key] = g;
        }

        /// Every live scene object (not prefabs), in tree order: the roots in order, each followed by its children.
        public static IEnumerable<GameObject> AllGameObjects() => Engine.AllLive();

        /// The legacy Input side of a key press: Input.GetKeyDown/GetKey for the next frame. `key` is a KeyCode name
        /// (or a single letter/digit). The UI part adds the Input System side through OnPressKey.
        public static void PressKey(string key)
        {
            Input.Press(key);
            OnPressKey(key);
        }
        static partial void OnPressKey(string key);

        /// Destroys every object, stops coroutines and timers, forgets loaded scenes and built prefab templates
        /// (registrations stay), resets Time, input and the quit flag.
        public static void Reset()
        {
            Engine.Reset();
            foreach (GameObject g in prefabs.Values) Engine.DestroyNow(g);
            prefabs.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            QuitRequested = quitDone = false;
        }
    }
}
