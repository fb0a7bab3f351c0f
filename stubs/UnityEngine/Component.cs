// Stand-in for the Unity engine (a host these machines lack): Component, Behaviour,
// MonoBehaviour and Collider.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();

        internal void DestroySelf()
        {
            if (this is MonoBehaviour mb && mb.m_awoken) SendMessage(this, "OnDestroy");
            m_destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>
    /// The engine finds the messages (Awake, Start, Update, OnDestroy) that a subclass declares,
    /// public or private, and calls them: Awake when added to an active GameObject, Start and
    /// Update through EngineHost.SendUpdate, OnDestroy when destroyed.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
