// Stand-in for the Unity engine (a host these machines lack): Transform. Local values are
// stored; world values are worked out through the parent chain.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get => localRotation.ToEuler();
            set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 position
        {
            get => (object)m_parent == null ? localPosition : m_parent.ToWorld(localPosition);
            set => localPosition = (object)m_parent == null ? value : m_parent.ToLocal(value);
        }

        public Quaternion rotation
        {
            get => (object)m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value);
        }

        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        /// <summary>Finds a descendant by a path of child names separated by '/'.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_children.Find(c => c.name == part);
                if ((object)t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>With worldPositionStays the world pose is kept, else the local values are.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            if (!ReferenceEquals(p, m_parent))
            {
                m_parent?.m_children.Remove(this);
                m_parent = p;
                p?.m_children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = (object)p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            m_gameObject.AwakePending();
        }

        /// <summary>
        /// lossyScale is private here, unlike Unity's public read-only property, and is just the
        /// product of the local scales up the parent chain.
        /// </summary>
        Vector3 lossyScale
        {
            get
            {
                var s = localScale;
                if ((object)m_parent == null) return s;
                var ps = m_parent.lossyScale;
                return new Vector3(ps.x * s.x, ps.y * s.y, ps.z * s.z);
            }
        }

        Vector3 ToWorld(Vector3 p)
        {
            var s = localScale;
            var q = localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + localPosition;
            return (object)m_parent == null ? q : m_parent.ToWorld(q);
        }

        Vector3 ToLocal(Vector3 p)
        {
            var q = (object)m_parent == null ? p : m_parent.ToLocal(p);
            q = Quaternion.Inverse(localRotation) * (q - localPosition);
            var s = localScale;
            return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
        }
    }
}
