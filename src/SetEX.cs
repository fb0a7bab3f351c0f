/*
 * Removes every item of items from set; any item that set lacks is ignored.
 */
using System.Collections.Generic;

namespace Utility
{
    public static class SetEX
    {
        public static void RemoveRange<T>(HashSet<T> set, IEnumerable<T> items)
        {
            set.ExceptWith(items);
        }
    }
}
