/*
 * Contravariant predicate over T that is also poolable and disposable.
 */
using System;
using Utility.PoolSystem;

namespace Utility.FilterSystem
{
    public interface IFilter<in T> : IPoolItem, IDisposable
    {
        bool Match(T item);
    }
}
