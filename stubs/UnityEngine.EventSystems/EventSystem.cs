// Stand-in for the Unity engine (UnityEngine.EventSystems: UIBehaviour, EventSystem, BaseEventData, PointerEventData): the UI focus and the data handed to UI handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    // The first enabled EventSystem is current; it holds the focused (selected) object.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [System.NonSerialized] GameObject selected;

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
        }
        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        protected virtual void OnEnable() { systems.Add(this); }
        protected virtual void OnDisable() { systems.Remove(this); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
