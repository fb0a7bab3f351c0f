/*
 * Base class that routes the explicit IPoolItem callbacks to protected virtual hooks.
 * DisposablePoolItem's Dispose returns the object to the shared pool for its runtime type, so a
 * using block gives it back.
 */
namespace Utility.PoolSystem
{
    using JetBrains.Annotations;

    [PublicAPI]
    public class PoolItem : IPoolItem
    {
        /// <summary>
        /// Explicit implementation keeps the callbacks off the public surface, so only a pool can
        /// raise them.
        /// </summary>
        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            OnSpawn(context);
        }

        protected virtual void OnSpawn(PoolEventContext context)
        {
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            OnDespawn(context);
        }

        protected virtual void OnDespawn(PoolEventContext context)
        {
        }
    }

    [PublicAPI]
    public class DisposablePoolItem : PoolItem, System.IDisposable
    {
        public virtual void Dispose()
        {
            SimplePools.Despawn(this);
        }
    }
}
