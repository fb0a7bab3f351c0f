// Stand-in for the Unity engine (a host these machines lack): GameObject, a named holder of
// components that always has a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a list of components with the Transform first, works out whether the object is active
    /// by walking up its parents, and runs Awake on behaviours that have not had it when a
    /// component is added or the object is activated.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_name = name;
            m_components.Add(new Transform { m_gameObject = this });
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => (Transform)m_components[0];
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;

        /// <summary>
        /// In this stub activeInHierarchy is internal, while Unity's is public.
        /// </summary>
        internal bool activeInHierarchy
        {
            get
            {
                var parent = transform.m_parent;
                return m_activeSelf && ((object)parent == null || parent.m_gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Activation only sends Awake here; Unity also sends OnEnable and OnDisable, which this
        /// stub never calls.
        /// </summary>
        public void SetActive(bool value)
        {
            m_activeSelf = value;
            AwakePending();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake runs at once when the GameObject is active, else when it becomes active.</summary>
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            m_components.Add(c);
            AwakePending();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed) return t;
            return default;
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed) results.Add(t);
        }

        /// <summary>This GameObject's components and its descendants', depth first, active ones only.</summary>
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        /// <summary>As above; includeInactive also takes those on inactive GameObjects.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed) list.Add(t);
            foreach (var child in transform.m_children)
                child.m_gameObject.CollectInChildren(list, includeInactive);
        }

        /// <summary>Runs Awake on each behaviour here and below that has not had it, if active.</summary>
        internal void AwakePending()
        {
            if (!activeInHierarchy) return;
            foreach (var c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_awoken && !mb.m_destroyed)
                {
                    mb.m_awoken = true;
                    SendMessage(mb, "Awake");
                }
            }
            foreach (var child in transform.m_children.ToArray())
                child.m_gameObject.AwakePending();
        }

        internal void DestroyTree()
        {
            foreach (var child in transform.m_children.ToArray())
                child.m_gameObject.DestroyTree();
            foreach (var c in m_components.ToArray())
                c.DestroySelf();
            m_destroyed = true;
        }
    }
}
