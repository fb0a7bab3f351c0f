using System;
using Utility.PoolSystem;

namespace Utility.Events
{
    public class EventX : EventXBase
    {
        public static EventX Spawn()
        {
            return SimplePools.Spawn<EventX>();
        }

        public static EventX Spawn(string name)
        {
            var evt = Spawn();
            evt.Name = name;
            return evt;
        }

        public EventX()
        {
        }

        public EventX(string name)
        {
            Name = name;
        }

        public void Add(Action action, bool allowRepeat = false, string description = "")
        {
            _Add(action, allowRepeat, description);
        }

        public void Remove(Action action)
        {
            _Remove(action);
        }

        public void Invoke()
        {
            if (listeners.Count == 0)
                return;

            PreInvoke();

            // If a listener throws, PostInvoke is skipped, so isInvoking stays true and later
            // changes stay queued.
            foreach (var del in listeners)
            {
                ((Action) del.del).Invoke();
            }

            PostInvoke();
        }
    }
}
