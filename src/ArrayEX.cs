/*
 * Extension helpers for one-, two- and three-dimensional arrays: bounds checks, non-throwing
 * reads, filling, index and value enumeration, copying overlaps and converting between flat and
 * grid layouts. The int-index overloads do the work, and the Vector2Int/Vector3Int overloads
 * forward to them with x as the first dimension, y as the second and z as the third. TryGet relies
 * on ContainsIndex, so an out-of-range index gives false and default instead of an exception. The
 * flat/grid conversions use ListEX index mapping and treat the first dimension as y and the second
 * as x.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
	/// <summary>
	/// 数组扩展
	/// </summary>
	static public class ArrayEX
	{
		/// <summary>
		/// Both bounds are checked, so negative indices return false; e.g. length 3 accepts 0 to 2
		/// and rejects -1 and 3.
		/// </summary>
		static public bool ContainsIndex<T>(this T[] array, int i0)
			=> i0 >= 0 && i0 < array.Length;

		static public bool ContainsIndex<T>(this T[,] array, int i0, int i1)
			=> i0 >= 0 && i0 < array.GetLength(0)
			&& i1 >= 0 && i1 < array.GetLength(1);
		static public bool ContainsIndex<T>(this T[,,] array, int i0, int i1, int i2)
			=> i0 >= 0 && i0 < array.GetLength(0)
			&& i1 >= 0 && i1 < array.GetLength(1)
			&& i2 >= 0 && i2 < array.GetLength(2);

		static public bool ContainsIndex<T>(this T[,] array, Vector2Int index)
			=> array.ContainsIndex(index.x, index.y);
		static public bool ContainsIndex<T>(this T[,,] array, Vector3Int index)
			=> array.ContainsIndex(index.x, index.y, index.z);

		/// <summary>
		/// Out of range gives false with default(T), so callers must check the bool, since default
		/// may also be a stored element.
		/// </summary>
		static public bool TryGet<T>(this T[] array, int i0, out T value)
		{
			if (array.ContainsIndex(i0))
			{
				value = array[i0];
				return true;
			}
			else
			{
				value = default;
				return false;
			}
		}

		static public bool TryGet<T>(this T[,] array, int i0, int i1, out T value)
		{
			if (array.ContainsIndex(i0, i1))
			{
				value = array[i0, i1];
				return true;
			}
			else
			{
				value = default;
				return false;
			}
		}

		static public bool TryGet<T>(this T[,,] array, int i0, int i1, int i2, out T value)
		{
			if (array.ContainsIndex(i0, i1, i2))
			{
				value = array[i0, i1, i2];
				return true;
			}
			else
			{
				value = default;
				return false;
			}
		}

		static public bool TryGet<T>(this T[,] array, Vector2Int index, out T value)
			=> array.TryGet(index.x, index.y, out value);

		static public bool TryGet<T>(this T[,,] array, Vector3Int index, out T value)
			=> array.TryGet(index.x, index.y, index.z, out value);

		static public void SetAll<T>(this T[] array, T val)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = val;
			}
		}

		static public void SetAll<T>(this T[,] array, T val)
		{
			int length0 = array.GetLength(0);
			int length1 = array.GetLength(1);
			for (int i = 0; i < length0; i++)
			{
				for (int j = 0; j < length1; j++)
				{
					array[i, j] = val;
				}
			}
		}

		static public void SetAll<T>(this T[,,] array, T val)
		{
			int length0 = array.GetLength(0);
			int length1 = array.GetLength(1);
			int length2 = array.GetLength(2);
			for (int i = 0; i < length0; i++)
			{
				for (int j = 0; j < length1; j++)
				{
					for (int k = 0; k < length2; k++)
					{
						array[i, j, k] = val;
					}
				}
			}
		}

		/// <summary>
		/// Non-generic fill for any rank; val is boxed, and SetValue throws if it cannot be stored
		/// as the element type. Ranks 1 to 3 use direct loops, and higher ranks go to the default
		/// case.
		/// </summary>
		static public void SetAll(this Array array, object val)
		{
			int dimCount = array.Rank;
			// indices is a single buffer reused by every CalcIndices call; SetValue reads it at
			// once, so overwriting it on the next iteration does no harm.
			int[] indices = new int[array.Rank];
			switch (dimCount)
			{
				case 1:
					for (int i = 0; i < array.Length; i++)
					{
						array.SetValue(val, i);
					}
					break;
				case 2:
					{
						int length0 = array.GetLength(0);
						int length1 = array.GetLength(1);
						for (int i = 0; i < length0; i++)
						{
							for (int j = 0; j < length1; j++)
							{
								array.SetValue(val, i, j);
							}
						}
					}
					break;
				case 3:
					{
						int length0 = array.GetLength(0);
						int length1 = array.GetLength(1);
						int length2 = array.GetLength(2);
						for (int i = 0; i < length0; i++)
						{
							for (int j = 0; j < length1; j++)
							{
								for (int k = 0; k < length2; k++)
								{
									array.SetValue(val, i, j, k);
								}
							}
						}
						break;
					}
				default:
					for (int index = 0; index < array.Length; index++)
                    {
						array.SetValue(val, CalcIndices(index));
					}
					break;
			}

			// Turns a flat row-major position into per-dimension indices, with the last dimension
			// varying fastest. E.g. lengths [2,3,4,5] and index 37: 37%5=2, 7%4=3, 1%3=1, 0%2=0
			// gives [0,1,3,2], and 1*20+3*5+2 = 37.
			int[] CalcIndices(int index)
			{
				for (var dim = array.Rank - 1; dim >= 0; dim--)
				{
					int length = array.GetLength(dim);
					indices[dim] = index % length;
					index /= length;
				}
				return indices;
			}
		}

		/// <summary>
		/// Unlike TryGet, these index directly and throw IndexOutOfRangeException when the index is
		/// outside the array.
		/// </summary>
		static public T Get<T>(this T[,] array, Vector2Int index)
			=> array[index.x, index.y];

		static public T Get<T>(this T[,,] array, Vector3Int index)
			=> array[index.x, index.y, index.z];

		static public void Set<T>(this T[,] array, Vector2Int index, T value)
			=> array[index.x, index.y] = value;

		static public void Set<T>(this T[,,] array, Vector3Int index, T value)
			=> array[index.x, index.y, index.z] = value;

		//遍历

		static public IEnumerable<(int i, TItem item)> IndexValuePairs<TItem>(this TItem[] array)
		{
			// Lazy iterator: elements are read as the caller advances, so writes made during
			// enumeration show up in later items.
			for (int i = 0; i < array.Length; i++)
			{
				yield return (i, array[i]);
			}
		}
		static public IEnumerable<(Vector2Int index, TItem item)> IndexValuePairs<TItem>(this TItem[,] array)
		{
			int length0 = array.GetLength(0);
			int length1 = array.GetLength(1);
			for (int i = 0; i < length0; i++)
			{
				for (int j = 0; j < length1; j++)
				{
					yield return (new Vector2Int(i, j), array[i, j]);
				}
			}
		}
		static public IEnumerable<(Vector3Int index, TItem item)> IndexValuePairs<TItem>(this TItem[,,] array)
		{
			int length0 = array.GetLength(0);
			int length1 = array.GetLength(1);
			int length2 = array.GetLength(2);
			for (int i = 0; i < length0; i++)
			{
				for (int j = 0; j < length1; j++)
				{
					for (int k = 0; k < length2; k++)
					{
						yield return (new Vector3Int(i, j, k), array[i, j, k]);
					}
				}
			}
		}

		/// <summary>
		/// Indices come in the same order as IndexValuePairs, with the last dimension varying
		/// fastest.
		/// </summary>
		static public IEnumerable<int> Indices<TItem>(this TItem[] array)
		{
			for (int i = 0; i < array.Length; i++)
			{
				yield return i;
			}
		}
		static public IEnumerable<Vector2Int> Indices<TItem>(this TItem[,] array)
		{
			int length0 = array.GetLength(0);
			int length1 = array.GetLength(1);
			for (int i = 0; i < length0; i++)
			{
				for (int j = 0; j < length1; j++)
				{
					yield return new Vector2Int(i, j);
				}
			}
		}
		static public IEnumerable<Vector3Int> Indices<TItem>(this TItem[,,] array)
		{
			int length0 = array.GetLength(0);
			int length1 = array.GetLength(1);
			int length2 = array.GetLength(2);
			for (int i = 0; i < length0; i++)
			{
				for (int j = 0; j < length1; j++)
				{
					for (int k = 0; k < length2; k++)
					{
						yield return new Vector3Int(i, j, k);
					}
				}
			}
		}

		/// <summary>
		/// Copies from targetArray into the receiver, which is overwritten, and copies only the
		/// overlap. E.g. a receiver of length 5 and a source of length 3 overwrite elements 0 to 2
		/// and leave 3 and 4.
		/// </summary>
		static public void CopyBlock<T>(this T[] array, T[] targetArray)
		{
			int length_array = array.Length;
			int length_targetArray = targetArray.Length;

			int length = Math.Min(length_array, length_targetArray);

			for (int i = 0; i < length; i++)
			{
				array[i] = targetArray[i];
			}
		}
		/// <summary>
		/// The same overlap rule applies per dimension: a 3x5 receiver and a 4x2 source copy the
		/// 3x2 block at [0..2, 0..1].
		/// </summary>
		static public void CopyBlock<T>(this T[,] array, T[,] targetArray)
		{
			int length_array_y = array.GetLength(0);
			int length_array_x = array.GetLength(1);

			int length_targetArray_y = targetArray.GetLength(0);
			int length_targetArray_x = targetArray.GetLength(1);

			int length_y = Math.Min(length_array_y, length_targetArray_y);
			int length_x = Math.Min(length_array_x, length_targetArray_x);

			for (int y = 0; y < length_y; y++)
			{
				for (int x = 0; x < length_x; x++)
				{
					array[y, x] = targetArray[y, x];
				}
			}
		}

		/// <summary>
		/// Dimension 0 is treated as rows (y, counted by length) and dimension 1 as columns (x,
		/// counted by width); each cell's flat position comes from ListEX.ConvertTo1dIndex.
		/// </summary>
		static public T[] ConvertTo1D<T>(this T[,] array)
		{
			int length = array.GetLength(0);
			int width = array.GetLength(1);

			T[] array1d = new T[width * length];

			for (int y = 0; y < length; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int index_1d = ListEX.ConvertTo1dIndex(width, length, new Vector2Int(x, y));
					array1d[index_1d] = array[y, x];
				}
			}

			return array1d;
		}
		/// <summary>
		/// The result is [height, width], filled from the first min(array.Length, height*width)
		/// items, with positions from ListEX.ConvertTo2dIndex. E.g. 5 items into width 2, height 2
		/// copy only 4, while 3 items leave one cell at default.
		/// </summary>
		static public T[,] ConvertTo2D<T>(this T[] array, int width, int height)
		{
			int count = Math.Min(array.Length, height * width);
			T[,] arr = new T[height, width];
			for (int i = 0; i < count; i++)
			{
				Vector2Int index = ListEX.ConvertTo2dIndex(width, height, i);
				arr[index.y, index.x] = array[i];
			}
			return arr;
		}
	}
}
