// Stand-in for the Unity engine (a host these machines lack): Object, the base of engine objects.
// A destroyed object compares equal to null and converts to false, as in the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Every object made and not yet destroyed; destroyed ones are dropped when next searched.
        static readonly List<Object> s_live = new List<Object>();
        internal string m_name = "";
        internal bool m_destroyed;

        public Object()
        {
            lock (s_live) s_live.Add(this);
        }

        /// <summary>A component shares its GameObject's name.</summary>
        public string name
        {
            get => this is Component c && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name;
            set { if (this is Component c && (object)c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        static bool IsNull(Object o) => (object)o == null || o.m_destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => base.GetHashCode();

        // Destroy acts at once here; the engine waits for the end of the frame.
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var t = go.transform;
                    t.m_parent?.m_children.Remove(t);
                    go.DestroyTree();
                    break;
                case Component c:
                    c.m_gameObject.m_components.Remove(c);
                    c.DestroySelf();
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        /// <summary>There are no scenes to load, so nothing to keep across them.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Live objects of the type; components and GameObjects only when active.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            lock (s_live)
            {
                s_live.RemoveAll(o => o.m_destroyed);
                foreach (var o in s_live)
                {
                    if (!type.IsInstanceOfType(o)) continue;
                    if (o is Component c && !c.m_gameObject.activeInHierarchy) continue;
                    if (o is GameObject g && !g.activeInHierarchy) continue;
                    found.Add(o);
                }
            }
            var array = Array.CreateInstance(type, found.Count);
            for (var i = 0; i < found.Count; i++) array.SetValue(found[i], i);
            return (Object[])array;
        }

        internal static List<T> Live<T>() where T : Object
        {
            var list = new List<T>();
            lock (s_live)
            {
                s_live.RemoveAll(o => o.m_destroyed);
                foreach (var o in s_live)
                    if (o is T t) list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// A GameObject is cloned with its children and components; a component clones its
        /// GameObject and gives the matching component. Each clone is made new and its
        /// serialized fields (public or [SerializeField]) are copied, references inside the
        /// cloned hierarchy pointing at the clones. Awake then runs on the clones.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            switch (original)
            {
                case GameObject go:
                    return (T)(Object)CloneGameObject(go);
                case Component c:
                    var index = c.m_gameObject.m_components.IndexOf(c);
                    return (T)(Object)CloneGameObject(c.m_gameObject).m_components[index];
                default:
                    var clone = (T)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, clone, null);
                    clone.name = original.name + "(Clone)";
                    SendMessage(clone, "Awake");
                    return clone;
            }
        }

        static GameObject CloneGameObject(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, null, map);
            clone.name = original.name + "(Clone)";
            clone.transform.localPosition = original.transform.position;
            clone.transform.localRotation = original.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            clone.AwakePending();
            return clone;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { layer = original.layer, m_activeSelf = original.m_activeSelf };
            var from = original.transform;
            var t = go.transform;
            map[original] = go;
            map[from] = t;
            t.localPosition = from.localPosition;
            t.localRotation = from.localRotation;
            t.localScale = from.localScale;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            foreach (var c in original.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in from.m_children)
                CloneTree(child.gameObject, t, map);
            return go;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            if (from is Collider col) ((Collider)to).enabled = col.enabled;
            for (var type = from.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    var value = f.GetValue(from);
                    if (value is Object o && map != null && map.TryGetValue(o, out var mapped)) value = mapped;
                    f.SetValue(to, value);
                }
            }
        }

        /// <summary>The engine's rule: public or [SerializeField], and not [NonSerialized], readonly or const.</summary>
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        /// <summary>
        /// Calls the parameterless method of that name declared by the object's own classes,
        /// public or not, as the engine sends its messages (Awake, Start, Update, OnDestroy).
        /// </summary>
        internal static void SendMessage(Object target, string method)
        {
            for (var type = target.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                var m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m == null) continue;
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }
}
