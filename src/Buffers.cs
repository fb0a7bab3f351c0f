/*
 * Pooled temporary collections: each nested type extends a standard collection, keeps its own
 * static FastPool, and is obtained with Spawn and returned with Despawn or Dispose. Despawn clears
 * the collection before handing it to the pool, so contents never carry over to the next Spawn.
 * Dispose lets a buffer sit in a using block; afterwards the caller must stop using that instance,
 * since it may be handed out again. The static Spawn helpers forward to the nested types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility
{
    /// <summary>
    /// 使用池优化了的临时容器
    /// </summary>
    static public class Buffers
    {
        static public List<T> SpawnList<T>(IEnumerable<T> items = default)
            => List<T>.Spawn(items);

        static public Set<T> SpawnSet<T>(IEnumerable<T> items = default)
            => Set<T>.Spawn(items);

        static public Dict<TK, TV> SpawnDict<TK, TV>()
            => Dict<TK, TV>.Spawn();

        static public Stack<T> SpawnStack<T>()
            => Stack<T>.Spawn();

        static public Queue<T> SpawnQueue<T>()
            => Queue<T>.Spawn();

        /// <summary>
        /// Inside Buffers the name List&lt;T&gt; means this nested class, so the base type is
        /// written fully qualified; the same holds for Stack and Queue.
        /// </summary>
        public class List<T> : System.Collections.Generic.List<T>, IDisposable
        {
            /// <summary>
            /// There is one pool per closed generic type, e.g. List&lt;int&gt; and
            /// List&lt;string&gt; never share instances.
            /// </summary>
            readonly static FastPool<List<T>> Pool = new FastPool<List<T>>();

            static public List<T> Spawn(IEnumerable<T> source = default)
            {
                var result = Pool.Spawn();
                // source defaults to null and is passed to AddRangeOrNull as it is, after the
                // pooled instance has been obtained.
                result.AddRangeOrNull(source);
                return result;
            }

            static public void Despawn(List<T> list)
            {
                list.Clear();
                Pool.Despawn(list);
            }

            public void Dispose() => Despawn(this);

            /// <summary>
            /// The protected constructor keeps outside code from creating instances with new.
            /// </summary>
            protected List() { }
        }
        public class Set<T> : HashSet<T>, IDisposable
        {
            readonly static FastPool<Set<T>> Pool = new FastPool<Set<T>>();

            static public Set<T> Spawn(IEnumerable<T> source = default)
            {
                var result = Pool.Spawn();
                result.AddRangeOrNull(source);
                return result;
            }

            static public void Despawn(Set<T> set)
            {
                set.Clear();
                Pool.Despawn(set);
            }

            public void Dispose() => Despawn(this);

            protected Set() { }
        }
        public class Dict<TK, TV> : Dictionary<TK, TV>, IDisposable
        {
            readonly static FastPool<Dict<TK, TV>> Pool = new FastPool<Dict<TK, TV>>();

            /// <summary>
            /// Unlike List and Set, dictionaries, stacks and queues take no initial items.
            /// </summary>
            static public Dict<TK, TV> Spawn()
            {
                return Pool.Spawn();
            }

            static public void Despawn(Dict<TK, TV> dict)
            {
                dict.Clear();
                Pool.Despawn(dict);
            }

            public void Dispose() => Despawn(this);

            protected Dict() { }
        }
        public class Stack<T> : System.Collections.Generic.Stack<T>, IDisposable
        {
            readonly static FastPool<Stack<T>> Pool = new FastPool<Stack<T>>();

            static public Stack<T> Spawn()
            {
                return Pool.Spawn();
            }

            static public void Despawn(Stack<T> stack)
            {
                stack.Clear();
                Pool.Despawn(stack);
            }

            public void Dispose() => Despawn(this);

            protected Stack() { }
        }
        public class Queue<T> : System.Collections.Generic.Queue<T>, IDisposable
        {
            readonly static FastPool<Queue<T>> Pool = new FastPool<Queue<T>>();

            static public Queue<T> Spawn()
            {
                return Pool.Spawn();
            }

            static public void Despawn(Queue<T> queue)
            {
                queue.Clear();
                Pool.Despawn(queue);
            }

            public void Dispose() => Despawn(this);

            protected Queue() { }
        }
    }
}
