/*
 * Extension methods that add items to any ICollection<T>: all of them, only those the collection
 * lacks, or only non-null references, plus a null-or-empty test. AddRangeUnique sends each item
 * through AddUnique, so duplicates are judged by the collection's own Contains.
 */
using System.Collections.Generic;

namespace Utility
{
	public static class ICollectionEX
	{
		/// <summary>
		/// 添加多项，如果集合为null则忽略调用（参数可null或为空）
		/// </summary>
		public static void AddRangeOrNull<T>(this ICollection<T> list, IEnumerable<T> items)
		{
			if (items == null)
				return;
			// An IList<T> is walked by index rather than through an enumerator.
			if (items is IList<T> itemList)
			{
				for (int i = 0, count = itemList.Count; i < count; i++)
				{
					list.Add(itemList[i]);
				}
			}
			else
			{
				foreach (var item in items)
				{
					list.Add(item);
				}
			}
		}

		/// <summary>
		/// 添加多项，如果集合为null则忽略调用（如果数组为null或为空则忽略）
		/// </summary>
		public static void AddRangeOrNull<T>(this ICollection<T> list, params T[] items)
		{
			// The cast selects the IEnumerable<T> overload instead of recursing here, so a null
			// array returns with nothing added.
			AddRangeOrNull(list, items as IEnumerable<T>);
		}

		/// <summary>
		/// 添加结果表示是否确切添加，如果已存在相同项则不添加，返回false
		/// </summary>
		public static bool AddUnique<T>(this ICollection<T> list, T item)
		{
			// Duplicates within items are skipped too: adding [1, 1] to an empty collection adds 1
			// once, since the second Contains sees the first.
			if (!list.Contains(item))
			{
				list.Add(item);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 添加多项不会添加重复项，如果集合为null则忽略调用（参数可null或为空）
		/// </summary>
		public static void AddRangeUnique<T>(this ICollection<T> list, IEnumerable<T> items)
		{
			if (items == null)
				return;
			if (items is IList<T> itemList)
			{
				for (int i = 0; i < itemList.Count; i++)
				{
					AddUnique(list, itemList[i]);
				}
			}
			else
			{
				foreach (var item in items)
				{
					AddUnique(list, item);
				}
			}
		}

		public static bool AddIfNotNull<T>(this ICollection<T> collection, T item) where T : class
		{
			if (item == null)
				return false;

			collection.Add(item);
			return true;
		}

		/// <summary>
		/// Determines whether the specified collection is null or empty.
		/// </summary>
		/// <returns>如果为null或空返回true否则false</returns>
		public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
		{
			// Count is read only when collection is not null.
			return collection == null || collection.Count == 0;
		}
	}
}
