/*
 * Keeps a set of observers, can spawn new ones from the shared pools and attach them to a
 * notifier, and disposes members that implement IDisposable when they leave the set. Remove and
 * Clear dispose. RemoveAll takes out only observers whose IsAttached is false, so observers a
 * notifier still holds are kept.
 */
namespace Utility.ObserverPattern
{
    using System;
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using PoolSystem;

    [PublicAPI]
    public class ObserverGroup
    {
        private readonly HashSet<IObserver> m_observers = new HashSet<IObserver>();

        public IObserver Add(IObserver observer)
        {
            // The set ignores duplicates, so adding the same observer twice keeps one entry and
            // one later Remove is enough.
            m_observers.Add(observer);
            return observer;
        }

        public Observer AddNew()
        {
            var observer = SimplePools.Spawn<Observer>();
            Add(observer);
            return observer;
        }

        public Observer<T> AddNew<T>()
        {
            var observer = SimplePools.Spawn<Observer<T>>();
            Add(observer);
            return observer;
        }

        public Observer AddNew(INotifier notifier)
        {
            var observer = AddNew();
            notifier.Attach(observer);
            return observer;
        }

        public Observer<T> AddNew<T>(INotifier notifier)
        {
            var observer = AddNew<T>();
            notifier.Attach(observer);
            return observer;
        }

        public void Remove(IObserver observer)
        {
            // Dispose runs only when the observer was really in the set, so removing it a second
            // time, or removing an observer never added, does nothing.
            if (m_observers.Remove(observer)) (observer as IDisposable)?.Dispose();
        }

        public void Clear()
        {
            foreach (var observer in m_observers) (observer as IDisposable)?.Dispose();
            m_observers.Clear();
        }

        public void RemoveAll()
        {
            using var detachedObservers = Buffers.SpawnList<IObserver>();
            // Detached observers are gathered into a pooled list first, because removing from a
            // HashSet while a foreach walks it throws InvalidOperationException.
            foreach (var observer in m_observers) if (!observer.IsAttached) detachedObservers.Add(observer);

            foreach (var observer in detachedObservers) Remove(observer);
        }
    }
}
