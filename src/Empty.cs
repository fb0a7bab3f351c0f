/*
 * Shared per-type empty collections that spare new allocations; the List and Set instances are
 * mutable, so callers must never add to them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Utility
{
    public class Empty<T>
    {
        static public readonly T[] Array = new T[0];
        static public IEnumerable<T> Enum => Array;
        static public readonly List<T> List = new List<T>();
        static public readonly HashSet<T> Set = new HashSet<T>();
        static public readonly ReadOnlyCollection<T> ReadOnlyCollection = new ReadOnlyCollection<T>(new T[0]);
    }
}
