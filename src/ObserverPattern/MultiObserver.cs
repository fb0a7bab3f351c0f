/*
 * Lets one observer be attached to any number of notifiers at once and re-raises each notification
 * through its E_OnNotify event. Attachment goes through the notifier's Attach and Detach, which
 * call back OnAttach and OnDetach here so both sides stay in step.
 */
using System.Collections.Generic;
using Utility.Events;
using Utility.PoolSystem;

namespace Utility.ObserverPattern
{
    public class MultiObserver : DisposablePoolItem, IObserver
    {
        void IObserver.OnNotify(INotifier notifier)
        {
            // Skips building the context when nothing is listening.
            if (E_OnNotify.HasListener)
                E_OnNotify.Invoke(new NotifyEventContext(this, notifier));
        }

        void IObserver.OnAttach(INotifier notifier)
        {
            m_notifiers.Add(notifier);
        }

        void IObserver.OnDetach(INotifier notifier)
        {
            m_notifiers.Remove(notifier);
        }

        bool IObserver.IsAttached => m_notifiers.Count > 0;

        /// <summary>
        /// On despawn it detaches from every notifier and clears its listeners, so a pooled object
        /// is not notified after reuse and does not call the old handlers.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            DetachAll();
            E_OnNotify.Clear();
        }

        private readonly HashSet<INotifier> m_notifiers = new HashSet<INotifier>();

        public EventX<NotifyEventContext> E_OnNotify { get; } = new("OnNotify");

        public void AttachTo(INotifier notifier)
        {
            notifier.Attach(this);
        }

        public void Detach(INotifier notifier)
        {
            notifier.Detach(this);
        }

        public void DetachAll()
        {
            // The set is copied first because each notifier.Detach calls back OnDetach, which
            // removes from m_notifiers, and changing a HashSet while enumerating it throws.
            using var buffer = Buffers.SpawnList(m_notifiers);
            foreach (var notifier in buffer)
            {
                notifier.Detach(this);
            }
        }
    }
}
