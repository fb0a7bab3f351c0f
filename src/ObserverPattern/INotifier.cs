/*
 * Observer subjects attach, detach and notify observers; the generic form also exposes a value and
 * a HasValue flag.
 */
using System;

namespace Utility.ObserverPattern
{
    public interface INotifier : IDisposable
    {
        void Notify();

        void Attach(IObserver observer);

        void Detach(IObserver observer);
    }

    public interface INotifier<T> : INotifier, IDisposable
    {
        bool HasValue { get; }
        T Value { get; }
    }
}
