/*
 * Keeps a set of observers and tells each of them on Notify. Whenever an observer is added or
 * removed, it calls OnAttach or OnDetach on that observer so both sides agree. Notifier<T> stores
 * a value and calls Notify only when that value changes. On despawn, a notifier releases all its
 * observers, and the typed one also forgets its value.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.ObserverPattern
{
    public class Notifier : DisposablePoolItem, INotifier
    {
        private readonly HashSet<IObserver> m_observers = new HashSet<IObserver>();

        public void Notify()
        {
            foreach (var obs in m_observers)
            {
                obs.OnNotify(this);
            }
        }

        public void Attach(IObserver observer)
        {
            if (observer != null)
            {
                // The observer is told first, then added. An Observer that is already attached
                // elsewhere detaches from there and takes this notifier as its Notifier.
                observer.OnAttach(this);
                m_observers.Add(observer);
            }
        }
        public void Detach(IObserver observer)
        {
            if (observer != null)
            {
                observer.OnDetach(this);
                m_observers.Remove(observer);
            }
        }

        public virtual void DetachAll()
        {
            // Each observer is told here and the set is emptied afterwards in one step. Calling
            // Detach per observer would remove from the set mid-enumeration.
            foreach (var obs in m_observers)
            {
                obs.OnDetach(this);
            }
            m_observers.Clear();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            DetachAll();
        }
    }

    public class Notifier<T> : Notifier, INotifier<T>
    {
        public bool HasValue { get; private set; }

        public T? Value { get; private set; }

        public void SetValue(T? newValue)
        {
            // The first call notifies even with default; later calls notify only on a change under
            // default equality. For example, SetValue(3), SetValue(3), SetValue(4) notifies twice.
            if (!HasValue || IsNotEqualValue(newValue))
            {
                HasValue = true;
                Value = newValue;
                Notify();
            }

            bool IsNotEqualValue(T? newValue)
            {
                return !EqualityComparer<T>.Default.Equals(this.Value, newValue);
            }
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            // Clearing HasValue makes the first SetValue after reuse always notify.
            HasValue = false;
            Value = default;
        }
    }

}
