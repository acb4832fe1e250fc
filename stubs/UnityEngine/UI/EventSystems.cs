// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, event system, event data, handler interfaces, EventTrigger).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public partial class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        /// <summary>
        /// Nothing clears current when this system is disabled or destroyed. Unity's EventSystem
        /// removes itself in OnDisable, so current moves to another one.
        /// </summary>
        protected void OnEnable() { current = this; }

        // The UI under the pointer is what the start names (Player.PointerOver), if it is an active UI graphic.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // eventData, including its position, is ignored here. Unity instead casts at
            // eventData.position through every active raycaster and sorts the hits.
            raycastResults.Clear();
            GameObject over = Player.PointerOver;
            if (over && over.activeInHierarchy && over.GetComponent<Graphic>() != null)
                raycastResults.Add(new RaycastResult { gameObject = over });
        }
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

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
