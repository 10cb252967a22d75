// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, BaseEventData/PointerEventData, IPointerClickHandler, EventTrigger
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// Only PointerClick exists here, unlike Unity's many event types, so OnPointerClick calls
    /// every entry without checking its eventID.
    /// </summary>
    public enum EventTriggerType
    {
        PointerClick
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        private readonly List<Entry> m_Triggers = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_Triggers; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (Entry entry in m_Triggers.ToArray())
            {
                entry.callback.Invoke(eventData);
            }
        }
    }
}
