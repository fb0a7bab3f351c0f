/*
 * Pooled base for filters that decide whether an item matches.
 */
using Utility.PoolSystem;

namespace Utility.FilterSystem
{
    public abstract class BaseFilter<T> : DisposablePoolItem, IFilter<T>
    {
        public abstract bool Match(T item);
    }
}
