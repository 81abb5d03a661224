// Stand-in for the engine's UnityEvent/UnityAction and the EventSystems pointer events: plain listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listener list; Invoke runs over a copy so listeners may remove themselves.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    using System;
    using UnityEngine.Events;

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    /// <summary>
    /// This stub has only four pointer events; Unity's EventTriggerType and EventTrigger also
    /// handle drag, drop, scroll, select, submit and cancel events.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp }

    /// <summary>Runs the callbacks of the entries matching each pointer event it is handed.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [NonSerialized] public List<Entry> triggers = new List<Entry>();

        private void Run(EventTriggerType type, BaseEventData data)
        {
            foreach (var e in triggers.ToArray())
            {
                if (e.eventID == type) e.callback.Invoke(data);
            }
        }

        public void OnPointerEnter(PointerEventData data) { Run(EventTriggerType.PointerEnter, data); }
        public void OnPointerExit(PointerEventData data) { Run(EventTriggerType.PointerExit, data); }
        public void OnPointerDown(PointerEventData data) { Run(EventTriggerType.PointerDown, data); }
        public void OnPointerUp(PointerEventData data) { Run(EventTriggerType.PointerUp, data); }
    }
}
