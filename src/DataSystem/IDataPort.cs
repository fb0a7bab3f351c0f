/*
 * Pairs a readable value with a notifier for change observers, and declares a same-type processing
 * step.
 */
using Utility.ObserverPattern;

namespace Utility.DataSystem
{
    public interface IDataPort<out T>
    {
        T Value { get; }
        INotifier Notifier { get; }
    }
    public interface IDataProcessor<T>
    {
        T Process(T data);
    }

}
