// Stand-in for the Unity engine: the player loop (life cycle by name, coroutines, Invoke, destroy queue), scene loading,
// Instantiate's hierarchy clone, and EngineHost, the API the host program drives the engine with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 0.02f;
        public static event Action Resetting;
        public static Action<string> Output;
        public static bool LogToOutput;
        public static List<string> Errors = new List<string>();
        public static string PrefsFile { get => PlayerPrefs.file; set { PlayerPrefs.file = value; PlayerPrefs.loaded = false; } }
        public static bool QuitRequested => Engine.quit;

        public static void Reset() { Engine.Reset(); Resetting?.Invoke(); }
        public static void RegisterScene(string name, int buildIndex, Action build) => Engine.RegisterScene(name, buildIndex, build);
        public static GameObject RegisterPrefab(string resourcesPath, Func<GameObject> build) => Engine.RegisterPrefab(resourcesPath, build);
        public static void Step() => Engine.Step();
        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FrameTime);
            if (n < 1 && seconds > 0) n = 1;
            for (int i = 0; i < n && !Engine.quit; i++) Engine.Step();
        }
        public static void PressKey(KeyCode key) => Input.pending.Add(key);
        public static List<GameObject> SceneRoots() => new List<GameObject>(Engine.roots);
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Inv> invokes = new List<Inv>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly Stack<List<GameObject>> captures = new Stack<List<GameObject>>();
        internal static int suspend;
        internal static bool quit;
        static bool inEndOfFrame;
        internal static Scene active = new Scene("", -1);
        static SceneEntry pendingScene;

        class Inv { public MonoBehaviour mb; public string name; public double time; public bool dead; }
        class SceneEntry { public string name; public int index; public Action build; }
        class PrefabEntry { public Func<GameObject> build; public GameObject asset; }
        static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        static readonly Dictionary<string, PrefabEntry> prefabs = new Dictionary<string, PrefabEntry>();

        // ---- registration, reset ----
        internal static void Register(GameObject g) { roots.Add(g); if (captures.Count > 0) captures.Peek().Add(g); }

        internal static void Reset()
        {
            foreach (var r in roots.ToArray()) Kill(r);
            foreach (var p in prefabs.Values) if (!(p.asset is null)) Kill(p.asset);
            roots.Clear(); all.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); captures.Clear();
            suspend = 0; quit = false; inEndOfFrame = false; pendingScene = null; active = new Scene("", -1);
            Time.Reset(); Random.InitState(Random.DefaultSeed); PlayerPrefs.Reset(); Input.pending.Clear(); Input.now.Clear();
            EngineHost.Errors.Clear(); Application.ClearHandlers(); Object.ResetIds();
        }
        static void Kill(GameObject g)
        {
            foreach (var x in Tree(g, false)) { foreach (var c in x.comps) c.destroyed = true; x.destroyed = true; }
        }

        internal static void RegisterScene(string name, int index, Action build)
        {
            scenes.RemoveAll(s => s.name == name || s.index == index);
            scenes.Add(new SceneEntry { name = name, index = index, build = build });
        }
        static SceneEntry FindScene(object key)
        {
            if (key is int i) return scenes.Find(s => s.index == i);
            var n = (string)key;
            // Only a registered name matches, first exactly and then ignoring case, while Unity's
            // LoadScene also accepts a scene's path.
            return scenes.Find(s => s.name == n) ?? scenes.Find(s => string.Equals(s.name, n, StringComparison.OrdinalIgnoreCase));
        }
        internal static void RequestScene(object key)
        {
            var e = FindScene(key);
            if (e == null) Debug.LogError("Scene '" + key + "' couldn't be loaded because it has not been added to the build settings.");
            else pendingScene = e;
        }

        internal static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            var p = new PrefabEntry { build = build, asset = BuildAsset(build) };
            prefabs[path] = p;
            return p.asset;
        }
        static GameObject BuildAsset(Func<GameObject> build)
        {
            var list = new List<GameObject>();
            captures.Push(list); suspend++;
            GameObject g = null;
            try { g = build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { suspend--; captures.Pop(); }
            foreach (var x in list) { x.isAsset = true; roots.Remove(x); }
            return g;
        }
        internal static Object LoadPrefab(string path)
        {
            if (path == null) return null;
            if (!prefabs.TryGetValue(path, out var p))
                foreach (var kv in prefabs) if (string.Equals(kv.Key, path, StringComparison.OrdinalIgnoreCase)) { p = kv.Value; break; }
            if (p == null) return null;
            if (Object.IsNull(p.asset)) p.asset = BuildAsset(p.build);
            return p.asset;
        }

        // ---- the frame ----
        internal static void Step()
        {
            Time.Advance();
            Input.now.Clear(); Input.now.UnionWith(Input.pending); Input.pending.Clear();
            if (pendingScene != null) LoadPending();
            RunStarts();
            // One FixedUpdate pass and one physics step run per Step whatever the frame time,
            // while Unity runs as many fixed steps as the elapsed time calls for, which can be
            // none or several in one frame.
            CallAll(FIXED);
            Physics.Simulate();
            CallAll(UPDATE);
            RunCoroutines(false);
            RunInvokes();
            CallAll(LATE);
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            ProcessDoomed();
            Input.now.Clear();
            all.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        static void LoadPending()
        {
            var e = pendingScene; pendingScene = null;
            foreach (var r in roots.ToArray()) if (!r.dontDestroy) DestroyNow(r);
            active = new Scene(e.name, e.index);
            suspend++;
            try { e.build?.Invoke(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { suspend--; }
            foreach (var r in roots.ToArray()) WakeTree(r);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var c in all.ToArray())
                {
                    if (c.started || !c.awoken || c.destroyed || !c.IsOn || !c.go.activeInHierarchy) continue;
                    c.started = true; any = true;
                    if (Call(c, START) is IEnumerator en && c is MonoBehaviour mb) StartCoroutine(mb, en);
                }
                if (!any) break;
            }
        }

        static void CallAll(int cb)
        {
            foreach (var c in all.ToArray())
            {
                var m = Cbs(c.GetType())[cb];
                if (m == null || !c.started || c.destroyed || !c.IsOn || !c.go.activeInHierarchy) continue;
                InvokeMethod(c, m, null);
            }
        }

        // ---- life cycle ----
        const int AWAKE = 0, ONENABLE = 1, START = 2, FIXED = 3, UPDATE = 4, LATE = 5, ONDISABLE = 6, ONDESTROY = 7;
        static readonly string[] cbNames = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> cbCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string), List<MethodInfo>> mCache = new Dictionary<(Type, string), List<MethodInfo>>();

        static MethodInfo[] Cbs(Type t)
        {
            if (!cbCache.TryGetValue(t, out var a))
            {
                a = new MethodInfo[cbNames.Length];
                for (int i = 0; i < a.Length; i++) a[i] = Method(t, cbNames[i], 0);
                cbCache[t] = a;
            }
            return a;
        }
        // instance methods of that name, public or private, most derived class first
        internal static List<MethodInfo> Methods(Type t, string name)
        {
            if (!mCache.TryGetValue((t, name), out var l))
            {
                l = new List<MethodInfo>();
                for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                    foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition) l.Add(m);
                mCache[(t, name)] = l;
            }
            return l;
        }
        internal static MethodInfo Method(Type t, string name, int nParams) => Methods(t, name).Find(m => m.GetParameters().Length == nParams);

        internal static object InvokeMethod(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }
        static object Call(Component c, int cb) { var m = Cbs(c.GetType())[cb]; return m == null ? null : InvokeMethod(c, m, null); }

        internal static void ComponentAdded(Component c)
        {
            all.Add(c);
            if (suspend == 0 && c.go.activeInHierarchy) Wake(c);
        }
        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Call(c, AWAKE); }
            if (!c.destroyed && c.IsOn && !c.enableCalled && c.go.activeInHierarchy) { c.enableCalled = true; Call(c, ONENABLE); }
        }
        internal static void WakeTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.comps.ToArray()) { if (!g.activeInHierarchy) return; Wake(c); }
            foreach (var k in g.tr.kids.ToArray()) WakeTree(k.go);
        }
        static void SleepTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (c.enableCalled) { c.enableCalled = false; Call(c, ONDISABLE); }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var k in g.tr.kids.ToArray()) SleepTree(k.go);
        }
        internal static void ActivationChanged(GameObject g, bool nowActive)
        {
            if (!nowActive) SleepTree(g);
            else if (suspend == 0) WakeTree(g);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabledFlag)
            {
                if (suspend == 0 && b.awoken && !b.enableCalled && !(b.go is null) && b.go.activeInHierarchy) { b.enableCalled = true; Call(b, ONENABLE); }
            }
            else if (b.enableCalled) { b.enableCalled = false; Call(b, ONDISABLE); }
        }

        // ---- hierarchy walks ----
        internal static List<GameObject> Tree(GameObject g, bool activeOnly) { var r = new List<GameObject>(); AddTree(g, activeOnly, r, true); return r; }
        static void AddTree(GameObject g, bool act, List<GameObject> r, bool first)
        {
            if (act && (first ? !g.activeInHierarchy : !g.selfActive)) return;
            r.Add(g);
            foreach (var k in g.tr.kids) AddTree(k.go, act, r, false);
        }
        internal static List<GameObject> ActiveObjects()
        {
            var r = new List<GameObject>();
            foreach (var g in roots) AddTree(g, true, r, true);
            return r;
        }

        // ---- messages ----
        internal static void Send(GameObject g, string name, object arg, bool hasArg, SendMessageOptions opt, bool broadcast)
        {
            if (!g.activeInHierarchy) return;
            bool found = false;
            foreach (var x in broadcast ? Tree(g, true) : new List<GameObject> { g })
                foreach (var c in x.comps.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = hasArg ? Method(c.GetType(), name, 1) ?? Method(c.GetType(), name, 0) : Method(c.GetType(), name, 0) ?? Method(c.GetType(), name, 1);
                    if (m == null) continue;
                    found = true;
                    var ps = m.GetParameters();
                    object[] args = null;
                    // When no argument is sent, a one-parameter receiver gets its parameter type's
                    // default here (0, false or null), while Unity fails that call with an error
                    // instead.
                    if (ps.Length == 1) args = new[] { hasArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                    InvokeMethod(c, m, args);
                }
            if (!found && opt == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (e == null) return null;
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            return Launch(mb, e);
        }
        static Coroutine Launch(MonoBehaviour mb, IEnumerator e)
        {
            var co = new Coroutine { routine = e, owner = mb };
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void Advance(Coroutine co)
        {
            if (co.done) return;
            if (Object.IsNull(co.owner)) { co.done = true; return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (co.done) return;
            if (!more)
            {
                co.done = true;
                foreach (var w in coroutines.ToArray()) if (w.waitFor == co && !w.done) { w.waitFor = null; Advance(w); }
                return;
            }
            co.readyFrame = Time.frameCount + 1; co.wakeTime = -1f; co.endOfFrame = false; co.waitFor = null;
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.wakeTime = (float)(Time.t + w.seconds); break;
                case WaitForEndOfFrame _: co.endOfFrame = true; if (!inEndOfFrame) co.readyFrame = Time.frameCount; break;
                case Coroutine c: if (!c.done) co.waitFor = c; break;
                case IEnumerator inner: var child = Launch(co.owner, inner); if (!child.done) co.waitFor = child; break;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.waitFor != null || co.endOfFrame != endOfFrame || Time.frameCount < co.readyFrame) continue;
                if (co.wakeTime >= 0 && Time.t + 1e-4 < co.wakeTime) continue;
                if (Object.IsNull(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                Advance(co);
            }
        }
        internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in coroutines) if (ReferenceEquals(c.owner, mb)) c.done = true; }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float delay) =>
            invokes.Add(new Inv { mb = mb, name = name, time = Time.t + delay });
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead) continue;
                if (i.mb.destroyed) { i.dead = true; continue; }
                if (Time.t + 1e-4 < i.time) continue;
                i.dead = true;
                var m = Method(i.mb.GetType(), i.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
                else InvokeMethod(i.mb, m, null);
            }
            invokes.RemoveAll(i => i.dead);
        }
        static void CancelInvokes(MonoBehaviour mb) { foreach (var i in invokes) if (ReferenceEquals(i.mb, mb)) i.dead = true; }

        // ---- destroy ----
        internal static void QueueDestroy(Object o, float t) { if (!Object.IsNull(o)) doomed.Add(new KeyValuePair<Object, double>(o, Time.t + t)); }
        static void ProcessDoomed()
        {
            if (doomed.Count == 0) return;
            double now = Time.t + 1e-4;
            var due = doomed.FindAll(d => d.Value <= now);
            doomed.RemoveAll(d => d.Value <= now);
            foreach (var d in due) DestroyNow(d.Key);
        }
        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject g) DestroyGo(g);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c.enableCalled) { c.enableCalled = false; Call(c, ONDISABLE); }
                if (c.awoken) Call(c, ONDESTROY);
                c.destroyed = true;
                c.go.comps.Remove(c);
                if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvokes(mb); }
            }
            else o.destroyed = true;
        }
        static void DestroyGo(GameObject g)
        {
            var tree = Tree(g, false);
            foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (c.enableCalled) { c.enableCalled = false; Call(c, ONDISABLE); }
            foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (c.awoken && !c.destroyed) Call(c, ONDESTROY);
            foreach (var x in tree)
            {
                foreach (var c in x.comps) { c.destroyed = true; if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvokes(mb); } }
                x.destroyed = true;
            }
            if (g.tr.parentTr is null) roots.Remove(g); else g.tr.parentTr.kids.Remove(g.tr);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            suspend++;
            try
            {
                clone = CloneGo(src, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                clone.name = src.name + "(Clone)";
                if (!(src.tr.parentTr is null)) { clone.tr.lp = src.tr.position; clone.tr.lr = src.tr.rotation; }
                if (setPose) { clone.tr.lp = pos; clone.tr.lr = rot; }
            }
            finally { suspend--; }
            if (suspend == 0) WakeTree(clone);
            return (Object)map[original];
        }
        static GameObject CloneGo(GameObject s, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(s.name);
            if (s.tr.GetType() != typeof(Transform)) g.AddComponent(s.tr.GetType());
            map[s] = g; map[s.tr] = g.tr;
            g.tag = s.tag; g.layer = s.layer; g.selfActive = s.selfActive;
            g.tr.lp = s.tr.lp; g.tr.lr = s.tr.lr; g.tr.ls = s.tr.ls;
            pairs.Add(new KeyValuePair<Component, Component>(s.tr, g.tr));
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n); all.Add(n);
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (var k in s.tr.kids)
            {
                var kc = CloneGo(k.go, map, pairs);
                roots.Remove(kc);
                kc.tr.parentTr = g.tr; g.tr.kids.Add(kc.tr);
            }
            return g;
        }
        static bool EngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Every instance field, private ones included, is copied unless it is marked
        /// NonSerialized, and dictionaries are copied too, while Unity's Instantiate carries over
        /// only serialized fields, so private unmarked fields and dictionaries keep their values
        /// here but not in Unity.
        /// </summary>
        static void CopyFields(object s, object d, Dictionary<object, object> map)
        {
            for (var t = s.GetType(); !EngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(FieldFlags)) if (!f.IsNotSerialized) f.SetValue(d, CopyValue(f.GetValue(s), map, 0));
        }
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Type || v is MemberInfo) return v;
            if (map.TryGetValue(v, out var seen)) return seen;
            // Delegates aimed at objects inside the cloned tree are re-aimed at the matching
            // clones, while Unity does not serialize plain C# delegates, so its clones do not get
            // them.
            if (v is Delegate d) return RemapDelegate(d, map);
            if (depth > 8) return v;
            if (v is Array a)
            {
                var na = (Array)a.Clone(); map[v] = na;
                if (!t.GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t); map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[e.Key] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            if (t.Namespace == "System.Collections.Generic") { try { var n = Activator.CreateInstance(t, v); map[v] = n; return n; } catch { return v; } }
            if (DeepCopied(t))
            {
                var n = memberwiseClone.Invoke(v, null); map[v] = n;
                for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                    foreach (var f in k.GetFields(FieldFlags)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
        // serializable own classes (Unity serializes them by value) and UnityEvents are copied deeply
        static bool DeepCopied(Type t)
        {
            if (!t.IsClass || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
            if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            for (var k = t; k != null; k = k.BaseType) if (k.Namespace == "UnityEngine.Events") return true;
            return false;
        }
        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate r = null;
            foreach (var x in d.GetInvocationList())
            {
                var nx = x;
                if (x.Target is Object o && map.TryGetValue(o, out var nt))
                    try { nx = Delegate.CreateDelegate(x.GetType(), nt, x.Method); } catch { }
                r = Delegate.Combine(r, nx);
            }
            return r;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        readonly int index;
        internal Scene(string name, int buildIndex) { sceneName = name; index = buildIndex; }
        public string name => sceneName ?? "";
        public int buildIndex => sceneName == null ? -1 : index;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.active;
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}
