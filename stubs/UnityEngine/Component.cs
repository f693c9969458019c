// Engine stand-in (not Unity's code): a part of a GameObject, with the look-ups it forwards to it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Component also offers TryGetComponent, BroadcastMessage, SendMessageUpwards and a
    /// SendMessage that takes only a SendMessageOptions; this stub has none of them.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;
        /// <summary>Awake called; OnEnable called without its OnDisable yet; Start called.</summary>
        internal bool m_awoken, m_live, m_started;

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject.transform; } }

        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }

        public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }

        public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }

        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        public T[] GetComponentsInParent<T>() { return m_gameObject.GetComponentsInParent<T>(); }

        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }

        /// <summary>Engine parts that keep state in the world (colliders, bodies) hook in here.</summary>
        internal virtual void OnEngineEnable() { }

        internal virtual void OnEngineDisable() { }
    }
}
