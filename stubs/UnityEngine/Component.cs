// Stand-in for the Unity engine (UnityEngine.Component, UnityEngine.Behaviour, SendMessageOptions): parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken;       // Awake was called
        [NonSerialized] internal bool m_EnableCalled; // OnEnable was called and OnDisable not since
        [NonSerialized] internal bool m_Started;      // Start was called
        [NonSerialized] internal bool m_Destroying;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        internal override string GetName() { return m_GameObject == null ? m_Name : m_GameObject.name; }
        internal override void SetName(string value) { if (m_GameObject == null) m_Name = value; else m_GameObject.name = value; }

        // Whether the component wants to run (a Behaviour's enabled flag; other components always).
        internal virtual bool WantsEnabled { get { return true; } }
        // Called once a frame (after coroutines and Invoke, before LateUpdate) while live, active and enabled.
        internal virtual void EngineUpdate() { }
        // Called each fixed step after the MonoBehaviour FixedUpdates while live, active and enabled.
        internal virtual void EngineFixedUpdate() { }
        // Called when the component starts (true) or stops (false) running: enabled, on a live active object.
        internal virtual void EngineEnableChanged(bool running) { }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) Engine.Refresh(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
        internal override bool WantsEnabled { get { return m_Enabled; } }
    }
}
