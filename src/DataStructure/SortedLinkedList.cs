using System;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.DataStructure
{
    /// <summary>
    /// Pooled list kept in ascending key order; items with equal keys keep the order they were
    /// added in, and Pop takes the item with the smallest key. Despawning empties it.
    /// </summary>
    public class SortedLinkedList<TKey, TValue> : PoolItem
    {
        private readonly LinkedList<KeyValuePair<TKey, TValue>> list = new LinkedList<KeyValuePair<TKey, TValue>>();

        public static SortedLinkedList<TKey, TValue> Spawn() => SimplePools.Spawn<SortedLinkedList<TKey, TValue>>();

        public int Count => list.Count;

        public void Add(TKey key, TValue value)
        {
            var item = new KeyValuePair<TKey, TValue>(key, value);
            for (var node = list.First; node != null; node = node.Next)
            {
                if (Comparer<TKey>.Default.Compare(key, node.Value.Key) < 0)
                {
                    list.AddBefore(node, item);
                    return;
                }
            }
            list.AddLast(item);
        }

        public KeyValuePair<TKey, TValue> Pop()
        {
            if (list.Count == 0)
                throw new InvalidOperationException("The list is empty");
            var item = list.First.Value;
            list.RemoveFirst();
            return item;
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            list.Clear();
        }
    }
}
