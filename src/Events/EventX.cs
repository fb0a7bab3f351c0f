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

            // A nested Invoke leaves the queued changes to the outer one, still in its foreach.
            var nested = isInvoking;
            PreInvoke();

            try
            {
                foreach (var del in listeners)
                {
                    ((Action) del.del).Invoke();
                }
            }
            finally
            {
                // A listener that throws still ends the invoke; the exception reaches the caller.
                if (!nested)
                    PostInvoke();
            }
        }
    }
}
