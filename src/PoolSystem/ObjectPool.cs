/*
 * Typed pool that builds objects with a supplied factory or, by default, with T's parameterless
 * constructor found by reflection. It records every object it hands out, and Despawn refuses
 * objects it did not spawn. The public onSpawn and onDespawn callbacks run before the base hooks.
 */
namespace Utility.PoolSystem
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using JetBrains.Annotations;

    [PublicAPI]
    public class ObjectPool<T> : BasePool where T : class
    {
        private Func<T> objCreator;
        private HashSet<object> spawnedObjs = new HashSet<object>();

        public ObjectPool()
        {
            // Public and non-public constructors both count; a missing one throws when the pool is
            // built rather than on the first spawn.
            var paramlessCtor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (paramlessCtor == null) throw new Exception($"Type must has a paramless constructor: {typeof(T)}");

            objCreator = () => (T)paramlessCtor.Invoke(null);
        }

        public ObjectPool(Func<T> objCreator)
        {
            this.objCreator = objCreator;
        }

        protected override object CreateObj()
        {
            return objCreator.Invoke();
        }

        public Action<T, PoolEventContext> onSpawn;
        public Action<T> onDespawn;

        protected override void OnSpawnObj(object obj, PoolEventContext context)
        {
            // Recorded here so Despawn can check that an object came from this pool.
            spawnedObjs.Add(obj);
            onSpawn?.Invoke((T)obj, context);
            base.OnSpawnObj(obj, context);
        }

        protected override void OnDespawnObj(object obj, PoolEventContext context)
        {
            onDespawn?.Invoke((T)obj);
            base.OnDespawnObj(obj, context);
        }

        public new T Spawn(object parameters = null)
        {
            return (T)base.Spawn(parameters);
        }

        /// <summary>
        /// The whole array reaches BasePool as one parameter, so item callbacks read single entries
        /// with PoolEventContext.TryGetParam(index, ...).
        /// </summary>
        public new T Spawn(params object[] parameters)
        {
            return (T)base.Spawn(parameters);
        }

        public bool Despawn(object obj)
        {
            // The object is forgotten before base.Despawn runs, so despawning the same object
            // twice throws on the second call, even when BasePool only parked it behind a despawn
            // lock.
            if (!spawnedObjs.Contains(obj)) throw new Exception("The object is not spawned by this pool");
            spawnedObjs.Remove(obj);
            return base.Despawn(obj);
        }
    }
}
