using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// A dictionary that owns its items: reading a key creates its item on first use, and removing
    /// it (or Clear) disposes the item.
    /// </summary>
    public abstract class AutoItemDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> m_items = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get
            {
                if (!m_items.TryGetValue(key, out var item))
                {
                    item = CreateItem(key);
                    m_items.Add(key, item);
                }
                return item;
            }
        }

        public bool Remove(TKey key)
        {
            if (!m_items.Remove(key, out var item)) return false;
            DisposeItem(item);
            return true;
        }

        public void Clear()
        {
            foreach (var item in m_items.Values) DisposeItem(item);
            m_items.Clear();
        }

        protected abstract TValue CreateItem(TKey key);

        protected abstract void DisposeItem(TValue item);
    }
}
