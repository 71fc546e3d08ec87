// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour, coroutines and the inspector attributes. The lifecycle itself runs
// in Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool isPrefab = Runtime.buildingPrefab > 0;
        [NonSerialized] string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>
        /// This compares references only, so a destroyed object is not Equal to null here; in
        /// Unity, Equals treats a destroyed object like null, as == does.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Only the short type name is shown; Unity prints the full name, as in
        /// UnityEngine.Transform.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        internal Object ShallowCopy() { var c = (Object)MemberwiseClone(); c.isPrefab = Runtime.buildingPrefab > 0; return c; }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);

        /// <summary>Destroys at the end of the frame, or once t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) { if (obj) Runtime.pendingDestroys.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Runtime.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of a child object is kept here; Unity only warns and keeps nothing when the
            // target is not a root object.
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Runtime.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true, keepOnLoad;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Runtime.Register(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Runtime.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) && components.Count > 0 && type != typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            c.isPrefab = isPrefab;
            if (c is Transform && components.Count > 0)
            {
                // A RectTransform takes the place of the plain Transform.
                var old = transform;
                ((Transform)c).CopyFrom(old);
                components[0] = c;
                foreach (var child in old.children) child.parentTransform = (Transform)c;
                if (old.parent != null) old.parent.children[old.parent.children.IndexOf(old)] = (Transform)c;
                old.destroyed = true;
            }
            else components.Add(c);
            Runtime.Added(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Walk().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent<T>() is T c && c != null) return c;
            return default;
        }

        /// <summary>Calls the named method on every script of this object, private ones included.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            if (!Runtime.Send(this, methodName, value, false))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Only whole names match; Unity also reads a name containing a slash as a path down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Runtime.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        [NonSerialized] internal bool awoken, isOn, started;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (go != null && !destroyed) Runtime.Refresh(go); }
        }
        internal virtual void EngineEnable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        [NonSerialized] internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        [NonSerialized] internal Behaviour owner;
        [NonSerialized] internal bool done;
        [NonSerialized] internal object waitingFor;
        [NonSerialized] internal int waitFrame;
        [NonSerialized] internal float resumeAt;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
}
