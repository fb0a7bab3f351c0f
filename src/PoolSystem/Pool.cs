/*
 * BasePool keeps idle objects on a stack, reuses them on Spawn, and calls the abstract CreateObj
 * only when none can be reused. Despawn pushes an object back or destroys it once MaxCount idle
 * objects are held. Objects behind an IPoolDespawnLock that cannot leave yet are parked and
 * retried later. Each call builds a PoolEventContext that goes to the subclass hooks and to
 * IPoolItem callbacks, including sub-items found through IPoolCollectSubItems. The FastPool types
 * make the protected calls public, and KeyedBasePool adds an optional SpawnKey check.
 */
namespace Utility.PoolSystem
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using JetBrains.Annotations;

    [PublicAPI]
    public class FastPool : BasePool
    {
        /// <summary>
        /// Public, so callers can swap the factory after construction; later creations use the new
        /// one.
        /// </summary>
        public Func<object> objCreator;

        public FastPool(Type objType)
        {
            var paramlessCtor = objType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (paramlessCtor == null) throw new Exception($"Type must has a paramless constructor: {objType}");

            objCreator = () => paramlessCtor.Invoke(null);
        }

        public FastPool(Func<object> objCreator)
        {
            this.objCreator = objCreator;
        }

        protected override object CreateObj()
        {
            return objCreator.Invoke();
        }

        public new object Spawn(object parameters = null)
        {
            return base.Spawn(parameters);
        }

        public new object Spawn(params object[] parameters)
        {
            return base.Spawn(parameters);
        }

        /// <summary>
        /// Unlike ObjectPool, no ownership check is made, so any object can be pushed into this
        /// pool.
        /// </summary>
        public new bool Despawn(object obj)
        {
            return base.Despawn(obj);
        }
    }

    [PublicAPI]
    public class FastPool<T> : BasePool where T : class
    {
        public Func<T> objCreator;

        public FastPool()
        {
            var paramlessCtor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (paramlessCtor == null) throw new Exception($"Type must has a paramless constructor: {typeof(T)}");

            objCreator = () => (T)paramlessCtor.Invoke(null);
        }

        public FastPool(Func<T> objCreator)
        {
            this.objCreator = objCreator;
        }

        protected override object CreateObj()
        {
            return objCreator.Invoke();
        }

        public new T Spawn(object parameters = null)
        {
            return (T)base.Spawn(parameters);
        }

        public new T Spawn(params object[] parameters)
        {
            return (T)base.Spawn(parameters);
        }

        public new bool Despawn(T obj)
        {
            return base.Despawn(obj);
        }
    }

    [PublicAPI]
    public abstract class BasePool
    {
        /// <summary>
        /// Last in, first out: the most recently despawned object is the first one reused.
        /// </summary>
        private readonly Stack m_pool = new Stack();
        /// <summary>
        /// Objects whose despawn is deferred wait here until CanDespawnImmediately turns true; the
        /// set keeps a repeated deferral to one entry.
        /// </summary>
        private readonly HashSet<IPoolDespawnLock> m_delayedDespawnObjs = new HashSet<IPoolDespawnLock>();

        /// <summary>
        /// A negative value means no cap. The cap counts idle objects only, not objects in use.
        /// </summary>
        public virtual int MaxCount { get; set; } = -1;
        /// <summary>
        /// Example: with MaxCount 2 and 2 idle objects the pool is full, so the next despawned
        /// object is destroyed. With MaxCount 0 every despawned object is destroyed.
        /// </summary>
        public bool IsFull => MaxCount >= 0 && !(PooledCount < MaxCount);
        public int PooledCount => m_pool.Count;

        /// <summary>
        /// Parked objects are only swept once this many wait. The value doubles after a sweep that
        /// frees nothing (4, 8, 16 ...), so a pile of still-locked objects is not rescanned on
        /// every spawn.
        /// </summary>
        private int m_delayedDespawnThreshold = 4;

        protected abstract object CreateObj();

        protected PoolEventContext CreateContext(object parameter, PoolEvents poolEvent)
        {
            return new PoolEventContext(this, poolEvent, parameter);
        }

        protected object InternalCreate()
        {
            var obj = CreateObj();
            // A null from the factory is treated as a failure here, so callers never receive null
            // from Spawn.
            if (obj == null) throw new Exception("Create new object failed");
            return obj;
        }

        protected object InternalSpawn(out bool createNew)
        {
            createNew = false;
            object obj;
            // The order is: reuse an idle object, then try to release parked objects, then create
            // a new one.
            if (m_pool.Count > 0)
            {
                obj = m_pool.Pop();
            }
            else if (TryDespawnDelayedObjects() && m_pool.Count > 0)
            {
                obj = m_pool.Pop();
            }
            else
            {
                obj = InternalCreate();
                // The flag turns into the OnCreate event, so items can tell first use from reuse.
                createNew = true;
            }

            return obj;
        }

        protected void InvokeOnSpawn(object obj, PoolEventContext context)
        {
            // The object's own callback runs before any of its sub-items.
            if (obj is IPoolItem poolItem) poolItem.OnSpawn(context);

            if (obj is IPoolCollectSubItems collectSubItems)
            {
                // The pooled list returns to its buffer when the using scope ends, also when a
                // callback throws.
                using var subItems = Buffers.SpawnList<object>();
                collectSubItems.CollectSubItems(subItems);
                for (var i = 0; i < subItems.Count; i++)
                {
                    // CollectSubItems may include the object itself (UnityPoolItem's GetComponents
                    // does), and recursing into it would repeat its callbacks without end.
                    // Sub-items that also collect are expanded in turn.
                    if (subItems[i] == obj) continue;
                    InvokeOnSpawn(subItems[i], context);
                }
            }
        }

        protected void InvokeOnDespawn(object obj, PoolEventContext context)
        {
            if (obj is IPoolItem poolItem) poolItem.OnDespawn(context);

            if (obj is IPoolCollectSubItems collectSubItems)
            {
                using var subItems = Buffers.SpawnList<object>();
                collectSubItems.CollectSubItems(subItems);
                for (var i = 0; i < subItems.Count; i++)
                {
                    if (subItems[i] == obj) continue;
                    InvokeOnDespawn(subItems[i], context);
                }
            }
        }

        protected object Spawn(object parameter)
        {
            var obj = InternalSpawn(out var createNew);

            var context = CreateContext(parameter, createNew ? PoolEvents.OnCreate : PoolEvents.OnSpawn);
            // Subclass hook first, then item callbacks; Despawn runs them in the reverse order.
            OnSpawnObj(obj, context);
            InvokeOnSpawn(obj, context);

            return obj;
        }

        protected bool Despawn(object obj)
        {
            // Null is rejected with false and raises no events.
            if (obj == null) return false;

            // A locked object is parked and reported as despawned with true, but no callbacks run
            // and it is not pooled until a later sweep releases it.
            if (obj is IPoolDespawnLock delayed && !delayed.CanDespawnImmediately)
            {
                m_delayedDespawnObjs.Add(delayed);
                return true;
            }

            // Fullness is read before the push. Destroyed objects still get despawn callbacks,
            // with the OnDestroy event instead of OnDespawn.
            var willDestroy = IsFull;
            var context = CreateContext(null, willDestroy ? PoolEvents.OnDestroy : PoolEvents.OnDespawn);
            InvokeOnDespawn(obj, context);
            OnDespawnObj(obj, context);

            if (willDestroy)
                DestroyObj(obj);
            else
                m_pool.Push(obj);

            return true;
        }

        public bool TryDespawnDelayedObjects(bool forced = false)
        {
            // Without forced, a sweep only happens once the parked set has reached the threshold.
            var tryReduceThreshold = m_delayedDespawnObjs.Count >= m_delayedDespawnThreshold;
            if (!tryReduceThreshold && !forced) return false;

            using var despawned = Buffers.SpawnSet<IPoolDespawnLock>();
            foreach (var obj in m_delayedDespawnObjs)
            {
                if (!obj.CanDespawnImmediately) continue;
                despawned.Add(obj);
                // The object now reports CanDespawnImmediately, so this Despawn skips the parking
                // branch and leaves the set being walked unchanged; the freed entries are removed
                // afterwards in one batch.
                Despawn(obj);
            }

            if (despawned.Count > 0)
            {
                SetEX.RemoveRange(m_delayedDespawnObjs, despawned);
                return true;
            }

            // Only a sweep triggered by the threshold raises it. A forced sweep below the
            // threshold leaves it unchanged.
            if (tryReduceThreshold) m_delayedDespawnThreshold += m_delayedDespawnThreshold;
            return false;
        }

        /// <summary>
        /// By default destroying only means the object is not pushed back and the pool drops it.
        /// </summary>
        protected virtual void DestroyObj(object obj)
        {
        }

        protected virtual void OnSpawnObj(object obj, PoolEventContext context)
        {
        }

        protected virtual void OnDespawnObj(object obj, PoolEventContext context)
        {
        }
    }

    [PublicAPI]
    public abstract class KeyedBasePool : BasePool
    {
        /// <summary>
        /// Null until LockWithKey; set at most once.
        /// </summary>
        private SpawnKey spawnKey;

        public void LockWithKey(SpawnKey key)
        {
            if (spawnKey == null)
                spawnKey = key;
            else
                throw new Exception("Spawn key already exist");
        }

        private bool CheckKey(SpawnKey key)
        {
            // A null key from the caller or an unlocked pool always passes. Otherwise the keys
            // must be the same instance, and a mismatch throws instead of returning false.
            if (key == null || spawnKey == null || spawnKey == key) return true;
            throw new Exception("Spawn key not matched");
        }

        protected object Spawn(SpawnKey spawnKey, object parameter)
        {
            return CheckKey(spawnKey) ? Spawn(parameter) : default;
        }

        protected bool Despawn(SpawnKey spawnKey, object obj)
        {
            return CheckKey(spawnKey) && Despawn(obj);
        }
    }

    [PublicAPI]
    public readonly struct PoolEventContext
    {
        public PoolEventContext(BasePool pool, PoolEvents poolEvent, object parameter)
        {
            Pool = pool;
            Event = poolEvent;
            Parameter = parameter;
        }

        public BasePool Pool { get; }
        public PoolEvents Event { get; }
        public object Parameter { get; }


        /// <summary>
        /// A null Parameter or one of another type gives false and default.
        /// </summary>
        public bool TryGetParam<T>(out T val)
        {
            if (Parameter is T result)
            {
                val = result;
                return true;
            }

            val = default;
            return false;
        }

        /// <summary>
        /// Parameter must be a list. Example: an object[] from a params overload matches
        /// IList&lt;object&gt; directly; asking for an int goes through the untyped IList branch
        /// and type-tests the item read by ListEX.TryGetItem.
        /// </summary>
        public bool TryGetParam<T>(int index, out T val)
        {
            val = default;

            // fast
            if (Parameter is IList<T> typedList)
            {
                return ListEX.TryGet(typedList, index, out val);
            }
            
            // gc++
            if (Parameter is IList list)
            {
                var item = ListEX.TryGetItem(list, index);
                if (item is T typedItem)
                {
                    val = typedItem;
                    return true;
                }
                return false;
            }

            return false;
        }

        public T GetParam<T>()
        {
            if (TryGetParam<T>(out var val)) return val;

            // The message names the actual runtime type, or "null", to help find the wrong spawn
            // call.
            throw new ArgumentException($"Param is {Parameter?.GetType().ToString() ?? "null"}, not the required {typeof(T)}");
        }

        public T GetParam<T>(int index)
        {
            if (TryGetParam<T>(index, out var val))
            {
                return val;
            }

            if (Parameter is IList lst)
            {
                // Reached when Parameter is a list but the item at index has the wrong type or
                // could not be read.
                throw new ArgumentException($"Param[{index}] is {ListEX.TryGetItem(lst, index)?.GetType()}, not {typeof(T)}");
            }

            throw new ArgumentException($"Param is {Parameter?.GetType().ToString() ?? "null"}, not IList");
        }
    }
}
