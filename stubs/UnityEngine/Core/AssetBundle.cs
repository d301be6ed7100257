// Stand-in for Unity's AssetBundle: every bundle answers from the host's prefab registry (UnityHost.RegisterPrefab);
// a name nothing registered gives a blank placeholder asset of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            var b = new AssetBundle { name = System.IO.Path.GetFileName(path) };
            loaded.Add(b);
            return b;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var r = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            r.Finish();
            return r;
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loaded.ToArray()) b.Unload(unloadAllObjects);
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            assets.Clear();
            destroyed = true;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(GameObject));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return UnityHost.Prefab(name);
            if (typeof(Component).IsAssignableFrom(type)) return UnityHost.Prefab(name).GetComponent(type);
            string key = type.Name + ":" + name.ToLowerInvariant();
            if (!assets.TryGetValue(key, out Object a))
            {
                a = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                a.name = System.IO.Path.GetFileNameWithoutExtension(name);
                assets[key] = a;
            }
            return a;
        }
        // a bundle holds no loose assets of its own: only what is asked for by name
        public T[] LoadAllAssets<T>() where T : Object => new T[0];
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    // Stand-in for Unity's WWW: reads local files (file paths or file:// URLs); other addresses fail with an error.
    public class WWW : CustomYieldInstruction
    {
        public string url { get; }
        public string error { get; }
        public byte[] bytes { get; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public bool isDone => true;
        public override bool keepWaiting => false;
        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (System.IO.File.Exists(path)) bytes = System.IO.File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }
    }
}
