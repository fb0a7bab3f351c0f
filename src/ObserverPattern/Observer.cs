/*
 * NotifyEventContext carries the observer and notifier of one notification. Observer is bound to
 * at most one notifier and re-raises its notifications through E_OnNotify. Observer<T> reads a
 * typed value from that notifier. Binding changes are made by the notifier's Attach and Detach,
 * which call back OnAttach and OnDetach here.
 */
using System;
using Utility.Events;
using Utility.PoolSystem;

namespace Utility.ObserverPattern
{
    public struct NotifyEventContext
    {
        public IObserver observer;
        public INotifier notifier;
        public NotifyEventContext(IObserver observer, INotifier notifier)
        {
            this.observer = observer;
            this.notifier = notifier;
        }
    }

    public class Observer : DisposablePoolItem, IObserver
    {
        public INotifier? Notifier { get; private set; }

        /// <summary>
        /// Holds one notifier at most. Attaching to another detaches from the old one first.
        /// </summary>
        public bool IsAttached => this.Notifier != null;

        void IObserver.OnNotify(INotifier notifier)
        {
            if (E_OnNotify.HasListener)
                E_OnNotify.Invoke(new NotifyEventContext(this, notifier));
        }

        void IObserver.OnAttach(INotifier notifier)
        {
            // Leaves the current notifier before recording the new one; that notifier's Detach
            // calls back OnDetach, which clears Notifier. Attaching again to the same notifier
            // detaches it and then adds it back.
            Detach();
            this.Notifier = notifier;
        }
        void IObserver.OnDetach(INotifier notifier)
        {
            // A notifier it has already left does not take it from the one it is attached to now.
            if (this.Notifier == notifier)
                this.Notifier = null;
        }

        public EventX<NotifyEventContext> E_OnNotify { get; } = new("OnNotify");

        public void AttachTo(INotifier notifier)
        {
            notifier.Attach(this);
        }

        public void Detach()
        {
            this.Notifier?.Detach(this);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            // Clears both the binding and the handlers, so the next user of this pooled object
            // starts unattached with no listeners.
            Detach();
            E_OnNotify.Clear();
        }
    }

    public class Observer<T> : Observer
    {
        public bool HasValue => this.Notifier is INotifier<T> notifier && notifier.HasValue;

        public T? Value
        {
            get
            {
                // Also throws when not attached, since a null Notifier fails this type test.
                if (this.Notifier is not INotifier<T> notifier)
                {
                    throw new Exception($"Notifier is not {nameof(INotifier)}<{typeof(T).Name}>");
                }
                return notifier.Value;
            }
        }
    }
}
