/*
 * Extension helpers that apply filters: match a projected value, collect matching items, or test
 * an item against several filters.
 */
using System;
using System.Collections.Generic;

namespace Utility.FilterSystem
{
    // 会产生闲置的，手动管理的filter对象。
    public static class FilterUtility
    {
        public static bool Match<T, TItem>(this IFilter<T> filter, TItem obj, Func<TItem, T> getter)
        {
            return filter.Match(getter.Invoke(obj));
        }
        public static ICollection<T> FilterItems<T>(this IFilter<T> filter, IEnumerable<T> items, ICollection<T> result)
        {
            // Matches are added to result without clearing it first, and that same collection is
            // returned.
            foreach (T item in items)
            {
                if (filter.Match(item))
                    result.Add(item);
            }
            return result;
        }
        public static bool MatchAll<T>(this ICollection<IFilter<T>> filters, T item)
        {
            foreach (IFilter<T> filter in filters)
            {
                // Stops at the first failing filter. An empty collection of filters matches every
                // item.
                if (!filter.Match(item))
                    return false;
            }
            return true;
        }
    }
}
