/*
 * Owns a set of Notifier objects, mostly spawned from SimplePools, and hands each one to
 * SimplePools.Despawn when it is removed.
 */
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.ObserverPattern
{
    public class NotifierGroup
    {
        private readonly HashSet<Notifier> m_notifiers = new HashSet<Notifier>();

        public Notifier AddNotifier(Notifier notifier)
        {
            m_notifiers.Add(notifier);
            return notifier;
        }
        public Notifier AddNewNotifier()
        {
            var notifier = SimplePools.Spawn<Notifier>();
            AddNotifier(notifier);
            return notifier;
        }
        public Notifier<T> AddNewNotifier<T>()
        {
            var notifier = SimplePools.Spawn<Notifier<T>>();
            AddNotifier(notifier);
            return notifier;
        }
        public void RemoveNotifier(Notifier notifier)
        {
            // Only notifiers the group holds are despawned, so removing the same one twice does
            // nothing the second time.
            if (m_notifiers.Remove(notifier))
                SimplePools.Despawn(notifier);
        }

        public void RemoveAllNotifier()
        {
            foreach (var notifier in m_notifiers)
            {
                // Every held notifier is despawned, including ones passed in through AddNotifier
                // rather than spawned here.
                SimplePools.Despawn(notifier);
            }
            m_notifiers.Clear();
        }
    }
}
