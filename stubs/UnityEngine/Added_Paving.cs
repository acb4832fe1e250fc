// Stand-in additions for Unity's EventTrigger and the RectTransform that UI graphics require (paving templates, combinations, DIY alignment).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic { }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { Drag, BeginDrag, EndDrag }

    public partial class EventTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public partial class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public partial class Entry
        {
            public EventTriggerType eventID = EventTriggerType.Drag;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers)
                if (e.eventID == id) e.callback.Invoke(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }
}
