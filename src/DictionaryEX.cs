using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Utility
{
    public static class DictionaryEX
    {
        /// <summary>
        /// Gives the value, or default on a miss and for a null key; with throwOnMiss a miss throws.
        /// </summary>
        public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, bool throwOnMiss = false)
        {
            if (key != null && dict.TryGetValue(key, out var value)) return value;
            if (throwOnMiss) throw new KeyNotFoundException($"Key not found: {key}");
            return default;
        }

        /// <summary>
        /// A live view: later changes to dict show through it.
        /// </summary>
        public static ReadOnlyDictionary<TKey, TValue> ToReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> dict)
        {
            return new ReadOnlyDictionary<TKey, TValue>(dict);
        }
    }
}
