/*
 * Pooled data items are reset when they are built and again when they go back to the pool. A keyed
 * variant is set up through Init, and a dictionary spawns and despawns its items through
 * SimplePools.
 */
using Utility.DataStructure;
using Utility.PoolSystem;

namespace Utility.DataSystem
{
    /// <summary>
    /// 简化范型数据，简化设置范型的操作
    /// </summary>
    public class DataItem : PoolItem, IReset
    {
        public DataItem()
        {
            Reset();
        }

        public void Reset()
        {
            ResetUtility.Reset(this);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Reset();
        }

        [OnReset]
        protected virtual void OnReset()
        {
        }
    }

    public class DataItem<TKey> : DataItem
    {
        [Reset]
        public TKey Key { get; private set; }

        /// <summary>
        /// Key is set before OnInit runs, so an override can already read it.
        /// </summary>
        public void Init(TKey key)
        {
            Key = key;
            OnInit();
        }

        protected virtual void OnInit()
        {
        }
    }


    public class DataItemDict<TKey, TData> : AutoItemDictionary<TKey, TData> where TData : DataItem<TKey>
    {
        protected override TData CreateItem(TKey key)
        {
            // Items come from the pool and get their key straight away; DisposeItem sends them
            // back, and their OnDespawn override resets them.
            var item = SimplePools.Spawn<TData>();
            item.Init(key);
            return item;
        }

        protected override void DisposeItem(TData item)
        {
            SimplePools.Despawn(item);
        }
    }
}
