// Stand-in for the game engine's player loop (UnityEngine): the object lifecycle (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), messages by name, coroutines,
// pending destroys and scene loads. The host drives it through Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static int buildingPrefab;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
        static readonly List<GameObject> deferred = new List<GameObject>();
        static int deferDepth;
        internal static string pendingLoad;
        internal static AsyncOperation pendingAsync;
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string loadedLevel = "";
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            foreach (var g in objects.ToArray()) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroys.Clear();
            pendingStarts.Clear(); deferred.Clear(); deferDepth = 0; buildingPrefab = 0;
            pendingLoad = null; pendingAsync = null; loadedLevel = ""; frame = 0;
        }

        internal static IEnumerable<GameObject> SceneObjects() =>
            objects.Where(g => !g.destroyed && !g.isPrefab && g.transform.parent == null).SelectMany(g => g.transform.Walk()).Select(t => t.gameObject);

        internal static void Register(GameObject g)
        {
            objects.Add(g);
            if (deferDepth > 0) deferred.Add(g);
        }

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b)) return;
            behaviours.Add(b);
            if (deferDepth == 0) Refresh(c.gameObject, false);
            else if (!deferred.Contains(c.gameObject)) deferred.Add(c.gameObject);
        }

        internal static void Reparented(GameObject g) { if (deferDepth == 0) Refresh(g); }

        /// <summary>Objects made meanwhile get Awake and OnEnable only once the whole batch exists.</summary>
        internal static void Defer(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                if (--deferDepth == 0)
                {
                    var batch = deferred.ToArray();
                    deferred.Clear();
                    foreach (var g in batch) Refresh(g, false);
                }
            }
        }

        /// <summary>Brings the lifecycle of an object and its children in line with their active state.</summary>
        internal static void Refresh(GameObject g, bool children = true)
        {
            if (g.isPrefab || deferDepth > 0) return;
            var list = children ? g.transform.Walk().Select(t => t.gameObject).ToArray() : new[] { g };
            foreach (var o in list)
            {
                if (o.destroyed) continue;
                bool active = o.activeInHierarchy;
                foreach (var b in o.components.OfType<Behaviour>().ToArray())
                {
                    if (b.destroyed) continue;
                    if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
                    bool on = active && b.enabled && !b.destroyed;
                    if (on && !b.isOn)
                    {
                        b.isOn = true;
                        if (!b.started) pendingStarts.Add(b);
                        Call(b, "OnEnable");
                        b.EngineEnable();
                    }
                    else if (!on && b.isOn)
                    {
                        b.isOn = false;
                        Call(b, "OnDisable");
                    }
                    if (!active) StopCoroutines(b);
                }
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static bool Call(Behaviour b, string name, object arg = null)
        {
            if (!(b is MonoBehaviour)) return false;
            var m = Method(b.GetType(), name);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        internal static bool Send(GameObject g, string name, object arg, bool enabledOnly)
        {
            bool any = false;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                if (!b.destroyed && (!enabledOnly || b.isOn)) any |= Call(b, name, arg);
            return any;
        }

        static void Each(string name, bool needStarted = true)
        {
            foreach (var b in behaviours.ToArray())
                if (b.isOn && !b.destroyed && (b.started || !needStarted) && Method(b.GetType(), name) != null) Call(b, name);
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (var b in batch)
                    if (!b.destroyed && b.isOn && !b.started && !Dying(b)) { b.started = true; Call(b, "Start"); }
            }
        }

        /// <summary>An object destroyed before its first frame gets no Start.</summary>
        static bool Dying(Behaviour b) =>
            pendingDestroys.Any(d => d.time <= Time.time && (d.obj == (Object)b || d.obj == (Object)b.gameObject));

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(Behaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.waitingFor = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitingFor = y;
                c.waitFrame = frame;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) return false;
            switch (c.waitingFor)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= c.resumeAt;
                case Coroutine other: return !endOfFrame && other.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && c.waitFrame < frame;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (Ready(c, endOfFrame)) Step(c);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        // ---- destroying ----
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var t in g.transform.Walk().Reverse().ToArray())
                {
                    foreach (var c in t.gameObject.components.ToArray()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                var p = g.transform.parentTransform;
                if (p != null) p.children.Remove(g.transform);
                g.transform.parentTransform = null;
            }
            else if (obj is Component c)
            {
                // A Transform is left in place here without any message. Unity instead logs an
                // error that a GameObject's Transform can't be destroyed, and says to destroy the
                // GameObject instead.
                if (c is Transform) return;
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.isOn) { b.isOn = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                StopCoroutines(b);
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;
            Time.frameDeltaTime = dt * Time.timeScale;
            Time.time += Time.frameDeltaTime;
            Input.BeginFrame();
            RunStarts();
            Time.fixedAccumulator += Time.frameDeltaTime;
            // Unity caps a frame's deltaTime at Time.maximumDeltaTime and runs fixed steps for at
            // most that much time per frame. Nothing caps dt here: with fixedDeltaTime 0.02 and
            // timeScale 1, a frame with dt 1 runs about 50 FixedUpdate and physics steps before
            // Update.
            while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Each("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Input.SendMouseEvents();
            RunStarts();
            Each("Update");
            ResumeCoroutines(false);
            Each("LateUpdate");
            ResumeCoroutines(true);
            foreach (var d in pendingDestroys.ToArray())
                if (d.time <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
            var op = pendingAsync != null && pendingAsync.Advance() ? pendingAsync : null;
            if (op != null) { pendingLoad = op.scene; pendingAsync = null; }
            if (pendingLoad != null)
            {
                var name = pendingLoad;
                pendingLoad = null;
                LoadNow(name);
            }
            if (op != null) op.Finish();
        }

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var g in objects.Where(o => !o.isPrefab && o.transform.parent == null && !o.keepOnLoad).ToArray())
                DestroyNow(g);
            pendingDestroys.RemoveAll(d => d.obj.destroyed);
            loadedLevel = name;
            Defer(build);
        }
    }

    /// <summary>Instantiate: clones a hierarchy, copying serialised fields and pointing references into it at the clones.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original is Material m ? new Material(m) : original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = null;
            Runtime.Defer(() =>
            {
                clone = Make(srcGo.transform, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
                clone.name = srcGo.name + "(Clone)";
                var t = clone.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldStays) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
                }
                else
                {
                    t.position = pos ?? srcGo.transform.position;
                    t.rotation = rot ?? srcGo.transform.rotation;
                }
            });
            return map[original];
        }

        static GameObject Make(Transform src, Dictionary<object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.gameObject.tag, layer = src.gameObject.layer };
            g.activeSelfValue = src.gameObject.activeSelf;
            map[src.gameObject] = g;
            foreach (var c in src.gameObject.components)
                map[c] = c is Transform && !(c is RectTransform) ? g.transform : g.AddComponent(c.GetType());
            foreach (var child in src.children)
            {
                var cg = Make(child, map);
                cg.transform.parentTransform = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Non-public fields of script types are never copied here, even with
                    // [SerializeField]; Unity does copy those on Instantiate. The clone keeps what
                    // its constructor and field initialisers gave. Types from the assembly of
                    // Object are exempt, so their private fields are copied.
                    if (!engine && !f.IsPublic) continue;
                    if (f.IsInitOnly) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
        }

        static object CloneValue(object v, Dictionary<object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list) l.Add(CloneValue(e, map));
                    return l;
                // Unity's serialiser skips Dictionary fields, so a clone there gets its dictionary
                // from the field initialiser. Here the entries are copied: keys are reused as they
                // are, and each value goes through CloneValue.
                case IDictionary dict when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>):
                    var d = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in dict) d[e.Key] = CloneValue(e.Value, map);
                    return d;
            }
            var type = v.GetType();
            // Unity does not serialise fields whose class lacks [Serializable], so its clone gets
            // the field initialiser's value. Here the clone and the original share the same
            // instance.
            if (type.IsValueType || !type.IsSerializable || type.Assembly == typeof(object).Assembly) return v;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
