// Stand-in for the game engine's UI and event types (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, and Canvas and CanvasGroup): graphics hold their values, a button
// raises its onClick, events call their listeners, an event trigger passes pointer events on to its
// entries. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Image image;
        public bool IsInteractable() => interactable && enabled && GetComponentsInParent().All(g => g.interactable);
        IEnumerable<CanvasGroup> GetComponentsInParent()
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) yield return g;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer event counts as a click in this stub, since PointerEventData carries no
        /// button, whereas Unity's Button ignores clicks that are not from the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (gameObject.activeInHierarchy && IsInteractable()) onClick.Invoke();
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public RectTransform viewport;

        /// <summary>0 shows the content's left edge in the viewport, 1 its right edge.</summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                float range = content.rect.width - viewport.rect.width;
                return range <= 0 ? 0 : Mathf.Clamp01((viewport.rect.xMin - content.anchoredPosition.x - content.rect.xMin) / range);
            }
            set
            {
                float range = Mathf.Max(0, content.rect.width - viewport.rect.width);
                content.anchoredPosition = new Vector2(viewport.rect.xMin - content.rect.xMin - value * range, content.anchoredPosition.y);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A call set up in the scene: a method by name on a target, with fixed arguments.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;

        internal void Invoke(object[] dynamicArgs)
        {
            if (!target) return;
            var args = arguments.Length > 0 ? arguments : dynamicArgs;
            var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) { Debug.LogError("Missing method " + methodName + " on " + target); return; }
            try { m.Invoke(target, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

        /// <summary>The scene's part: calls the public method of that name on target when raised.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] arguments) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });

        /// <summary>Removes the listeners added at run time; the scene's own calls stay.</summary>
        public void RemoveAllListeners() => listeners.Clear();

        protected void Raise(object[] args)
        {
            foreach (var call in persistentCalls.ToArray()) call.Invoke(args);
            foreach (var l in listeners.ToArray()) l.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => Raise(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => Raise(new object[] { arg0 });
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public enum EventTriggerType { PointerDown, PointerUp, Drag, BeginDrag, EndDrag }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers;

        void Execute(EventTriggerType id, BaseEventData data)
        {
            if (triggers == null) return;
            foreach (var e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(data);
        }
        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        /// <summary>
        /// This stub has no OnEndDrag, so entries of type EndDrag are never raised, unlike Unity's
        /// EventTrigger, which raises them when a drag ends.
        /// </summary>
        public void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
    }
}
