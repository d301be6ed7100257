// Stand-in for Unity's SceneManager and Scene: the scenes are what the host registered (UnityHost.RegisterScene);
// LoadScene unloads the current scene's roots (not DontDestroyOnLoad ones) and builds the named scene at the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int handle;   // -1: the DontDestroyOnLoad scene; 0: no scene loaded yet
        internal Scene(int handle) { this.handle = handle; }
        internal SceneManager.SceneData Data => SceneManager.DataOf(handle);
        public string name => handle == -1 ? "DontDestroyOnLoad" : Data?.name ?? "";
        public int buildIndex => Data?.buildIndex ?? -1;
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Engine.roots)
                if (!g.destroyed && g.SceneHandle == handle) list.Add(g);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData { internal string name; internal int buildIndex, handle; }
        internal sealed class Pending { internal string name; internal LoadSceneMode mode; internal AsyncOperation op; }

        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<Pending> pending = new List<Pending>();
        internal static int activeHandle;
        static int nextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData DataOf(int handle) => scenes.Find(s => s.handle == handle);

        public static Scene GetActiveScene() => new Scene(activeHandle);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode)?.op;

        static string NameOf(int index) => index >= 0 && index < UnityHost.sceneBuilds.Count ? UnityHost.sceneBuilds[index].Key : null;
        static int IndexOf(string name) => UnityHost.sceneBuilds.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)
            || string.Equals(p.Key, System.IO.Path.GetFileNameWithoutExtension(name ?? ""), StringComparison.OrdinalIgnoreCase));

        static Pending Queue(string name, LoadSceneMode mode)
        {
            if (name == null || IndexOf(name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var p = new Pending { name = name, mode = mode, op = new AsyncOperation() };
            pending.Add(p);
            return p;
        }

        // at the start of a frame: the scene loads asked for in the frame before
        internal static void RunPending()
        {
            foreach (Pending p in pending.ToArray())
            {
                // A load held by allowSceneActivation false only holds itself in this stub, so
                // loads queued after it still run at the next frame start; Unity keeps later scene
                // loads waiting behind a held one until activation is allowed.
                if (!p.op.allowSceneActivation) { p.op.progressValue = 0.9f; continue; }
                pending.Remove(p);
                Time.sceneLoadedThisFrame = true;
                int index = IndexOf(p.name);
                if (p.mode == LoadSceneMode.Single)
                {
                    Unload(0);   // what was made before any scene was loaded
                    foreach (SceneData s in scenes.ToArray()) Unload(s.handle);
                }
                var data = new SceneData { name = UnityHost.sceneBuilds[index].Key, buildIndex = index, handle = nextHandle++ };
                scenes.Add(data);
                int previous = activeHandle;
                activeHandle = data.handle;
                try { UnityHost.sceneBuilds[index].Value(); }
                catch (Exception e) { Debug.LogException(e); }
                if (p.mode == LoadSceneMode.Additive) activeHandle = previous;
                try { sceneLoaded?.Invoke(new Scene(data.handle), p.mode); }
                catch (Exception e) { Debug.LogException(e); }
                p.op.Finish();
            }
        }

        static void Unload(int handle)
        {
            foreach (GameObject g in new Scene(handle).GetRootGameObjects()) Engine.DestroyNow(g);
            scenes.RemoveAll(d => d.handle == handle);
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            activeHandle = 0;
        }
    }
}

namespace UnityEngine
{
    // Stand-in for Unity's AsyncOperation: done when the frame loop has carried out the load.
    public class AsyncOperation : YieldInstruction
    {
        internal float progressValue;
        public bool isDone { get; private set; }
        /// <summary>
        /// In this stub progress stays 0 until the frame-start run and then jumps to 1, or sits at
        /// 0.9 while held; Unity reports values in between as the load goes on.
        /// </summary>
        public float progress => isDone ? 1f : progressValue;
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() => isDone = true;
    }
}
