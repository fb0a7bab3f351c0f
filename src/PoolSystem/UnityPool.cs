/*
 * Unity pools. UnityComponentPool<T> recycles components added to its own GameObject and enables
 * or disables them. UnityPool instantiates prefab copies, each with a UnityPoolItem that activates
 * the object, gives it a new Guid on every spawn, and reparents it under PoolTransform on despawn.
 * Placement for a spawn is stored in a field around base.Spawn and applied in OnSpawnObj.
 * UnityPoolItemRef copies the Guid, so a reference to an object that was since recycled reads as
 * invalid.
 */
namespace Utility.PoolSystem
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using UnityEngine;

    [PublicAPI]
    public class UnityComponentPool<T> : MonoBehaviour where T : Component
    {
        /// <summary>
        /// Built in Awake, so Spawn and Despawn need Awake to have run first.
        /// </summary>
        private Pool m_pool;

        private void Awake()
        {
            m_pool = new Pool(this);
        }

        private class Pool : BasePool
        {
            /// <summary>
            /// Link back to the owning component so its overridable hooks can be called.
            /// </summary>
            private readonly UnityComponentPool<T> m_pool;
            private readonly GameObject m_go;

            public Pool(UnityComponentPool<T> pool)
            {
                m_pool = pool;
                m_go = pool.gameObject;
            }

            protected override object CreateObj()
            {
                // Every pooled component lives on the pool's own GameObject; one more is added
                // each time no idle one is left.
                return m_go.AddComponent<T>();
            }

            protected override void OnSpawnObj(object obj, PoolEventContext context)
            {
                base.OnSpawnObj(obj, context);
                m_pool.OnSpawnComponent((T)obj);
            }

            protected override void OnDespawnObj(object obj, PoolEventContext context)
            {
                base.OnDespawnObj(obj, context);
                m_pool.OnDespawnComponent((T)obj);
            }

            public new T Spawn()
            {
                return (T)base.Spawn(null);
            }

            public void Despawn(T component)
            {
                // Components from any other GameObject are refused with an exception.
                if (component.gameObject != m_go) throw new Exception("Cannot despawn component from other gameObject");
                base.Despawn(component);
            }
        }

        protected virtual void OnSpawnComponent(T component)
        {
            // Collider is not a Behaviour in Unity, so it needs its own case. Other component
            // types are handed out with no change.
            switch (component)
            {
                case Behaviour behaviour:
                    behaviour.enabled = true;
                    break;
                case Collider collider:
                    collider.enabled = true;
                    break;
            }
        }

        protected virtual void OnDespawnComponent(T component)
        {
            switch (component)
            {
                case Behaviour behaviour:
                    behaviour.enabled = false;
                    break;
                case Collider collider:
                    collider.enabled = false;
                    break;
            }
        }

        public T Spawn()
        {
            return m_pool.Spawn();
        }

        public void Despawn(T component)
        {
            m_pool.Despawn(component);
        }
    }

    [PublicAPI]
    public class UnityPool : BasePool
    {
        public GameObject Prefab { get; private set; }
        public Transform PoolTransform { get; private set; }

        public UnityPool(GameObject prefab, Transform poolTransform)
        {
            Prefab = prefab;
            PoolTransform = poolTransform;
        }


        public UnityPoolItem Spawn(UnityPoolItemSpawnParam spawnParam, object parameters = null)
        {
            // The field carries placement into OnSpawnObj, whose signature has no room for it. It
            // is reset afterwards so a later spawn cannot reuse stale values.
            curSpawnParam = spawnParam;
            var obj = base.Spawn(parameters);
            curSpawnParam = default;
            return (UnityPoolItem)obj;
        }

        public UnityPoolItem Spawn(UnityPoolItemSpawnParam spawnParam, params object[] parameters)
        {
            // The cast is needed: passed as object[], the call would pick this same params
            // overload again and recurse endlessly.
            return Spawn(spawnParam, (object)parameters);
        }

        public UnityPoolItem Spawn(object parameters = null)
        {
            // Default placement: no parent, origin, identity rotation, unit scale.
            return Spawn(UnityPoolItemSpawnParam.Default(), parameters);
        }

        public UnityPoolItem Spawn(params object[] parameters)
        {
            return Spawn(UnityPoolItemSpawnParam.Default(), (object)parameters);
        }


        public void Despawn(UnityPoolItem item)
        {
            base.Despawn(item);
        }

        public void Despawn(GameObject go)
        {
            var item = go.GetComponent<UnityPoolItem>();
            if (!item) Debug.LogError("this is not a pooled item");
            // With no UnityPoolItem, item is null and BasePool.Despawn returns false for null, so
            // only the error log results.
            Despawn(item);
        }

        public void Despawn(Component c)
        {
            var item = c.GetComponent<UnityPoolItem>();
            if (!item) Debug.LogError("this is not a pooled item");
            Despawn(item);
        }


        protected override object CreateObj()
        {
            // The pooled object is the UnityPoolItem component on the new instance, not the
            // GameObject.
            return GameObject.Instantiate(Prefab).GetOrAddComponent<UnityPoolItem>();
        }

        /// <summary>
        /// A component is destroyed through its GameObject, so the whole instance goes. Edit mode
        /// needs DestroyImmediate, because Destroy is not allowed there.
        /// </summary>
        protected override void DestroyObj(object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (Application.isPlaying)
                        UnityEngine.Object.Destroy(go);
                    else
                        UnityEngine.Object.DestroyImmediate(go);
                    break;
                case Component c:
                    DestroyObj(c.gameObject);
                    break;
            }
        }

        private UnityPoolItemSpawnParam curSpawnParam;

        protected override void OnSpawnObj(object obj, PoolEventContext context)
        {
            base.OnSpawnObj(obj, context);

            // BasePool runs this hook before the IPoolItem callbacks, so placement is set before
            // UnityPoolItem's OnSpawn activates the GameObject.
            curSpawnParam.Apply((obj as UnityPoolItem)!.gameObject);
        }
    }


    [PublicAPI]
    public class UnityPoolItem : MonoBehaviour, IPoolItem, IPoolCollectSubItems
    {
        /// <summary>
        /// Assigned on each spawn from the event context, so it is null for an object that never
        /// came from a pool.
        /// </summary>
        public UnityPool Pool { get; protected set; }
        public Guid Guid { get; private set; }
        /// <summary>
        /// The Guid is default both before the first spawn and after each despawn.
        /// </summary>
        public bool IsDespawned => Guid == default;


        // ReSharper disable once UnusedMember.Global
        [ContextMenu("Despawn")]
        public void Despawn()
        {
            // With no owning pool, for example an object placed in a scene, the GameObject is
            // destroyed instead of pooled.
            if (Pool == null)
            {
                if (Application.isPlaying)
                {
                    Destroy(gameObject);
                }
                else
                {
                    DestroyImmediate(gameObject, false);
                }

                return;
            }

            Pool.Despawn(this);
        }

        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            // The cast throws if some other BasePool type spawns this item.
            Pool = (UnityPool)context.Pool;
            // A new Guid on each spawn makes every UnityPoolItemRef taken during an earlier spawn
            // invalid.
            Guid = Guid.NewGuid();
            gameObject.SetActive(true);
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            // The Guid is cleared first, so references fail at once. The object is then hidden and
            // moved under PoolTransform, keeping its local transform values.
            Guid = default;
            gameObject.SetActive(false);
            transform.SetParent(Pool.PoolTransform, false);
        }

        /// <summary>
        /// Reused on every collect to avoid allocating a list each time.
        /// </summary>
        private readonly List<IPoolItem> m_components = new List<IPoolItem>();

        void IPoolCollectSubItems.CollectSubItems(ICollection<object> subItems)
        {
            // The result includes this UnityPoolItem itself, which is why BasePool skips the
            // object when it walks sub-items.
            GetComponents(m_components);
            subItems.AddRangeOrNull(m_components);
        }

        public UnityPoolItemRef GetPoolRef()
        {
            // A default ref has no GameObject, so it is never valid.
            if (IsDespawned) return default;
            return new UnityPoolItemRef(this);
        }
    }

    [PublicAPI]
    public class UnityPoolItemComponent : MonoBehaviour, IPoolItem, IGuid
    {
        private UnityPoolItem m_poolItem;

        protected virtual void Awake()
        {
            // Makes sure the GameObject has a UnityPoolItem whose Guid this component can report.
            m_poolItem = gameObject.GetOrAddComponent<UnityPoolItem>();
        }

        /// <summary>
        /// Default while the item is despawned or before Awake has run.
        /// </summary>
        public Guid Id => m_poolItem != null ? m_poolItem.Guid : default;
        
        
        
        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            OnSpawn(context);
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            OnDespawn(context);
        }
        
        protected virtual void OnSpawn(PoolEventContext context)
        {
        }

        protected virtual void OnDespawn(PoolEventContext context)
        {
        }

        public void Despawn()
        {
            // Does nothing when there is no pool item or Unity has destroyed it.
            if (m_poolItem)
            {
                m_poolItem.Despawn();
            }
        }
    }


    [PublicAPI]
    public readonly partial struct UnityPoolItemRef
    {
        private readonly UnityPoolItem m_poolItem;
        private readonly GameObject m_go;

        public UnityPoolItemRef(UnityPoolItem poolItem)
        {
            // Every field is given a value first, because the struct constructor fills them only
            // when poolItem exists.
            this = default;
            if (poolItem)
            {
                m_poolItem = poolItem;
                Guid = poolItem.Guid;
                m_go = poolItem.gameObject;
            }
        }

        public UnityPoolItemRef(Component c) : this(c ? c.gameObject : null)
        {
        }

        /// <summary>
        /// The GameObject is kept even when it has no UnityPoolItem, so plain objects can be
        /// referenced too; their Guid stays default.
        /// </summary>
        public UnityPoolItemRef(GameObject go) : this(go ? go.GetComponent<UnityPoolItem>() : null)
        {
            m_go = go;
        }

        public Guid Guid { get; }
        /// <summary>
        /// Example: a ref taken while the Guid is G turns invalid once the item is despawned (Guid
        /// default) and stays invalid after a respawn (a new Guid). Refs to plain GameObjects only
        /// need the object to be alive.
        /// </summary>
        public bool IsValid => m_go && (!m_poolItem || m_poolItem.Guid == Guid);

        public UnityPoolItem PoolItem => IsValid ? m_poolItem : null;
        public GameObject GameObject => IsValid ? m_go : null;
        public Transform Transform => IsValid ? m_go.transform : null;

        public T GetComponent<T>() where T : class
        {
            // Refs to GameObjects without a pool item return default here even while the
            // GameObject is alive.
            return this.PoolItem ? this.PoolItem!.GetComponent<T>() : default;
        }

        public static implicit operator bool(UnityPoolItemRef itemRef) => itemRef.IsValid;
    }

    [PublicAPI]
    public struct UnityPoolItemSpawnParam
    {
        public Transform parent;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public bool worldPositionStay;

        public static UnityPoolItemSpawnParam Default()
        {
            return new UnityPoolItemSpawnParam
            {
                parent = null,
                position = Vector3.zero,
                rotation = Quaternion.identity,
                scale = Vector3.one,
                worldPositionStay = false
            };
        }

        /// <summary>
        /// Local values are written before SetParent. With worldPositionStay false they stay local
        /// to the new parent; with true the world pose under the old parent is kept instead.
        /// </summary>
        public void Apply(GameObject go)
        {
            var tf = go.transform;
            tf.localPosition = position;
            tf.localRotation = rotation;
            tf.localScale = scale;
            tf.SetParent(parent, worldPositionStay);
        }
    }
}
