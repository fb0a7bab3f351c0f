/*
 * Keeps an ordered list of listener delegates and allows it to change while listeners run. During
 * an invoke, adds, removes and clears are queued, and PostInvoke replays them in order. Instances
 * are pool items: despawning clears every listener, and the despawn lock reports that despawning
 * must wait while an invoke is running. Dispose hands the event back to SimplePools.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.Events
{
    public abstract class EventXBase : IDisposable, IPoolItem, IPoolDespawnLock
    {
        public string Name { get; protected set; } = "Event";
        public bool HasListener => listeners.Count > 0;

        protected List<DelPair> listeners = new List<DelPair>();

        private readonly List<Operation> m_queuedOps = new List<Operation>();
        protected bool isInvoking;

        protected EventXBase()
        {
        }


        protected void _Add(Delegate listener, bool allowRepeat, string description)
        {
            bool CanAdd()
            {
                if (allowRepeat)
                    return true;

                for (int i = 0; i < listeners.Count; ++i)
                {
                    if (listeners[i].del == listener)
                        return false;
                }

                return true;
            }

            // Null listeners are ignored. Without allowRepeat, a delegate equal to one already
            // listed (same method and target) is not added again. For a queued add, this check
            // runs at replay time against the list as it stands then.
            if (listener != null)
            {
                if (isInvoking)
                {
                    m_queuedOps.Add(Operation.Add(listener, allowRepeat, description));
                }
                else
                {
                    if (CanAdd())
                        listeners.Add(new DelPair(listener, description));
                }
            }
        }


        protected void _Remove(Delegate listener)
        {
            if (listener != null)
            {
                if (isInvoking)
                {
                    m_queuedOps.Add(Operation.Remove(listener));
                }
                else
                {
                    // Every matching entry is removed. The loop walks backwards so RemoveAt does
                    // not skip the next item; for example, [A, B, A] minus A leaves [B].
                    for (int i = listeners.Count - 1; i >= 0; --i)
                    {
                        if (listeners[i].del == listener)
                        {
                            listeners.RemoveAt(i);
                        }
                    }
                }
            }
        }

        protected virtual void PreInvoke()
        {
            isInvoking = true;
        }

        protected virtual void PostInvoke()
        {
            // isInvoking is cleared before the replay, so the replayed _Add and _Remove calls
            // change the list directly instead of queuing again.
            isInvoking = false;

            if (m_queuedOps.Count > 0)
            {
                // Ops apply in the order they were queued: Add(X) then Remove(X) leaves X absent,
                // while Remove then Add leaves it present. A queued Clear empties the list only at
                // its own position, so ops queued after it still apply.
                foreach (var op in m_queuedOps)
                {
                    switch (op.operation)
                    {
                        case Operations.Add:
                            _Add(op.del, op.allowRepeat, op.description);
                            break;
                        case Operations.Remove:
                            _Remove(op.del);
                            break;
                        case Operations.Clear:
                            listeners.Clear();
                            break;
                    }
                }

                m_queuedOps.Clear();
            }
        }

        /// <summary>
        /// While listeners run, the clear is queued like a remove.
        /// </summary>
        public virtual void Clear()
        {
            if (isInvoking)
            {
                m_queuedOps.Add(new Operation() {operation = Operations.Clear});
                return;
            }
            listeners.Clear();
            // Outside an invoke the queue is emptied as well, so nothing queued earlier can be
            // replayed after this clear.
            m_queuedOps.Clear();
        }


        public virtual void Dispose()
        {
            SimplePools.Despawn(this);
        }


        /// <summary>
        /// During an invoke the event reports that it cannot be despawned right away, because the
        /// list is still being enumerated.
        /// </summary>
        bool IPoolDespawnLock.CanDespawnImmediately => !isInvoking;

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

        /// <summary>
        /// Despawning clears the listeners, so a pooled event is handed out again with none.
        /// </summary>
        protected virtual void OnDespawn(PoolEventContext context)
        {
            Clear();
        }


        protected enum Operations
        {
            None, Add, Remove, Clear
        }

        protected struct Operation
        {
            public Operations operation;
            public Delegate del;
            public bool allowRepeat;
            public string description;

            public static Operation Add(Delegate del, bool allowRepeat, string description)
            {
                return new Operation()
                    {operation = Operations.Add, del = del, allowRepeat = allowRepeat, description = description};
            }

            public static Operation Remove(Delegate del)
            {
                return new Operation() {operation = Operations.Remove, del = del};
            }
        }

        protected struct DelPair
        {
            public Delegate del;
            public string description;

            public DelPair(Delegate del, string description)
            {
                this.del = del;
                this.description = description;
            }
        }
    }
}
