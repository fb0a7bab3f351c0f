using System.Collections;
using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// Doubly linked list that hands its nodes out: AddFirst and AddLast return an empty node whose
    /// Data the caller sets, and Next and Prev are <see langword="null"/> at the ends.
    /// Enumerating the list yields the nodes' data from first to last.
    /// </summary>
    public class BetterLinkedList<T> : IEnumerable<T>
    {
        public class Node
        {
            public T Data { get; set; }
            public Node Next { get; internal set; }
            public Node Prev { get; internal set; }
        }

        public int Count { get; private set; }
        public Node First { get; private set; }
        public Node Last { get; private set; }

        public Node AddFirst()
        {
            var node = new Node { Next = First };
            if (First != null)
                First.Prev = node;
            else
                Last = node;
            First = node;
            Count++;
            return node;
        }

        public Node AddLast()
        {
            var node = new Node { Prev = Last };
            if (Last != null)
                Last.Next = node;
            else
                First = node;
            Last = node;
            Count++;
            return node;
        }

        public void Clear()
        {
            First = null;
            Last = null;
            Count = 0;
        }

        public IEnumerable<T> GetDataEnumerable(bool forward = true)
        {
            for (var node = forward ? First : Last; node != null; node = forward ? node.Next : node.Prev)
                yield return node.Data;
        }

        public IEnumerator<T> GetEnumerator() => GetDataEnumerable().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
