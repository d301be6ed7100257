// Stand-in for Unity's GameObject: name, tag, layer, active state (SetActive fires OnEnable/OnDisable down the tree),
// its components (Transform first), and the static finds over the live scene objects.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each object starts with its own Transform as its first component and, unless built as a
    /// prefab asset, joins the engine's roots; activity is read up the parent chain, with prefab
    /// parts counting as inactive, and component queries and finds go through Engine helpers.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool activeSelfFlag = true;
        [NonSerialized] internal bool prefabAsset, placeholder, dontDestroy;
        [NonSerialized] internal int placeholderDepth;
        [NonSerialized] internal int sceneHandle;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.buildingPrefab > 0) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asPrefab)
        {
            objName = name;
            prefabAsset = asPrefab;
            sceneHandle = SceneManager.activeHandle;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            if (!asPrefab) Engine.roots.Add(this);
        }

        /// <summary>
        /// Any string is taken as a tag here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject => this;
        public Transform transform => tr;
        internal int SceneHandle => tr.root.go.dontDestroy ? -1 : tr.root.go.sceneHandle;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (GameObject g = this; ; g = g.tr.parentT.go)
                {
                    if (!g.activeSelfFlag || g.prefabAsset) return false;
                    if ((object)g.tr.parentT == null) return true;
                }
            }
        }
        internal bool ActiveChain => activeSelfFlag && ((object)tr.parentT == null || tr.parentT.go.ActiveChain);
        internal bool IsPrefabPart => prefabAsset || ((object)tr.parentT != null && tr.parentT.go.IsPrefabPart);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return placeholder ? Engine.PlaceholderComponent(this, type) : null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => Collect<T>(false, true).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T c in Collect<T>(true, includeInactive)) return c;
            return placeholder ? GetComponent<T>() : default;
        }
        public T[] GetComponentsInChildren<T>() => Collect<T>(true, false).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(true, includeInactive).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; (object)t != null; t = t.parentT)
                if (t.go.ActiveChain)
                    foreach (Component c in t.go.comps) if (c is T x) return x;
            return default;
        }

        List<T> Collect<T>(bool children, bool includeInactive)
        {
            var list = new List<T>();
            foreach (Component c in Engine.ComponentsIn(this, typeof(T), children, includeInactive)) list.Add((T)(object)c);
            return list;
        }

        // ---- static finds ----
        public static GameObject Find(string name)
        {
            bool path = name.Contains('/');
            foreach (GameObject g in Engine.AllLive(true))
            {
                if (!path) { if (g.objName == name) return g; }
                else if (Engine.PathMatches(g, name.TrimStart('/'), name.StartsWith("/"))) return g;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined just finds nothing here, where Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        static GameObject FindWithTag(string tag)
        {
            foreach (GameObject g in Engine.AllLive(true)) if (g.tag == tag) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Engine.AllLive(true)) if (g.tag == tag) list.Add(g);
            return list.ToArray();
        }
    }
}
