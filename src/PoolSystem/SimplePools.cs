/*
 * Static registry holding one SimplePool per concrete IPoolItem type, built on first request by
 * reflection. Any such class with a parameterless constructor can be spawned and despawned without
 * its own pool. Generic calls go through SimplePool<T>.SharedPool, which is the same registry
 * entry. Non-generic calls look the pool up by type, and despawns use the object's runtime type.
 * Clear helpers despawn each element and then empty the container.
 */
namespace Utility.PoolSystem
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using JetBrains.Annotations;


    [PublicAPI]
    public static class SimplePools
    {
        private static readonly Dictionary<Type, SimplePool> pools = new Dictionary<Type, SimplePool>();

        public static SimplePool GetPool(Type objType)
        {
            // A null type gives a null pool rather than throwing here.
            if (objType == null) return null;
            if (!pools.TryGetValue(objType, out var pool))
            {
                // These checks run only when a type is first requested; later lookups hit the
                // cache.
                if (!objType.IsClass) throw new Exception($"Type must be a class: {objType}");
                if (objType.IsAbstract) throw new Exception($"Type cannot be abstract: {objType}");
                if (!typeof(IPoolItem).IsAssignableFrom(objType)) throw new Exception($"Type must be IPoolItem: {objType}");

                // SimplePool<T>'s constructor throws when the type has no parameterless
                // constructor, so such a type fails here and is never cached.
                pool = (SimplePool)Activator.CreateInstance(typeof(SimplePool<>).MakeGenericType(objType));
                // Cached, so every later call for this type, and SharedPool, works on this same
                // pool instance.
                pools[objType] = pool;
            }

            return pool;
        }

        public static void LockPool(Type objType, SpawnKey key)
        {
            // A pool can be locked once; a second LockPool on the same type throws.
            GetPool(objType).LockWithKey(key);
        }

        public static void LockPool<T>(SpawnKey key) where T : class, IPoolItem
        {
            LockPool(typeof(T), key);
        }

        /// <summary>
        /// Same checks as GetPool but with false instead of an exception. A true result does not
        /// prove GetPool will succeed, since the constructor check happens in SimplePool&lt;T&gt;.
        /// </summary>
        public static bool CanSpawn(Type type)
        {
            if (!type.IsClass) return false;
            if (type.IsAbstract) return false;
            if (!typeof(IPoolItem).IsAssignableFrom(type)) return false;
            return true;
        }

        public static object Spawn(SpawnKey spawnKey, Type objType, object parameters = null)
        {
            return GetPool(objType).Spawn(spawnKey, parameters);
        }

        public static object Spawn(Type objType, object parameters = null)
        {
            return GetPool(objType).Spawn(parameters);
        }

        /// <summary>
        /// The params array reaches the pool as a single parameter object.
        /// </summary>
        public static object Spawn(SpawnKey spawnKey, Type objType, params object[] parameters)
        {
            return GetPool(objType).Spawn(spawnKey, parameters);
        }

        public static object Spawn(Type objType, params object[] parameters)
        {
            return GetPool(objType).Spawn(parameters);
        }

        public static bool Despawn(SpawnKey spawnKey, object obj)
        {
            // The pool is chosen by runtime type, so a derived instance returns to its own pool,
            // not its base type's.
            return GetPool(obj.GetType()).Despawn(spawnKey, obj);
        }

        public static bool Despawn(IPoolItem obj)
        {
            // Null gives false, which lets the clear helpers skip null entries.
            if (obj == null) return false;
            return GetPool(obj.GetType()).Despawn(obj);
        }

        public static T Spawn<T>(SpawnKey spawnKey, object parameters = null) where T : class, IPoolItem
        {
            // The static SharedPool avoids the dictionary lookup and the cast on each call.
            return SimplePool<T>.SharedPool.Spawn(spawnKey, parameters);
        }

        public static T Spawn<T>(object parameters = null) where T : class, IPoolItem
        {
            return SimplePool<T>.SharedPool.Spawn(parameters);
        }

        public static T Spawn<T>(SpawnKey spawnKey, params object[] parameters) where T : class, IPoolItem
        {
            return SimplePool<T>.SharedPool.Spawn(spawnKey, parameters);
        }

        public static void ClearCollection<T>(ICollection<T> collection) where T : class, IPoolItem
        {
            // Null or empty collections are left as they are.
            if (collection == null || collection.Count == 0) return;

            // Lists are walked by index, which avoids allocating an enumerator through the
            // interface.
            if (collection is IList<T> list)
                for (var i = 0; i < list.Count; i++)
                    Despawn(list[i]);
            else
                foreach (var item in collection)
                    Despawn(item);

            collection.Clear();
        }

        public static void ClearDictValues<TK, TV>(IDictionary<TK, TV> dict) where TV : class, IPoolItem
        {
            if (dict == null || dict.Count == 0) return;

            // Enumerating the concrete Dictionary's values uses its struct enumerator instead of a
            // boxed interface enumerator.
            if (dict is Dictionary<TK, TV> directDict)
                foreach (var item in directDict.Values)
                    Despawn(item);
            else
                foreach (var item in dict.Values)
                    Despawn(item);

            dict.Clear();
        }

        public static void ClearQueue<T>(Queue<T> queue) where T : class, IPoolItem
        {
            if (queue == null || queue.Count == 0) return;
            foreach (var item in queue) Despawn(item);
            queue.Clear();
        }

        public static void ClearStack<T>(Stack<T> stack) where T : class, IPoolItem
        {
            if (stack == null || stack.Count == 0) return;
            foreach (var item in stack) Despawn(item);
            stack.Clear();
        }

        public static void ClearRef<T>(ref T itemRef) where T : class, IPoolItem
        {
            // The caller's variable is cleared so it no longer points at an object the pool may
            // hand to someone else.
            Despawn(itemRef);
            itemRef = default;
        }
    }


    /// <summary>
    /// Public surface over KeyedBasePool. Overloads without a key pass null, and a null key always
    /// passes the check, so a lock only stops callers who pass a different non-null key.
    /// </summary>
    [PublicAPI]
    public abstract class SimplePool : KeyedBasePool
    {
        public new object Spawn(SpawnKey spawnKey, object parameters = null)
        {
            return base.Spawn(spawnKey, parameters);
        }

        public new object Spawn(object parameters = null)
        {
            return base.Spawn(null, parameters);
        }

        public new object Spawn(SpawnKey spawnKey, params object[] parameters)
        {
            return base.Spawn(spawnKey, parameters);
        }

        public new object Spawn(params object[] parameters)
        {
            return base.Spawn(null, parameters);
        }

        public new bool Despawn(SpawnKey spawnKey, object obj)
        {
            return base.Despawn(spawnKey, obj);
        }

        public new bool Despawn(object obj)
        {
            return base.Despawn(null, obj);
        }
    }

    [PublicAPI]
    public class SimplePool<T> : SimplePool where T : class, IPoolItem
    {
        //effectively typed, avoid type-check or type-cast when spawning or despawning
        public static SimplePool<T> SharedPool { get; } = (SimplePool<T>)SimplePools.GetPool(typeof(T));
        /// <summary>
        /// Filled by the constructor with a call to T's parameterless constructor found by
        /// reflection.
        /// </summary>
        private Func<T> objCreator;

        public SimplePool()
        {
            var paramlessCtor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (paramlessCtor == null) throw new Exception($"Type must has a paramless constructor: {typeof(T)}");

            objCreator = () => (T)paramlessCtor.Invoke(null);
        }

        protected override object CreateObj()
        {
            return objCreator.Invoke();
        }

        public new T Spawn(SpawnKey spawnKey, object parameters = null)
        {
            return (T)base.Spawn(spawnKey, parameters);
        }

        public new T Spawn(object parameters = null)
        {
            return (T)base.Spawn(null, parameters);
        }

        public new T Spawn(SpawnKey spawnKey, params object[] parameters)
        {
            return (T)base.Spawn(spawnKey, parameters);
        }

        public new T Spawn(params object[] parameters)
        {
            return (T)base.Spawn(null, parameters);
        }

        public bool Despawn(SpawnKey spawnKey, T obj)
        {
            // An instance of a subclass of T is sent through SimplePools, which picks its pool by
            // runtime type; for example, a Derived given to SimplePool<Base> goes back to
            // SimplePool<Derived>.
            if (obj.GetType() != typeof(T))
            {
                return SimplePools.Despawn(spawnKey, obj);
            }

            return base.Despawn(spawnKey, obj);
        }

        public bool Despawn(T obj)
        {
            // A null key makes the key check pass.
            return Despawn(null, obj);
        }
    }
}
