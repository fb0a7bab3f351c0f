/*
 * Extension helpers for collections and lists: adding several items at once, clearing and
 * refilling, bounds-tolerant reads with optional clamping, in-place removal and compaction,
 * sorting any IList, read-only and dictionary conversions, finding the lowest unused index, and
 * grid index conversion. Many methods are built from others. ClearAndAdd calls the Add overloads,
 * every generic TryGet and TryGetAs ends in the IList TryGet, RemoveIndices and
 * AddRange_IndexBlackList call this class's Sort on their index lists, and RemoveFirst and
 * RemoveNull trim their tails with RemoveLast. No state is shared between calls, and each
 * temporary list from Buffers lives only inside a using scope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Utility.TextSystem;

namespace Utility
{
    public static class ListEX
    {
        /// <summary>
        /// Adds the items in argument order through ICollection.Add, so a set or other collection
        /// keeps its own rules for duplicates. The overloads up to eight items all work the same
        /// way.
        /// </summary>
        public static void Add<T>(this ICollection<T> list, T t0, T t1)
        {
            list.Add(t0);
            list.Add(t1);
        }

        public static void Add<T>(this ICollection<T> list, T t0, T t1, T t2)
        {
            list.Add(t0);
            list.Add(t1);
            list.Add(t2);
        }

        public static void Add<T>(this ICollection<T> list, T t0, T t1, T t2, T t3)
        {
            list.Add(t0);
            list.Add(t1);
            list.Add(t2);
            list.Add(t3);
        }
        
        public static void Add<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4)
        {
            list.Add(t0);
            list.Add(t1);
            list.Add(t2);
            list.Add(t3);
            list.Add(t4);
        }

        public static void Add<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4, T t5)
        {
            list.Add(t0);
            list.Add(t1);
            list.Add(t2);
            list.Add(t3);
            list.Add(t4);
            list.Add(t5);
        }

        public static void Add<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4, T t5, T t6)
        {
            list.Add(t0);
            list.Add(t1);
            list.Add(t2);
            list.Add(t3);
            list.Add(t4);
            list.Add(t5);
            list.Add(t6);
        }

        public static void Add<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4, T t5, T t6, T t7)
        {
            list.Add(t0);
            list.Add(t1);
            list.Add(t2);
            list.Add(t3);
            list.Add(t4);
            list.Add(t5);
            list.Add(t6);
            list.Add(t7);
        }
        
        /// <summary>
        /// The tuple overloads add the tuple's fields in order, t0 first. ClearAndAdd passes whole
        /// tuples to them.
        /// </summary>
        public static void Add<T>(this ICollection<T> list, (T t0, T t1) items)
        {
            list.Add(items.t0);
            list.Add(items.t1);
        }

        public static void Add<T>(this ICollection<T> list, (T t0, T t1, T t2) items)
        {
            list.Add(items.t0);
            list.Add(items.t1);
            list.Add(items.t2);
        }

        public static void Add<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3) items)
        {
            list.Add(items.t0);
            list.Add(items.t1);
            list.Add(items.t2);
            list.Add(items.t3);
        }

        public static void Add<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4) items)
        {
            list.Add(items.t0);
            list.Add(items.t1);
            list.Add(items.t2);
            list.Add(items.t3);
            list.Add(items.t4);
        }

        public static void Add<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4, T t5) items)
        {
            list.Add(items.t0);
            list.Add(items.t1);
            list.Add(items.t2);
            list.Add(items.t3);
            list.Add(items.t4);
            list.Add(items.t5);
        }

        public static void Add<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4, T t5, T t6) items)
        {
            list.Add(items.t0);
            list.Add(items.t1);
            list.Add(items.t2);
            list.Add(items.t3);
            list.Add(items.t4);
            list.Add(items.t5);
            list.Add(items.t6);
        }

        public static void Add<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4, T t5, T t6, T t7) items)
        {
            list.Add(items.t0);
            list.Add(items.t1);
            list.Add(items.t2);
            list.Add(items.t3);
            list.Add(items.t4);
            list.Add(items.t5);
            list.Add(items.t6);
            list.Add(items.t7);
        }
        
        /// <summary>
        /// Clears first and then appends, so the collection ends up holding exactly the given
        /// items, in their order.
        /// </summary>
        public static void ClearAndAdd<T>(this ICollection<T> list, IEnumerable<T> items)
        {
            list.Clear();
            list.AddRangeOrNull(items);
        }
        
        public static void ClearAndAdd<T>(this ICollection<T> list, T t0)
        {
            list.Clear();
            list.Add(t0);
        }
        
        public static void ClearAndAdd<T>(this ICollection<T> list, T t0, T t1)
        {
            list.Clear();
            list.Add(t0, t1);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, T t0, T t1, T t2)
        {
            list.Clear();
            list.Add(t0, t1, t2);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, T t0, T t1, T t2, T t3)
        {
            list.Clear();
            list.Add(t0, t1, t2, t3);
        }
        
        public static void ClearAndAdd<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4)
        {
            list.Clear();
            list.Add(t0, t1, t2, t3, t4);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4, T t5)
        {
            list.Clear();
            list.Add(t0, t1, t2, t3, t4, t5);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4, T t5, T t6)
        {
            list.Clear();
            list.Add(t0, t1, t2, t3, t4, t5, t6);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, T t0, T t1, T t2, T t3, T t4, T t5, T t6, T t7)
        {
            list.Clear();
            list.Add(t0, t1, t2, t3, t4, t5, t6, t7);
        }
        
        public static void ClearAndAdd<T>(this ICollection<T> list, (T t0, T t1) items)
        {
            list.Clear();
            list.Add(items);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, (T t0, T t1, T t2) items)
        {
            list.Clear();
            list.Add(items);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3) items)
        {
            list.Clear();
            list.Add(items);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4) items)
        {
            list.Clear();
            list.Add(items);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4, T t5) items)
        {
            list.Clear();
            list.Add(items);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4, T t5, T t6) items)
        {
            list.Clear();
            list.Add(items);
        }

        public static void ClearAndAdd<T>(this ICollection<T> list, (T t0, T t1, T t2, T t3, T t4, T t5, T t6, T t7) items)
        {
            list.Clear();
            list.Add(items);
        }

        /// <summary>
        /// Empty lists always fail, whatever the clamp option. An index is clamped only on the side
        /// it overflows. For a three-item list, index 5 with UpperBound or Both reads item 2, index
        /// -1 with LowerBound or Both reads item 0, and index 5 with LowerBound alone returns
        /// false. On failure, value is default.
        /// </summary>
        public static bool TryGet<T>(this IList<T> list, int index, out T value, ClampOption clampOption = ClampOption.None)
        {
            // Set before any return so the out parameter holds default on every failure path.
            value = default;
            if (list.Count == 0)
            {
                return false;
            }
            
            if (index < 0)
            {
                if (clampOption == ClampOption.LowerBound || clampOption == ClampOption.Both)
                {
                    index = 0;
                }
                else
                {
                    return false;
                }
            }
            else if (index >= list.Count)
            {
                if (clampOption == ClampOption.UpperBound || clampOption == ClampOption.Both)
                {
                    index = list.Count - 1;
                }
                else
                {
                    return false;
                }
            }

            value = list[index];
            return true;
        }

        /// <summary>
        /// Chooses which out-of-range sides TryGet and TryGetItem clamp to the nearest valid index
        /// instead of failing.
        /// </summary>
        public enum ClampOption
        {
            None,
            LowerBound,
            UpperBound,
            Both
        }
        
        /// <summary>
        /// Returns default on failure, so a miss can't be told apart from a stored default value.
        /// </summary>
        public static T TryGet<T>(this IList<T> list, int index, ClampOption clampOption = ClampOption.None)
        {
            return list.TryGet(index, out var value, clampOption) ? value : default;
        }
        
        /// <summary>
        /// An IList is indexed directly. Any other sequence is enumerated in full into a temporary
        /// list before the index is checked, and the value is read before that list is disposed.
        /// </summary>
        public static bool TryGet<T>(this IEnumerable<T> items, int index, out T value, ClampOption clampOption = ClampOption.None)
        {
            if (items is IList<T> list)
            {
                return list.TryGet(index, out value, clampOption);
            }

            using (var buffer = Buffers.SpawnList(items))
            {
                return buffer.TryGet(index, out value, clampOption);
            }
        }
        
        public static T TryGet<T>(this IEnumerable<T> items, int index, ClampOption clampOption = ClampOption.None)
        {
            return items.TryGet(index, out var value, clampOption) ? value : default;
        }

        /// <summary>
        /// Same bounds and clamping rules as TryGet, for a non-generic IList. Null means a miss, so
        /// a stored null looks like a failure.
        /// </summary>
        public static object TryGetItem(this IList list, int index, ClampOption clampOption = ClampOption.None)
        {
            if (list.Count == 0)
            {
                return null;
            }
            
            if (index < 0)
            {
                if (clampOption == ClampOption.LowerBound || clampOption == ClampOption.Both)
                {
                    index = 0;
                }
                else
                {
                    return null;
                }
            }
            else if (index >= list.Count)
            {
                if (clampOption == ClampOption.UpperBound || clampOption == ClampOption.Both)
                {
                    index = list.Count - 1;
                }
                else
                {
                    return null;
                }
            }
        
            return list[index];
        }
        
        /// <summary>
        /// Succeeds only if the found item is a non-null T. A null slot, a miss, and a wrong type
        /// all give false and default.
        /// </summary>
        public static bool TryGetItemAs<T>(this IList list, int index, out T value, ClampOption clampOption = ClampOption.None)
        {
            var item = list.TryGetItem(index, clampOption);
            if (item is T tObj)
            {
                value = tObj;
                return true;
            }

            value = default;
            return false;
        }
        
        /// <summary>
        /// A null or empty list returns defaultVal instead of throwing.
        /// </summary>
        public static T TryGetFirst<T>(this IList<T> list, T defaultVal = default)
        {
            if (list != null && list.Count > 0) return list[0];
            return defaultVal;
        }
        
        public static T TryGetLast<T>(this IList<T> list, T defaultVal = default)
        {
            if (list != null && list.Count > 0) return list[list.Count - 1];
            return defaultVal;
        }

        /// <summary>
        /// Reads without clamping. Succeeds only when the index is valid and the element is a
        /// non-null TOut.
        /// </summary>
        public static bool TryGetAs<T, TOut>(this IList<T> list, int index, out TOut value)
            where TOut : T
        {
            if (list.TryGet(index, out T baseVal, ClampOption.None) && baseVal is TOut tOut)
            {
                value = tOut;
                return true;
            }

            value = default(TOut);
            return false;
        }

        public static bool TryGetAs<TOut>(this IList<object> list, int index, out TOut value)
        {
            return TryGetAs<object, TOut>(list, index, out value);
        }

        /// <summary>
        /// Throws a plain Exception naming the index and target type when the read or cast fails.
        /// </summary>
        public static TOut TryGetAs<T, TOut>(this IList<T> list, int index) where TOut : T
        {
            if (list.TryGetAs(index, out TOut val))
            {
                return val;
            }
            else
            {
                throw new Exception($"Cannot get index {index} as {typeof(TOut)}");
            }
        }
        
        public static TOut TryGetAs<TOut>(this IList<object> list, int index)
        {
            return TryGetAs<object, TOut>(list, index);
        }

        /// <summary>
        /// A null sequence gives null. Enumerable.ToDictionary throws on a repeated key.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(
            this IEnumerable<(TKey key, TValue value)> list)
        {
            if (list == null) return null;

            return list.ToDictionary(g => g.key, g => g.value);
        }
        
        /// <summary>
        /// An IList is wrapped as it is, so later changes to the source show through the read-only
        /// view. Other sequences are first copied to an array.
        /// </summary>
        public static ReadOnlyCollection<T> ToReadOnly<T>(this IEnumerable<T> list)
        {
            var buffer = list as IList<T> ?? list.ToArray();
            return new ReadOnlyCollection<T>(buffer);
        }
        
        /// <summary>
        /// Each group is copied to an array before wrapping, so the inner collections are
        /// snapshots. A null input returns null.
        /// </summary>
        public static ReadOnlyDictionary<TKey, ReadOnlyCollection<TValue>> ToReadOnlyDictionary<TKey, TValue>
            (this IEnumerable<IGrouping<TKey, TValue>> list)
        {
            if (list == null) return null;
            return list
                .ToDictionary(g => g.Key, g => g.ToArray().ToReadOnly()).ToReadOnly();
        }

        public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TItem, TKey, TValue>
            (this IEnumerable<TItem> list, Func<TItem, TKey> keySelector, Func<TItem, TValue> valueSelector)
        {
            if (list == null) return null;
            return list
                .ToDictionary(keySelector, valueSelector)
                .ToReadOnly();
        }

        /// <summary>
        /// Goes through the tuple ToDictionary above, so duplicate keys throw there.
        /// </summary>
        public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TItem, TKey, TValue>
            (this IEnumerable<(TKey key, TValue value)> list)
        {
            if (list == null) return null;
            return list
                .ToDictionary().ToReadOnly();
        }
        
        /// <summary>
        /// Filtering is deferred, so nulls are skipped each time the result is enumerated.
        /// </summary>
        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> list) where T : class
        {
            return list.Where(_NotNull);
            
            bool _NotNull(T item)
            {
                return item != null;
            }
        }

        /// <summary>
        /// The selector runs lazily, once per element per enumeration, and null results are
        /// dropped.
        /// </summary>
        public static IEnumerable<TResult> NotNull<TSource, TResult>(this IEnumerable<TSource> list,
            Func<TSource, TResult> selector) where TResult : class
        {
            return list.Select(selector).NotNull();
        }

        public static void ForEachDo<T>(this IEnumerable<T> source, Action<T> action)
        {
            // A null action returns without enumerating the source at all.
            if (action == null) return;
            foreach (var item in source)
            {
                action(item);
            }
        }
        
        /// <summary>
        /// A List&lt;T&gt; is sorted in place by its own Sort. Any other IList&lt;T&gt; is copied
        /// into a pooled buffer, sorted there, and then written back by index, so an array works too.
        /// </summary>
        public static void Sort<T>(this IList<T> list, IComparer<T> comparer)
        {
            if (list is List<T> cast)
            {
                cast.Sort(comparer);
            }
            else
            {
                using var buffer = Buffers.SpawnList<T>(list);
                buffer.Sort(comparer);
                
                // The buffer holds the same number of items as the list, so every slot is
                // overwritten with its sorted value.
                for (int i = 0; i < buffer.Count; i++)
                    list[i] = buffer[i];
            }
        }

        public static void Sort<T>(this IList<T> list, Comparison<T> comparison)
        {
            if (list is List<T> cast)
            {
                cast.Sort(comparison);
            }
            else
            {
                using var buffer = Buffers.SpawnList<T>(list);
                buffer.Sort(comparison);
                
                for (int i = 0; i < buffer.Count; i++)
                    list[i] = buffer[i];
            }
        }
        
        public static void Sort<T>(this IList<T> list)
        {
            if (list is List<T> cast)
            {
                cast.Sort();
            }
            else
            {
                using var buffer = Buffers.SpawnList<T>(list);
                buffer.Sort();

                for (int i = 0; i < buffer.Count; i++)
                    list[i] = buffer[i];
            }
        }
        
        /// <summary>
        /// Throws IndexOutOfRangeException on an empty list. Otherwise the first item is returned
        /// after removal, which shifts the rest down in a List.
        /// </summary>
        public static T RemoveFirst<T>(this IList<T> list)
        {
            if (list.Count == 0)
            {
                throw new IndexOutOfRangeException();
            }
            
            var obj = list[0];
            list.RemoveAt(0);
            return obj;
        }
        
        /// <summary>
        /// When n covers the whole list, every item is handed to removedItems and the list is
        /// cleared. Otherwise the survivors are shifted left by n and the tail is trimmed. For
        /// [a,b,c,d,e] with n=2, a and b are collected, slots 0 to 2 become c,d,e, and two
        /// RemoveLast calls leave [c,d,e].
        /// </summary>
        public static void RemoveFirst<T>(this IList<T> list, int n, ICollection<T> removedItems = null)
        {
            if (n >= list.Count)
            {
                removedItems?.AddRangeOrNull(list);
                list.Clear();
                return;
            }
            
            for (int i = 0; i < list.Count; i++)
            {
                if (i < n)
                {
                    // Slot i is read here before the shift below overwrites it in the same step,
                    // so the original first n items are what gets collected.
                    removedItems?.Add(list[i]);
                }

                if (i < list.Count - n)
                {
                    int j = i + n;
                    if (j < list.Count)
                    {
                        list[i] = list[j];
                    }
                }
            }

            for (int i = 0; i < n; i++)
            {
                list.RemoveLast();
            }
        }
        
        /// <summary>
        /// Removes only the first match. With no match, index ends equal to Count and the range
        /// check below removes nothing.
        /// </summary>
        public static void RemoveFirst<T>(this IList<T> list, Predicate<T> match)
        {
            if (match == null) return;
            
            int index = 0;
            foreach (var item in list)
            {
                if (match(item))
                {
                    break;
                }
                
                index++;
            }
            
            if (index >= 0 && index < list.Count)
            {
                list.RemoveAt(index);
            }
        }

        /// <summary>
        /// Throws IndexOutOfRangeException on an empty list, otherwise returns the item it removed.
        /// </summary>
        public static T RemoveLast<T>(this IList<T> list)
        {
            if (list.Count == 0)
            {
                throw new IndexOutOfRangeException();
            }
            
            var obj = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return obj;
        }

        /// <summary>
        /// Compacts in one pass and keeps the order of non-null items. Each non-null item moves
        /// left by the number of nulls seen so far, and its old slot is nulled. [a,null,b,null,c]
        /// becomes [a,b,c,null,null], then two RemoveLast calls trim it to [a,b,c].
        /// </summary>
        public static void RemoveNull<T>(this IList<T> list) where T : class
        {
            if (list == null || list.Count == 0) return;

            int nullCount = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    nullCount++;
                }
                else if (nullCount > 0)
                {
                    list[(i - nullCount)] = list[i];
                    list[i] = null;
                }
            }

            for (int i = 0; i < nullCount; i++)
            {
                RemoveLast(list);
            }
        }

        /// <summary>
        /// Compacts the list in one forward pass over the sorted indices and then trims the tail.
        /// For [a,b,c,d,e] with indices {3,1}, the indices sort to [1,3], a, c and e are written to
        /// slots 0 to 2, and slots 4 and 3 are removed, giving [a,c,e]. When indicesIsOrdered is
        /// false, the caller's index list is sorted in place.
        /// </summary>
        public static void RemoveIndices<T>(this IList<T> list, IList<int> indices, bool indicesIsOrdered = false)
        {
            if (!indicesIsOrdered)
            {
                indices.Sort();
            }

            int writeIndex = 0;
            int i = 0;

            for (int r = 0; r < indices.Count; r++)
            {
                int rowToDelete = indices[r];

                // copy until the item that must be removed
                while (i < list.Count && i != rowToDelete)
                    list[writeIndex++] = list[i++];

                // skip the removed item
                i++;
            }

            // copy remaining items
            while (i < list.Count)
                list[writeIndex++] = list[i++];

            // remove extra trailing items
            for (int j = list.Count - 1; j >= writeIndex; j--)
            {
                list.RemoveAt(j);
            }
        }
        
        /// <summary>
        /// Removes trailing nulls only. Nulls before the last non-null item stay, so
        /// [a,null,b,null,null] becomes [a,null,b].
        /// </summary>
        public static void RemoveNullFromTail<T>(this IList<T> list) where T : class
        {
            if (list != null)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var item = list[i];
                    if (item != null)
                    {
                        break;
                    }

                    list.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// An index at or past the end pads the gap with placeholder and then appends. An index
        /// inside the list overwrites that slot. For a list of count 2, index 4 adds two
        /// placeholders and puts item at 4, index 2 just appends, and index 1 replaces item 1.
        /// </summary>
        public static void AddToIndex<T>(this IList<T> list, T item, int index, T placeholder = default)
        {
            var extraCount = index - list.Count;
            if (extraCount >= 0)
            {
                for (int i = 0; i < extraCount; i++)
                {
                    list.Add(placeholder);
                }

                list.Add(item);
            }
            else
            {
                list[index] = item;
            }
        }
        
        /// <summary>
        /// Appends the items of `items` whose positions are not blacklisted, in order. For items
        /// [a,b,c,d] with blacklist {2,0}, the blacklist sorts to [0,2], and b and d are appended.
        /// The blacklist is sorted in place unless indicesIsOrdered is true.
        /// </summary>
        public static void AddRange_IndexBlackList<T>(
            this IList<T> list, IList<T> items, IList<int> indexBlackList, bool indicesIsOrdered = false)
        {
            if (!indicesIsOrdered)
            {
                indexBlackList.Sort();
            }

            int i = 0;

            for (int r = 0; r < indexBlackList.Count; r++)
            {
                int index = indexBlackList[r];

                // copy until the shouldn't added index
                while (i < items.Count && i != index)
                    list.Add(items[i++]);
                
                // Skips the blacklisted position itself.
                i++;
            }

            // copy remaining items
            while (i < items.Count)
                list.Add(items[i++]);
        }
        
        public static bool IsNullOrEmpty<T>(this IList<T> list)
        {
            return list is null || list.Count == 0;
        }
        
        /// <summary>
        /// Unlike IsNullOrEmpty, a null list makes the Count access throw NullReferenceException.
        /// </summary>
        public static bool IsEmpty<T>(this IList<T> list)
        {
            return list.Count == 0;
        }
        
        public static T First<T>(this IList<T> list)
        {
            return list[0];
        }

        public static T Last<T>(this IList<T> list)
        {
            return list[list.Count - 1];
        }

        /// <summary>
        /// Compares with EqualityComparer&lt;T&gt;.Default. findFirst picks a forward scan for the
        /// lowest matching index or a backward scan for the highest, and -1 means no match.
        /// </summary>
        public static int FindIndex<T>(this IList<T> list, T item, bool findFirst = true)
        {
            var eq = EqualityComparer<T>.Default;

            if (findFirst)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (eq.Equals(item, list[i])) return i;
                }
            }
            else
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (eq.Equals(item, list[i])) return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Returns the smallest non-negative value missing from the set. After sorting, the values
        /// are walked counting up from 0, so repeats and negatives are passed over. For example,
        /// {3, 0, 1} sorts to [0, 1, 3], and 2 is returned. Input [0, 1, 2] returns 3, and empty
        /// input returns 0.
        /// </summary>
        public static int FindNextIndexInSeries(this IEnumerable<int> values)
        {
            using var buffer = Buffers.SpawnList(values);
            if (buffer.Count == 0)
            {
                return 0;
            }

            buffer.Sort();
            int next = 0;
            for (int i = 0; i < buffer.Count; i++)
            {
                if (buffer[i] == next)
                {
                    next++;
                }
            }

            return next;
        }

        /// <summary>
        /// Same gap search as the overload above, applied to the index values that indexGetter
        /// reads from each object. A List&lt;T&gt; source is walked with List&lt;T&gt;'s struct
        /// enumerator, and other sequences with the interface enumerator.
        /// </summary>
        public static int FindNextIndexInSeries<T>(this IEnumerable<T> objs, Func<T, int> indexGetter)
        {
            using var buffer = Buffers.SpawnList<int>();
            
            if (objs is List<T> lst)
            {
                foreach (var obj in lst)
                {
                    buffer.Add(indexGetter(obj));
                }
            }
            else
            {
                foreach (var obj in objs)
                {
                    buffer.Add(indexGetter(obj));
                }
            }
            
            if (buffer.Count == 0)
            {
                return 0;
            }
            
            buffer.Sort();
            int next = 0;
            for (int i = 0; i < buffer.Count; i++)
            {
                if (buffer[i] == next)
                {
                    next++;
                }
            }

            return next;
        }

        /// <summary>
        /// Checks validity of index, (index &lt; 0 || index >= count) is false
        /// </summary>
        public static bool ContainsIndex<T>(this IList<T> list, int index)
        {
            return index >= 0 && index < list.Count;
        }
        
        /// <summary>
        /// Clears the list and then adds count copies of value. For a reference type, every slot
        /// holds the same instance. A count of zero or less leaves the list empty.
        /// </summary>
        public static void Init<T>(this IList<T> list, int count, T value)
        {
            list.Clear();
            for (int i = 0; i < count; i++)
            {
                list.Add(value);
            }
        }

        /// <summary>
        /// Row-major layout: y is the row and x the offset within it. For width 4, index 9 gives
        /// y=2 and x=1.
        /// </summary>
        public static Vector2Int ConvertTo2dIndex(int width, int height, int index)
        {
            var y = index / width;
            var x = index - (y * width);
            return new Vector2Int(x, y);
        }

        /// <summary>
        /// Reverses ConvertTo2dIndex, returning -1 for coordinates outside width by height. For
        /// width 4, (1,2) gives 1 + 4*2 = 9.
        /// </summary>
        public static int ConvertTo1dIndex(int width, int height, Vector2Int index2d)
        {
            var x = index2d.x;
            var y = index2d.y;
            if (x < 0 || x >= width || y < 0 || y >= height) return -1;
            return x + (width * y);
        }

        /// <summary>
        /// Wraps the comma-joined items in braces, so two items give "{a, b}" and an empty sequence
        /// gives "{}".
        /// </summary>
        public static string ToString_Content<T>(this IEnumerable<T> items)
        {
            using var builder = TextBuilder.Spawn();
            builder.Append("{");
            builder.AppendJoin(", ", items, true);
            builder.Append("}");
            return builder.ToString();
        }

        /// <summary>
        /// Swaps mirrored pairs for n/2 steps, so with an odd count the middle item stays put. For
        /// five items, 0 swaps with 4 and 1 swaps with 3.
        /// </summary>
        public static void DoReverse<T>(this IList<T> list)
        {
            int n = list.Count;
            for (int i = 0; i < n / 2; i++)
            {
                var temp = list[i];
                list[i] = list[n - i - 1];
                list[n - i - 1] = temp;
            }
        }
        
        public static void Swap<T>(this IList<T> list, int index1, int index2)
        {
            // Equal indices skip the swap entirely.
            if (index1 != index2)
            {
                var temp = list[index1];
                list[index1] = list[index2];
                list[index2] = temp;
            }
        }
    }
}
