/*
 * Provides a square grid whose cell (x, y) is centered at (x, y) times Size, its integer
 * coordinate type, and graph types that run the shared pathfinding code over those coordinates.
 * The pathfinder passes every node and edge and estimates remaining cost with Manhattan distance.
 * SquareGridCoord mirrors the hex coordinate type: direction offsets ordered to match Rotation4
 * and Rotation8 codes, square and circle cell sets built once per radius into static caches, value
 * equality and arithmetic, and rotation by quarter turns around a center.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utility.GraphSystem;

namespace Utility.GridSystem
{
	/// <summary>
	/// Empty subclasses that fix the shared graph types' generic parameters to SquareGridCoord.
	/// </summary>
	public class SquareGridGraph : BasePathGraph<SquareGridCoord, SquareGridGraphNode, SquareGridGraphEdge>
	{
	}

	public class SquareGridGraphNode : BasePathGraphNode<SquareGridCoord, SquareGridGraph, SquareGridGraphEdge>
	{
	}

	public class SquareGridGraphEdge : BasePathGraphEdge<SquareGridCoord, SquareGridGraph, SquareGridGraphNode>
	{
	}

	public class SquareGridGraphPathfinder : BaseGraphPathfinder<SquareGridCoord>
	{
		public override bool CanPassEdge(BasePathGraph<SquareGridCoord> graph, BasePathGraphEdge<SquareGridCoord> edge)
		{
			return true;
		}

		public override bool CanPassNode(BasePathGraph<SquareGridCoord> graph, BasePathGraphNode<SquareGridCoord> node)
		{
			return true;
		}

		public override float GetHeuristic(BasePathGraph<SquareGridCoord> graph, BasePathGraphNode<SquareGridCoord> from, BasePathGraphNode<SquareGridCoord> to)
		{
			// Manhattan distance between the two node keys serves as the remaining-cost estimate.
			return SquareGridCoord.GetManhattanDistance(from.Key, to.Key);
		}
	}

	public class SquareGrid : BaseGrid2D<SquareGridCoord>
	{
		public override void GetCellVerticesGridPos(SquareGridCoord coord, List<Vector2> vertices)
		{
			var p = CoordToGridPos(coord);
			// Corners are appended to the caller's list, starting at upper right and going through
			// lower right, lower left and upper left.
			var d = Size / 2;
			vertices.Add(p + new Vector2(d, d));
			vertices.Add(p + new Vector2(d, -d));
			vertices.Add(p + new Vector2(-d, -d));
			vertices.Add(p + new Vector2(-d, d));
		}

		public override Vector2 CoordToGridPos(SquareGridCoord coord)
		{
			return new Vector2(coord.x * Size, coord.y * Size);
		}

		public override SquareGridCoord GridPosToCoord(Vector2 pos)
		{
			// Rounds to the nearest center, so points within half a Size of a center map to its
			// cell; exact midpoints follow Mathf.RoundToInt, which rounds halves to even.
			var x = Mathf.RoundToInt(pos.x / Size);
			var y = Mathf.RoundToInt(pos.y / Size);
			return new SquareGridCoord(x, y);
		}

		public override Rect GetBound(SquareGridCoord coord)
		{
			var p = CoordToGridPos(coord);
			var d = Size / 2;
			return new Rect(p.x - d, p.y - d, Size, Size);
		}
	}

	[Serializable]
	public struct SquareGridCoord : IEquatable<SquareGridCoord>
	{
		public static readonly SquareGridCoord Zero = new(0, 0);
		public static readonly SquareGridCoord Right = new(1, 0);
		public static readonly SquareGridCoord Down = new(0, -1);
		public static readonly SquareGridCoord Left = new(-1, 0);
		public static readonly SquareGridCoord Up = new(0, 1);
		public static readonly SquareGridCoord UpperRight = new(1, 1);
		public static readonly SquareGridCoord LowerRight = new(1, -1);
		public static readonly SquareGridCoord UpperLeft = new(-1, 1);
		public static readonly SquareGridCoord LowerLeft = new(-1, -1);
		/// <summary>
		/// Both lists start at Up and go through Right, matching the DirCode order of the
		/// GetNeighbor overloads.
		/// </summary>
		public static ReadOnlyCollection<SquareGridCoord> Neighbors4 { get; } = new List<SquareGridCoord> { Up, Right, Down, Left }.ToReadOnly();
		public static ReadOnlyCollection<SquareGridCoord> Neighbors8 { get; } = new List<SquareGridCoord> { Up, UpperRight, Right, LowerRight, Down, LowerLeft, Left, UpperLeft }.ToReadOnly();

		public int x;
		public int y;

		private static readonly Dictionary<int, ReadOnlyCollection<SquareGridCoord>> squareCache = new();
		private static readonly Dictionary<int, ReadOnlyCollection<SquareGridCoord>> circleCache = new();

		public static SquareGridCoord GetNeighbor(Rotation4 rotation)
		{
			// Codes outside 0..3 throw ArgumentException; the Rotation8 overload does the same
			// outside 0..7.
			switch (rotation.DirCode)
			{
				case 0:
					return Up;
				case 1:
					return Right;
				case 2:
					return Down;
				case 3:
					return Left;
				default:
					throw new ArgumentException(nameof(rotation));
			}
		}

		public static SquareGridCoord GetNeighbor(Rotation8 rotation)
		{
			switch (rotation.DirCode)
			{
				case 0:
					return Up;
				case 1:
					return UpperRight;
				case 2:
					return Right;
				case 3:
					return LowerRight;
				case 4:
					return Down;
				case 5:
					return LowerLeft;
				case 6:
					return Left;
				case 7:
					return UpperLeft;
				default:
					throw new ArgumentException(nameof(rotation));
			}
		}

		public static int GetManhattanDistance(SquareGridCoord a, SquareGridCoord b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);

		public static ReadOnlyCollection<SquareGridCoord> GetSquare(int radius)
		{
			if (radius < 0)
				return Empty<SquareGridCoord>.ReadOnlyCollection;

			if (!squareCache.TryGetValue(radius, out var ret))
			{
				var tmp = new List<SquareGridCoord>();

				// Cells come column by column from (-radius, -radius), (2 * radius + 1) squared in
				// all: 9 for radius 1.
				for (var i = -radius; i <= radius; i++)
					for (var j = -radius; j <= radius; j++)
						tmp.Add((i, j));

				ret = tmp.ToReadOnly();
				squareCache.Add(radius, ret);
			}

			return ret;
		}

		public static ReadOnlyCollection<SquareGridCoord> GetCircle(int radius)
		{
			if (radius < 0)
				return Empty<SquareGridCoord>.ReadOnlyCollection;

			if (!circleCache.TryGetValue(radius, out var ret))
			{
				var tmp = new List<SquareGridCoord>();

				for (var i = -radius; i <= radius; i++)
					for (var j = -radius; j <= radius; j++)
						if (Mathf.RoundToInt(Mathf.Sqrt(i * i + j * j)) <= radius)
							tmp.Add((i, j));

				ret = tmp.ToReadOnly();
				circleCache.Add(radius, ret);
			}

			return ret;
		}

		public SquareGridCoord(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public bool Equals(SquareGridCoord other) => x == other.x && y == other.y;
		public override bool Equals(object obj) => obj is SquareGridCoord p && Equals(p);
		public override string ToString() => $"({x}, {y})";

		public override int GetHashCode()
		{
			// Same combining scheme as AxialHexGridCoord; equal coordinates always hash equal.
			var hash = -1997189103;
			hash = hash * -1521134295 + x.GetHashCode();
			hash = hash * -1521134295 + y.GetHashCode();
			return hash;
		}

		public static bool operator ==(SquareGridCoord a, SquareGridCoord b) => a.Equals(b);
		public static bool operator !=(SquareGridCoord a, SquareGridCoord b) => !a.Equals(b);
		public static SquareGridCoord operator -(SquareGridCoord a) => new SquareGridCoord(-a.x, -a.y);
		public static SquareGridCoord operator +(SquareGridCoord a, SquareGridCoord b) => new SquareGridCoord(a.x + b.x, a.y + b.y);
		public static SquareGridCoord operator -(SquareGridCoord a, SquareGridCoord b) => new SquareGridCoord(a.x - b.x, a.y - b.y);
		public static SquareGridCoord operator *(int n, SquareGridCoord a) => new SquareGridCoord(n * a.x, n * a.y);
		public static SquareGridCoord operator *(SquareGridCoord a, int n) => new SquareGridCoord(n * a.x, n * a.y);
		public static implicit operator SquareGridCoord((int x, int y) coord) => new SquareGridCoord(coord.x, coord.y);

		// (0,0) is used as rotation origin
		public SquareGridCoord RotateAround(Rotation4 r, SquareGridCoord center = default)
		{
			static SquareGridCoord RotateAroundOrigin(SquareGridCoord c, Rotation4 r)
			{
				// Quarter turns in DirCode order: case 1 sends Up (0,1) to Right (1,0), so one
				// step advances through Neighbors4. Codes outside 0..3 throw
				// InvalidOperationException.
				switch (r.DirCode)
				{
					case 0: // clockwise 0 degree
						return c;

					case 1: // 90 degree
						return new(c.y, -c.x);

					case 2: // 180 degree
						return -c;

					case 3: // 270 degree
						return new(-c.y, c.x);

					default:
						throw new InvalidOperationException();
				}
			}

			// Example: (2,1) turned one step around (1,1) has offset (1,0), which becomes (0,-1),
			// giving (1,0).
			return RotateAroundOrigin(this - center, r) + center;
		}
	}
}
