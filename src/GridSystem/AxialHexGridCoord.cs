/*
 * Represents a hex cell by two axial integers q and r, with the third cube axis implied as -q - r,
 * and supplies the arithmetic the grid code builds on. Six direction offsets indexed 0 to 5,
 * picked by a Rotation6 code, drive neighbor lookup, ring walking and rotation. Rings and filled
 * circles around the origin are built once per radius into static caches shared by every caller,
 * and circles are assembled from cached rings. Static helpers convert to and from offset
 * coordinates for both orientations and both parities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Utility.GridSystem
{
	// axial coordinates and rotations of a hex grid
	// syntax sugars: Add, Subtract, Multiply, equality, and RotateAround
	// q, r are totally independent. cube representation x = q, z = r, y = -q - r
	[Serializable]
	public struct AxialHexGridCoord : IEquatable<AxialHexGridCoord>
	{
		public static readonly AxialHexGridCoord Zero = new(0, 0);
		/// <summary>
		/// Dir_k + Dir_(k+2) equals Dir_(k+1), for example (1,0) + (0,-1) = (1,-1); GetRing relies
		/// on this to walk from one corner to the next.
		/// </summary>
		public static readonly AxialHexGridCoord Dir_0 = new(1, 0);
		public static readonly AxialHexGridCoord Dir_1 = new(1, -1);
		public static readonly AxialHexGridCoord Dir_2 = new(0, -1);
		public static readonly AxialHexGridCoord Dir_3 = new(-1, 0);
		public static readonly AxialHexGridCoord Dir_4 = new(-1, 1);
		public static readonly AxialHexGridCoord Dir_5 = new(0, 1);
		public static readonly AxialHexGridCoord Flat_UpperRight = Dir_0;
		public static readonly AxialHexGridCoord Flat_LowerRight = Dir_1;
		public static readonly AxialHexGridCoord Flat_Down = Dir_2;
		public static readonly AxialHexGridCoord Flat_LowerLeft = Dir_3;
		public static readonly AxialHexGridCoord Flat_UpperLeft = Dir_4;
		public static readonly AxialHexGridCoord Flat_Up = Dir_5;
		public static readonly AxialHexGridCoord Pointy_Right = Dir_0;
		public static readonly AxialHexGridCoord Pointy_LowerRight = Dir_1;
		public static readonly AxialHexGridCoord Pointy_LowerLeft = Dir_2;
		public static readonly AxialHexGridCoord Pointy_Left = Dir_3;
		public static readonly AxialHexGridCoord Pointy_UpperLeft = Dir_4;
		public static readonly AxialHexGridCoord Pointy_UpperRight = Dir_5;
		/// <summary>
		/// Neighbors[k] is Dir_k, so GetNeighbor can index it directly by DirCode.
		/// </summary>
		public static ReadOnlyCollection<AxialHexGridCoord> Neighbors = new AxialHexGridCoord[] { Dir_0, Dir_1, Dir_2, Dir_3, Dir_4, Dir_5 }.ToReadOnly();

		public int q;
		public int r;

		/// <summary>
		/// Keyed by radius; entries are added on first request and never removed, so later calls
		/// get the same read-only list.
		/// </summary>
		private static readonly Dictionary<int, ReadOnlyCollection<AxialHexGridCoord>> ringCache = new();
		private static readonly Dictionary<int, ReadOnlyCollection<AxialHexGridCoord>> circleCache = new();

		public static AxialHexGridCoord GetNeighbor(Rotation6 rotation) => Neighbors[rotation.DirCode];

		/// <summary>
		/// Half the sum of absolute differences in q, r and the implied s. Example: (0,0) to (2,-1)
		/// gives (2 + 1 + 1) / 2 = 2.
		/// </summary>
		public static int GetDistance(AxialHexGridCoord a, AxialHexGridCoord b) => (Math.Abs(a.q - b.q) + Math.Abs(a.q + a.r - b.q - b.r) + Math.Abs(a.r - b.r)) / 2;

		public static ReadOnlyCollection<AxialHexGridCoord> GetRing(int radius)
		{
			if (radius < 0)
				return Empty<AxialHexGridCoord>.ReadOnlyCollection;

			if (!ringCache.TryGetValue(radius, out var ret))
			{
				var tmp = new List<AxialHexGridCoord>();
				if (radius == 0)
				{
					tmp.Add(Zero);
				}
				else
				{
					// Each side starts at the corner radius * Dir_i and takes radius steps in the
					// direction two indices on, stopping one cell before the next corner, so a
					// ring holds 6 * radius cells. Example, radius 2: side 0 yields (2,0), (2,-1);
					// side 1 starts at (2,-2).
					for (var i = 0; i < 6; i++)
					{
						var cur = radius * GetNeighbor((Rotation6)i);
						var next = GetNeighbor((Rotation6)(i + 2));
						for (var j = 0; j < radius; j++)
						{
							tmp.Add(cur);
							cur += next;
						}
					}
				}

				ret = tmp.ToReadOnly();
				ringCache.Add(radius, ret);
			}

			return ret;
		}

		/// <summary>
		/// Returns cells within radius of the origin, ordered ring by ring outward. Radius 1 gives
		/// 7 cells and radius 2 gives 19. The same cells moved to center are added to collection
		/// when one is given.
		/// </summary>
		public static ReadOnlyCollection<AxialHexGridCoord> GetCircle(AxialHexGridCoord center, int radius, ICollection<AxialHexGridCoord> collection)
		{
			if (radius < 0)
				return Empty<AxialHexGridCoord>.ReadOnlyCollection;

			if (!circleCache.TryGetValue(radius, out var ret))
			{
				var tmp = new List<AxialHexGridCoord>();
				for (var i = 0; i <= radius; i++)
					tmp.AddRange(GetRing(i));

				ret = tmp.ToReadOnly();
				circleCache.Add(radius, ret);
			}

			// The returned list is not moved by center; only the copies added to collection are. A
			// negative radius returns before this, leaving collection untouched.
			if (collection != null)
				foreach (var c in ret)
					collection.Add(center + c);
			return ret;
		}

		public static Vector2Int AxialToOffsetCoord_Flat_Odd(AxialHexGridCoord coord)
		{
			// Subtracting the parity bit q & 1 makes the numerator even, so halving is exact even
			// for negative q, where integer division truncates toward zero. Example: q = -3, r = 0
			// gives row (-3 - 1) / 2 = -2.
			return new Vector2Int(coord.q, coord.r + (coord.q - (coord.q & 1)) / 2);
		}

		public static AxialHexGridCoord OffsetToAxialCoord_Flat_Odd(Vector2Int vec)
		{
			return new AxialHexGridCoord(vec.x, vec.y - (vec.x - (vec.x & 1)) / 2);
		}

		/// <summary>
		/// Adding the parity bit instead shifts odd columns the other way: q = 3, r = -1 gives row
		/// 1 here and 0 in the odd variant.
		/// </summary>
		public static Vector2Int AxialToOffsetCoord_Flat_Even(AxialHexGridCoord coord)
		{
			return new Vector2Int(coord.q, coord.r + (coord.q + (coord.q & 1)) / 2);
		}

		public static AxialHexGridCoord OffsetToAxialCoord_Flat_Even(Vector2Int vec)
		{
			return new AxialHexGridCoord(vec.x, vec.y - (vec.x + (vec.x & 1)) / 2);
		}

		/// <summary>
		/// Pointy variants shift the column by half of r, with the same parity handling.
		/// </summary>
		public static Vector2Int AxialToOffsetCoord_Pointy_Odd(AxialHexGridCoord coord)
		{
			return new Vector2Int(coord.q + (coord.r - (coord.r & 1)) / 2, coord.r);
		}

		public static AxialHexGridCoord OffsetToAxialCoord_Pointy_Odd(Vector2Int vec)
		{
			return new AxialHexGridCoord(vec.x - (vec.y - (vec.y & 1)) / 2, vec.y);
		}

		public static Vector2Int AxialToOffsetCoord_Pointy_Even(AxialHexGridCoord coord)
		{
			return new Vector2Int(coord.q + (coord.r + (coord.r & 1)) / 2, coord.r);
		}

		public static AxialHexGridCoord OffsetToAxialCoord_Pointy_Even(Vector2Int vec)
		{
			return new AxialHexGridCoord(vec.x - (vec.y + (vec.y & 1)) / 2, vec.y);
		}

		public AxialHexGridCoord(int q, int r)
		{
			this.q = q;
			this.r = r;
		}

		public bool Equals(AxialHexGridCoord other) => q == other.q && r == other.r;
		public override bool Equals(object obj) => obj is AxialHexGridCoord p && Equals(p);
		public override string ToString() => $"({q}, {r})";

		public override int GetHashCode()
		{
			var hash = -1997189103;
			hash = hash * -1521134295 + q.GetHashCode();
			hash = hash * -1521134295 + r.GetHashCode();
			return hash;
		}

		public static bool operator ==(AxialHexGridCoord a, AxialHexGridCoord b) => a.Equals(b);
		public static bool operator !=(AxialHexGridCoord a, AxialHexGridCoord b) => !a.Equals(b);
		public static AxialHexGridCoord operator -(AxialHexGridCoord a) => new AxialHexGridCoord(-a.q, -a.r);
		public static AxialHexGridCoord operator +(AxialHexGridCoord a, AxialHexGridCoord b) => new AxialHexGridCoord(a.q + b.q, a.r + b.r);
		public static AxialHexGridCoord operator -(AxialHexGridCoord a, AxialHexGridCoord b) => new AxialHexGridCoord(a.q - b.q, a.r - b.r);
		public static AxialHexGridCoord operator *(int n, AxialHexGridCoord a) => new AxialHexGridCoord(n * a.q, n * a.r);
		public static AxialHexGridCoord operator *(AxialHexGridCoord a, int n) => new AxialHexGridCoord(n * a.q, n * a.r);
		public static implicit operator AxialHexGridCoord((int q, int r) coord) => new AxialHexGridCoord(coord.q, coord.r);

		// rotation use (0,0) as origin, very similar to square grid RotateAround
		public AxialHexGridCoord RotateAround(Rotation6 r, AxialHexGridCoord center = default)
		{
			// Each DirCode step maps Dir_k to Dir_(k+1), for example case 1 sends (1,0) to (1,-1),
			// and every case keeps the distance from the origin. Codes outside 0..5 throw
			// InvalidOperationException.
			static AxialHexGridCoord RotateAroundOrigin(AxialHexGridCoord c, Rotation6 r)
			{
				switch (r.DirCode)
				{
					case 0: // clockwise 0 degree
						return c;

					case 1: // 60 degree
						return new(c.r + c.q, -c.q);

					case 2: // 120 degree
						return new(c.r, -c.q - c.r);

					case 3: // 180 degree
						return -c;

					case 4: // 240 degree
						return new(-c.r - c.q, c.q);

					case 5: // 300 degree
						return new(-c.r, c.q + c.r);

					default:
						throw new InvalidOperationException();
				}
			}

			// Moves center to the origin, rotates, and moves back. Example: (2,0) turned one step
			// around (1,0) goes (1,0), (1,-1), then (2,-1).
			return RotateAroundOrigin(this - center, r) + center;
		}
	}
}
