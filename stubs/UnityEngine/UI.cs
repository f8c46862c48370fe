// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): Text,
// Image, Button, Toggle, RectTransform, pointer events. Nothing is drawn: the components keep
// their state, and the host's Click/Press/Release deliver the pointer events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>
        /// A writable field with a fixed 100 by 100 default. Unity's rect is read-only and derived
        /// from anchors and size.
        /// </summary>
        public Rect rect = new Rect(0, 0, 100, 100);
    }
    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action a) => listeners.Add(a);
        public void RemoveListener(Action a) => listeners.Remove(a);
        public void RemoveAllListeners() => listeners.Clear();
        public int listenerCount => listeners.Count;
        public void Invoke() { foreach (var l in listeners.ToList()) Host.Guard(l); }
    }
    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> a) => listeners.Add(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T v) { foreach (var l in listeners.ToList()) Host.Guard(() => l(v)); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        /// <summary>
        /// Does nothing here. Unity's Image resizes its RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { public Vector2 position; }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        void Fire(EventTriggerType t, BaseEventData d) { foreach (var e in triggers.Where(e => e.eventID == t).ToList()) e.callback.Invoke(d); }
        public void OnPointerDown(PointerEventData d) => Fire(EventTriggerType.PointerDown, d);
        public void OnPointerUp(PointerEventData d) => Fire(EventTriggerType.PointerUp, d);
        public void OnPointerClick(PointerEventData d) => Fire(EventTriggerType.PointerClick, d);
    }

    /// <summary>What a touch on a UI object does; the host's Click/Press/Release use it.</summary>
    public static class Pointer
    {
        static bool Reachable(GameObject go) => go != null && go.activeInHierarchy;

        public static void Click(GameObject go)
        {
            if (!Reachable(go)) { Debug.LogWarning("click on an inactive or missing object"); return; }
            var button = go.GetComponent<UI.Button>();
            if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
            var toggle = go.GetComponent<UI.Toggle>();
            if (toggle != null && toggle.enabled && toggle.interactable) toggle.isOn = !toggle.isOn;
            foreach (var h in go.GetComponents<IPointerClickHandler>()) Host.Guard(() => h.OnPointerClick(new PointerEventData()));
        }
        public static void Press(GameObject go)
        {
            if (!Reachable(go)) return;
            foreach (var h in go.GetComponents<IPointerDownHandler>()) Host.Guard(() => h.OnPointerDown(new PointerEventData()));
        }
        public static void Release(GameObject go)
        {
            if (!Reachable(go)) return;
            foreach (var h in go.GetComponents<IPointerUpHandler>()) Host.Guard(() => h.OnPointerUp(new PointerEventData()));
        }
    }
}
