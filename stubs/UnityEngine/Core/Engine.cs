// Stand-in engine internals (not Unity API): the live object registry, the lifecycle calls by reflection,
// coroutines, Invoke timers, deferred Destroy, Instantiate's deep copy, and the placeholders for unset
// serialized references. UnityHost (the host API) drives it one frame at a time.
#pragma warning disable SYSLIB0050 // IsSerializable/IsNotSerialized: read here as Unity's own serialization rules
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> ticking = new List<Component>();
        internal static readonly List<Collider2D> colliders2D = new List<Collider2D>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
        internal static int buildingPrefab;
        internal static bool inEndOfFrame;
        const int MaxPlaceholderDepth = 2;
        static readonly Assembly stubAsm = typeof(Engine).Assembly;
        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal sealed class InvokeEntry { internal Component owner; internal string method; internal double due; internal object clip; internal Action action; }

        // ---------------- lifecycle methods, cached per type ----------------
        internal sealed class Life
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
            internal bool Ticks => Start != null || Update != null || LateUpdate != null || FixedUpdate != null;
        }
        static readonly Dictionary<Type, Life> lifeCache = new Dictionary<Type, Life>();
        internal static Life LifeOf(Type t)
        {
            if (lifeCache.TryGetValue(t, out Life l)) return l;
            l = new Life
            {
                Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                LateUpdate = Find(t, "LateUpdate"), FixedUpdate = Find(t, "FixedUpdate"), OnDisable = Find(t, "OnDisable"),
                OnDestroy = Find(t, "OnDestroy"), OnApplicationQuit = Find(t, "OnApplicationQuit"),
            };
            lifeCache[t] = l;
            return l;
        }
        static MethodInfo Find(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, AllInstance, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            catch (ArgumentException e) { Debug.LogException(e); return null; }   // a message sent with a value the method can't take
        }

        // the most derived method of that name taking no argument or one (the kind asked for first)
        static readonly Dictionary<(Type, string, bool), MethodInfo> byName = new Dictionary<(Type, string, bool), MethodInfo>();
        static MethodInfo MethodByName(Type type, string name, bool withArg = false)
        {
            if (byName.TryGetValue((type, name, withArg), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                MethodInfo other = null;
                foreach (MethodInfo m in t.GetMethods(AllInstance))
                {
                    if (m.Name != name || m.GetParameters().Length > 1) continue;
                    if ((m.GetParameters().Length == 1) == withArg) { found = m; break; }
                    other ??= m;
                }
                found ??= other;
            }
            byName[(type, name, withArg)] = found;
            return found;
        }
        internal static object CallMethod(object target, string name, object arg, out bool found)
        {
            MethodInfo m = MethodByName(target.GetType(), name, arg != null);
            found = m != null;
            if (m == null) return null;
            return m.GetParameters().Length == 0 ? Call(target, m) : Call(target, m, arg);
        }
        internal static bool CallByName(object target, string name, object arg)
        {
            CallMethod(target, name, arg, out bool found);
            return found;
        }

        // ---------------- components and activation ----------------
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type.Name + "' is not a component type that can be added");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(go.tr is RectTransform) ? MakeRect(go) : go.tr;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract) AddComponent(go, rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (go.activeInHierarchy) Activate(c);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.comps.Add(c);
            if (LifeOf(c.GetType()).Ticks) ticking.Add(c);
            if (c is Collider2D col) colliders2D.Add(col);
        }

        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.tr;
            var r = new RectTransform { go = go, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl };
            r.parentT = old.parentT;
            r.children = old.children;
            foreach (Transform c in r.children) c.parentT = r;
            if ((object)old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
            go.comps[0] = r;
            go.tr = r;
            old.destroyed = true;
            return r;
        }

        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            Life life = LifeOf(c.GetType());
            if (!c.awoken)
            {
                c.awoken = true;
                FillPlaceholders(c);
                Call(c, life.Awake);
            }
            if (c is Behaviour b && b.enabledFlag && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, life.OnEnable);
            }
        }

        static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, LifeOf(b.GetType()).OnDisable);
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.destroyed || (object)b.go == null || !b.go.activeInHierarchy) return;
            if (b.enabledFlag) Activate(b);
            else Deactivate(b);
        }

        // SetActive / SetParent changed activeInHierarchy of go (and of its subtree where children are activeSelf).
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var list = new List<GameObject>();
            Gather(go, list, true);
            foreach (GameObject g in list)
            {
                if (g.destroyed || g.activeInHierarchy != nowActive) continue;
                foreach (Component c in g.comps.ToArray())
                {
                    if (g.activeInHierarchy != nowActive) break;
                    if (nowActive) Activate(c);
                    else
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                    }
                }
            }
        }

        static void Gather(GameObject g, List<GameObject> list, bool onlyActiveSelf)
        {
            list.Add(g);
            foreach (Transform t in g.tr.children)
                if (!onlyActiveSelf || t.go.activeSelfFlag) Gather(t.go, list, onlyActiveSelf);
        }
        internal static List<GameObject> Subtree(GameObject g, bool onlyActiveSelf)
        {
            var list = new List<GameObject>();
            Gather(g, list, onlyActiveSelf);
            return list;
        }

        internal static List<Component> ComponentsIn(GameObject go, Type type, bool children, bool includeInactive)
        {
            var list = new List<Component>();
            if (!includeInactive && !go.ActiveChain) return list;
            foreach (GameObject g in children ? Subtree(go, !includeInactive) : new List<GameObject> { go })
                foreach (Component c in g.comps)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            return list;
        }

        // every live scene object (or only those active in the hierarchy), in tree order
        internal static IEnumerable<GameObject> AllLive(bool activeOnly = false)
        {
            var stack = new Stack<Transform>();
            for (int r = roots.Count - 1; r >= 0; r--) stack.Push(roots[r].tr);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.go.destroyed || (activeOnly && !t.go.activeSelfFlag)) continue;
                yield return t.go;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            bool wantGo = type == typeof(GameObject) || type == typeof(Object);
            foreach (GameObject g in AllLive(!includeInactive))
            {
                if (wantGo) yield return g;
                if (type == typeof(GameObject)) continue;
                for (int i = 0; i < g.comps.Count; i++)
                    if (!g.comps[i].destroyed && type.IsInstanceOfType(g.comps[i])) yield return g.comps[i];
            }
        }

        internal static bool PathMatches(GameObject g, string path, bool absolute)
        {
            string[] parts = path.Split('/');
            Transform t = g.tr;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if ((object)t == null || t.go.objName != parts[i]) return false;
                t = t.parentT;
            }
            return !absolute || (object)t == null;
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, methodName = methodName, Root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && !co.done && which(co)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            int guard = 0;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    if (++guard > 1000) { Wait(co, null); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner && !(y is CustomYieldInstruction)) { co.stack.Push(inner); continue; }
                Wait(co, y);
                return;
            }
        }

        // a coroutine that ends lets those waiting on it (yield return thatCoroutine) go on in the same frame
        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine w in coroutines.ToArray())
                if (w.waitFor == co && !w.done && !w.owner.destroyed && w.owner.go.activeInHierarchy) Advance(w);
        }

        static void Wait(Coroutine co, object y)
        {
            co.waitFor = y;
            co.resumeFrame = Time.frame + 1;
            if (y is WaitForSeconds w) co.waitUntilTime = Time.timeD + w.seconds;
            else if (y is WaitForEndOfFrame && !inEndOfFrame) co.resumeFrame = Time.frame;
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.resumeFrame > Time.frame || (co.waitFor is WaitForEndOfFrame) != endOfFrame) continue;
                bool ready = co.waitFor switch
                {
                    WaitForSeconds _ => Time.timeD >= co.waitUntilTime,
                    Coroutine other => other.done,
                    CustomYieldInstruction cy => !cy.keepWaiting,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready) Advance(co);
            }
            inEndOfFrame = false;
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------- Invoke ----------------
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, object clip = null) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.timeD + time, clip = clip });

        // a timed call of the stand-in's own (an Animator's looping clip starting over)
        internal static void AddInvoke(Component owner, Action action, float time, object clip) =>
            invokes.Add(new InvokeEntry { owner = owner, action = action, due = Time.timeD + time, clip = clip });

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.owner.destroyed) { invokes.Remove(e); continue; }
                if (Time.timeD < e.due) continue;
                invokes.Remove(e);
                if (e.action != null) e.action();
                else if (!CallByName(e.owner, e.method, null))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }

        // ---------------- Destroy ----------------
        internal static void DestroyLater(Object o, float t)
        {
            if (t <= 0f) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }
            else delayedDestroy.Add(new KeyValuePair<Object, double>(o, Time.timeD + t));
        }

        internal static void RunDestroys()
        {
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                if (Time.timeD >= delayedDestroy[i].Value) { pendingDestroy.Add(delayedDestroy[i].Key); delayedDestroy.RemoveAt(i); }
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                List<GameObject> list = Subtree(g, false);
                foreach (GameObject x in list) foreach (Component c in x.comps.ToArray()) Deactivate(c);
                foreach (GameObject x in list) foreach (Component c in x.comps.ToArray()) EndComponent(c);
                foreach (GameObject x in list) x.destroyed = true;
                if ((object)g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
                else roots.Remove(g);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                Deactivate(c);
                EndComponent(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken) Call(c, LifeOf(c.GetType()).OnDestroy);
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
        }

        // ---------------- Instantiate ----------------
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if ((object)src == null)
            {
                Object copy = (Object)NewPlain(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(src, map, pairs);
            root.objName = src.objName + "(Clone)";
            foreach ((Component a, Component b) in pairs) CopyFields(a, b, map);
            bool active = root.activeSelfFlag;
            root.activeSelfFlag = false;
            if ((object)parent != null) root.tr.SetParent(parent, worldStays);
            if (pos.HasValue) root.tr.position = pos.Value;
            if (rot.HasValue) root.tr.rotation = rot.Value;
            root.SetActive(active);
            return original is Component oc ? (Object)map[oc] : root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.objName, buildingPrefab > 0)
            {
                tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag,
                placeholder = src.placeholder, placeholderDepth = src.placeholderDepth,
            };
            map[src] = g;
            if (src.tr is RectTransform) MakeRect(g);
            foreach (Component c in src.comps)
            {
                if (c.destroyed) continue;
                Component n = c is Transform ? g.tr : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) Attach(g, n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in src.tr.children)
            {
                GameObject cg = CopyTree(child.go, map, pairs);
                roots.Remove(cg);
                cg.tr.parentT = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        // the fields of t (declared there) that Unity would serialize: all of the engine's own, the game's public or [SerializeField]
        static FieldInfo[] SerializedFields(Type t)
        {
            if (fieldCache.TryGetValue(t, out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            bool engine = t.Assembly == stubAsm;
            foreach (FieldInfo f in t.GetFields(AllInstance))
            {
                if (f.IsNotSerialized) continue;
                if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                list.Add(f);
            }
            return fieldCache[t] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == stubAsm;
                foreach (FieldInfo f in SerializedFields(t))
                {
                    object v = CopyValue(f.GetValue(src), engine, map, out bool keep);
                    if (keep) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, bool engine, Dictionary<object, object> map, out bool keep)
        {
            keep = true;
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a && t.GetArrayRank() == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), engine, map, out _), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object item in (IList)v) nl.Add(CopyValue(item, engine, map, out _));
                return nl;
            }
            bool plain = !(v is Delegate) && !(v is MemberInfo) &&
                         (t.Assembly == stubAsm || (t.IsSerializable && !IsSystem(t)));
            if (plain)
            {
                object n = NewPlain(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            keep = engine;
            return v;
        }

        static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");

        static object NewPlain(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        // ---------------- placeholders ----------------
        // Before a component's first Awake: serialized fields left null get what a saved scene would hold.
        internal static void FillPlaceholders(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != stubAsm; t = t.BaseType)
                foreach (FieldInfo f in SerializedFields(t))
                {
                    if (f.GetValue(c) != null || f.FieldType.IsInstanceOfType(c)) continue;   // a link to its own kind stays unset
                    // Unity leaves a serialized object reference that the scene never set as null.
                    // This stub fills it instead. A GameObject field gets a new child object with
                    // that name, or a loose prefab-like object if the name contains "prefab" or
                    // "template". A component field gets such an object with a new component
                    // added, and a ScriptableObject field gets a new instance. The filling stops
                    // once nesting passes MaxPlaceholderDepth, and the base types Component,
                    // Behaviour and MonoBehaviour stay null.
                    object v = Placeholder(f.FieldType, f.Name, c.go);
                    if (v != null) f.SetValue(c, v);
                }
        }

        // a data asset made at run time: strings, lists and serializable classes as a saved asset would hold them
        internal static void FillAsset(Object asset)
        {
            for (Type t = asset.GetType(); t != null && t.Assembly != stubAsm; t = t.BaseType)
                foreach (FieldInfo f in SerializedFields(t))
                    if (f.GetValue(asset) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        object v = Placeholder(f.FieldType, f.Name, null);
                        if (v != null) f.SetValue(asset, v);
                    }
        }

        static object Placeholder(Type ft, string name, GameObject owner)
        {
            if (ft == typeof(string)) return "";
            if (typeof(Object).IsAssignableFrom(ft)) return PlaceholderObject(ft, name, owner);
            if (ft.IsArray && ft.GetArrayRank() == 1) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !IsSystem(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                && ft.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(ft);
            return null;
        }

        static bool LooksLikePrefab(string name)
        {
            string n = name.ToLowerInvariant();
            return n.Contains("prefab") || n.Contains("template");
        }

        static Object PlaceholderObject(Type ft, string name, GameObject owner)
        {
            int depth = owner.placeholderDepth + 1;
            if (depth > MaxPlaceholderDepth || ft.IsAbstract) return null;
            if (ft == typeof(GameObject)) return LooksLikePrefab(name) ? PlaceholderPrefab(name) : PlaceholderChild(name, owner, depth);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                GameObject g = LooksLikePrefab(name) ? PlaceholderPrefab(name) : PlaceholderChild(name, owner, depth);
                g.placeholderDepth = depth;
                // a game behaviour the scene leaves unset stands idle (inactive): none of it runs until something shows it
                if (ft.Assembly != stubAsm && typeof(MonoBehaviour).IsAssignableFrom(ft) && !LooksLikePrefab(name)) g.SetActive(false);
                return g.AddComponent(ft);
            }
            // Unity never creates ScriptableObjects or other assets for unset fields; the field
            // would simply be null. Here each gets a new instance named after the field.
            if (typeof(ScriptableObject).IsAssignableFrom(ft)) { var so = ScriptableObject.CreateInstance(ft); so.name = name; return so; }
            if (ft == typeof(Object) || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            var asset = (Object)Activator.CreateInstance(ft, true);
            asset.objName = name;
            return asset;
        }

        static GameObject PlaceholderChild(string name, GameObject owner, int depth)
        {
            var g = new GameObject(name, owner.IsPrefabPart) { placeholder = true, placeholderDepth = depth };
            if (owner.tr is RectTransform) MakeRect(g);
            g.tr.SetParent(owner.tr, false);
            return g;
        }

        internal static GameObject PlaceholderPrefab(string name) => new GameObject(name, true) { placeholder = true };

        // GetComponent on a placeholder object answers with a new component of that type.
        internal static Component PlaceholderComponent(GameObject go, Type type)
        {
            // Unity's GetComponent returns null when the object has no component of that type.
            // This stub, for objects it created to fill unset fields, adds and returns a new
            // component of that type instead, and returns null only for types that are not
            // concrete components.
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            return AddComponent(go, type);
        }

        // ---------------- the frame ----------------
        internal static void RunStarts()
        {
            for (int i = 0; i < ticking.Count; i++)
            {
                Component c = ticking[i];
                if (c.started || !c.awoken || c.destroyed || !(c is Behaviour b) || !b.isActiveAndEnabled) continue;
                c.started = true;
                object r = Call(c, LifeOf(c.GetType()).Start);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
        }

        internal static void Tick(Func<Life, MethodInfo> which)
        {
            foreach (Component c in ticking.ToArray())
            {
                MethodInfo m = which(LifeOf(c.GetType()));
                if (m != null && c.started && c is Behaviour b && b.isActiveAndEnabled) Call(c, m);
            }
        }

        /// <summary>
        /// Unity runs FixedUpdate on a fixed timestep, so it may run zero, one or several times in
        /// a rendered frame. This stub runs FixedUpdate and the 2D trigger step exactly once in
        /// each frame, before Update.
        /// </summary>
        internal static void Frame()
        {
            ticking.RemoveAll(c => c.destroyed);
            colliders2D.RemoveAll(c => c.destroyed);
            RunStarts();
            Tick(l => l.FixedUpdate);
            Physics2D.StepTriggers();
            Tick(l => l.Update);
            RunCoroutines(false);
            RunInvokes();
            Tick(l => l.LateUpdate);
            RunCoroutines(true);
            RunDestroys();
        }

        // Unity's mouse messages to a clicked object that has a collider: the mouse moves onto it (OnMouseExit to the
        // one it left, OnMouseEnter), presses and releases (OnMouseDown, OnMouseUp, OnMouseUpAsButton).
        static GameObject hovered;
        /// <summary>
        /// Unity sends these messages as the real pointer moves and its button goes down and comes
        /// back up, normally spread over several frames. This stub sends enter, down, up and
        /// up-as-button all in one call, and it only does so for an active object with an enabled
        /// collider.
        /// </summary>
        internal static bool MouseClick(GameObject go)
        {
            if ((object)go == null || !go.activeInHierarchy) return false;
            bool hasCollider = false;
            foreach (Component c in go.comps)
                if ((c is Collider2D c2 && c2.enabled) || (c is Collider c3 && c3.enabled)) hasCollider = true;
            if (!hasCollider) return false;
            if (hovered != go)
            {
                if (hovered) SendAll(hovered, "OnMouseExit");
                hovered = go;
                SendAll(go, "OnMouseEnter");
            }
            bool any = false;
            // Unity sends OnMouseUpAsButton only when the button is released over the same
            // collider it was pressed on. This stub always sends it right after OnMouseUp. The
            // result is true if any active, enabled behaviour on the object had one of the three
            // methods.
            foreach (string m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" }) any |= SendAll(go, m);
            return any;
        }
        static bool SendAll(GameObject go, string message)
        {
            bool any = false;
            foreach (Component c in go.comps.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled && MethodByName(mb.GetType(), message) is MethodInfo m && m.GetParameters().Length == 0)
                {
                    Call(mb, m);
                    any = true;
                }
            return any;
        }

        internal static void Quit()
        {
            // Unity follows OnApplicationQuit with OnDisable and OnDestroy as the scene unloads.
            // This method only calls OnApplicationQuit, and only on components that have already
            // run Awake.
            foreach (GameObject g in AllLive())
                foreach (Component c in g.comps.ToArray())
                    if (c.awoken) Call(c, LifeOf(c.GetType()).OnApplicationQuit);
        }

        internal static void Reset()
        {
            foreach (GameObject g in roots.ToArray()) DestroyNow(g);
            roots.Clear(); ticking.Clear(); colliders2D.Clear(); Physics2D.ResetTriggers(); hovered = null; coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); delayedDestroy.Clear();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
