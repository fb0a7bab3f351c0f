/*
 * Observer side: receives notify, attach and detach calls from notifiers, and reports whether it
 * is attached.
 */
using System;

namespace Utility.ObserverPattern
{
    public interface IObserver
    {
        void OnNotify(INotifier notifier);

        void OnAttach(INotifier notifier);

        void OnDetach(INotifier notifier);

        bool IsAttached { get; }
    }
}
