/*
 * An event with one argument whose listeners take either no argument or a T0. Instances come from
 * SimplePools through Spawn or from the constructors. EventXBase handles adding, removing and the
 * changes deferred during an invoke.
 */
using System;
using Utility.PoolSystem;

namespace Utility.Events
{
    public class EventX<T0> : EventXBase
    {
        public static EventX<T0> Spawn()
        {
            return SimplePools.Spawn<EventX<T0>>();
        }

        public static EventX<T0> Spawn(string name)
        {
            // Name has a protected setter, so it is set here after the pool hands the instance
            // out.
            var evt = EventX<T0>.Spawn();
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

        public void Add(Action<T0> action, bool allowRepeat = false, string description = "")
        {
            _Add(action, allowRepeat, description);
        }

        public void Remove(Action action)
        {
            _Remove(action);
        }

        public void Remove(Action<T0> action)
        {
            _Remove(action);
        }

        public void Invoke(T0 t0)
        {
            // With no listeners, PreInvoke is never entered and nothing runs.
            if (listeners.Count == 0)
                return;

            // A nested Invoke leaves the queued changes to the outer one, still in its foreach.
            var nested = isInvoking;
            PreInvoke();

            try
            {
                // Adds and removes made by listeners are queued while isInvoking is set, so the
                // list does not change under this foreach.
                foreach (var del in listeners)
                {
                    var tempDel = del.del;

                    // Action listeners are called without the argument; a listener of any other
                    // delegate type is skipped.
                    if (tempDel is Action)
                    {
                        ((Action) tempDel).Invoke();
                    }
                    else if (tempDel is Action<T0>)
                    {
                        ((Action<T0>) tempDel).Invoke(t0);
                    }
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
