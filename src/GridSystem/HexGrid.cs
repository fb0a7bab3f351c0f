/*
 * Turns hex axial coordinates into 2D grid positions and back, for a layout set by four
 * properties: true hexagons or brick-like square cells, pointy or flat orientation, odd or even
 * offset parity, and whether Size is the center spacing or the hexagon side. GetUnitLength and
 * GetCellSideLength derive from Size the two lengths the placement, vertex and bound methods use.
 * GridPosToCoord inverts CoordToGridPos and rounds to the containing cell, and the offset helpers
 * chain these with the static conversions on AxialHexGridCoord. Unknown enum values lead most
 * methods to throw InvalidOperationException.
 */
using System;
using UnityEngine;

namespace Utility.GridSystem
{
	public class HexGrid : BaseGrid2D<AxialHexGridCoord>
	{
		private static readonly float Sqrt3 = Mathf.Sqrt(3);
		private static readonly float InvSqrt3 = 1f / Mathf.Sqrt(3);

		public enum HexGridModes
		{
			Hexagon, Square
		}

		public enum Orientations
		{
			Pointy, Flat
		}

		public enum OffsetCoordModes
		{
			Odd, Even
		}

		public enum SizeModes
		{
			AxisUnitLength, CellSideLength
		}

		public HexGridModes Mode { get; set; }
		public Orientations Orientation { get; set; }
		public OffsetCoordModes OffsetCoordMode { get; set; }
		public SizeModes SizeMode { get; set; }

		// return distance between the centers of adjacent cells
		public float GetUnitLength()
        {
			// Example: Size = 1 with CellSideLength gives about 1.732, because adjacent hexagon
			// centers lie the side times sqrt(3) apart. Square mode ignores SizeMode.
			switch (Mode)
			{
				case HexGridModes.Hexagon:
					switch (SizeMode)
					{
						case SizeModes.AxisUnitLength:
							return Size;
						case SizeModes.CellSideLength:
							return Size * Sqrt3;
					}
					break;
				case HexGridModes.Square:
					return Size;
			}

			throw new InvalidOperationException();
        }

		// return length of a cell side
		public float GetCellSideLength()
        {
			switch (Mode)
			{
				case HexGridModes.Hexagon:
					switch (SizeMode)
					{
						case SizeModes.AxisUnitLength:
							// Inverse of the Hexagon branch of GetUnitLength: a unit length of
							// 1.732 means a side of about 1.
							return Size * InvSqrt3;
						case SizeModes.CellSideLength:
							return Size;
					}
					break;
				case HexGridModes.Square:
					return Size;
			}

			throw new InvalidOperationException();
		}

		public override void GetCellVerticesGridPos(AxialHexGridCoord coord, System.Collections.Generic.List<Vector2> vertices)
		{
			// Corners are appended to the caller's list without clearing it: six for a hexagon,
			// four for a square.
			var p = CoordToGridPos(coord);
			var sideLength = GetCellSideLength();
			switch (Mode)
			{
				case HexGridModes.Hexagon:
					{
						// The center is lifted onto the XZ plane so a rotation about Unity's Y
						// axis can turn each corner around it; pointy cells start one side further
						// along grid y, flat cells one side along grid x.
						var v = new Vector3(p.x, 0, p.y);
						var v0 = v;
						switch (Orientation)
						{
							case Orientations.Pointy:
								v0 += Vector3.forward * sideLength;
								break;
							case Orientations.Flat:
								v0 += Vector3.right * sideLength; ;
								break;
						}
						var rot = Quaternion.Euler(0.0f, 60.0f, 0.0f);
						vertices.Add(v0.XZ());
						for (var i = 0; i < 5; i++)
						{
							v0 -= v;
							v0 = rot * v0;
							v0 += v;
							vertices.Add(v0.XZ());
						}
					}
					break;
				case HexGridModes.Square:
					{
						var half = sideLength / 2;
						vertices.Add(p + new Vector2(half, half));
						vertices.Add(p + new Vector2(half, -half));
						vertices.Add(p + new Vector2(-half, -half));
						vertices.Add(p + new Vector2(-half, half));
					}
					break;
			}
		}

		public override Vector2 CoordToGridPos(AxialHexGridCoord coord)
		{
			var unitLength = GetUnitLength();
			switch (Mode)
			{
				case HexGridModes.Hexagon:
					switch (Orientation)
					{
						case Orientations.Pointy:
							{
								// Axis r is tilted 60 degrees from q, so each step in r moves half
								// a unit in x and sqrt(3)/2 in y; with unit length 1, (0,1) lands
								// at (0.5, 0.866), one unit from the origin.
								var x = (coord.q + coord.r * 0.5f) * unitLength;
								var y = Sqrt3 * 0.5f * coord.r * unitLength;
								return new Vector2(x, y);
							}
						case Orientations.Flat:
							{
								var x = Sqrt3 * 0.5f * coord.q * unitLength;
								var y = (0.5f * coord.q + coord.r) * unitLength;
								return new Vector2(x, y);
							}
					}
					break;
				case HexGridModes.Square:
					switch (Orientation)
					{
						case Orientations.Pointy:
							{
								// Square mode stacks rows Size apart and shifts each row half a
								// cell per r, so (0,1) sits at (0.5, 1) times Size.
								var x = (coord.q + coord.r * 0.5f) * unitLength;
								var y = coord.r * Size;
								return new Vector2(x, y);
							}
						case Orientations.Flat:
							{
								var x = coord.q * Size;
								var y = (0.5f * coord.q + coord.r) * unitLength;
								return new Vector2(x, y);
							}
					}
					break;
			}

			throw new InvalidOperationException();
		}

		public override AxialHexGridCoord GridPosToCoord(Vector2 pos)
		{
			// Cube rounding: x is q, y is r and -x - y is s; all three are rounded and the one
			// with the largest error is recomputed from the other two so they still sum to zero,
			// which for s happens by returning only rx and rz. Example: x = y = 0.4 rounds to (0,
			// -1, 0); x and z tie at 0.4, so rz becomes 1, giving (0, 1).
			AxialHexGridCoord Round_Hex(float x, float y)
			{
				var rx = Mathf.RoundToInt(x);
				var ry = Mathf.RoundToInt(-x - y);
				var rz = Mathf.RoundToInt(y);

				var xDiff = Mathf.Abs(rx - x);
				var yDiff = Mathf.Abs(ry + x + y);
				var zDiff = Mathf.Abs(rz - y);

				if (xDiff > yDiff && xDiff > zDiff) // always rounds x
					rx = -ry - rz;
				else if (yDiff < zDiff) // always rounds z (never touches x after this branch)
					rz = -rx - ry;

				return new(rx, rz);
			}

			var unitLength = GetUnitLength();
			switch (Mode)
			{
				case HexGridModes.Hexagon:
					switch (Orientation)
					{
						case Orientations.Pointy:
							{
								var x = (pos.x - InvSqrt3 * pos.y) / unitLength;
								var y = 2f * InvSqrt3 * pos.y / unitLength;

								return Round_Hex(x, y);
							}
						case Orientations.Flat:
							{
								var x = 2f * InvSqrt3 * pos.x / unitLength;
								var y = (-InvSqrt3 * pos.x + pos.y) / unitLength;

								return Round_Hex(x, y);
							}
					}
					break;
				case HexGridModes.Square:
					switch (Orientation)
					{
						case Orientations.Pointy:
							{
								// The column is rounded against the unrounded row, then corrected
								// by round(dx + 0.5 * dy) to use the shift of the row actually
								// chosen. Example, Size 1, pos (1.2, 0.6): iy = 1, ix = 1, dx =
								// -0.1, dy = -0.4, the correction rounds -0.3 to 0, so the cell is
								// (1, 1), whose square spans x 1 to 2 and y 0.5 to 1.5.
								var x = (pos.x - 0.5f * pos.y) / unitLength;
								var y = pos.y / unitLength;

								var ix = Mathf.RoundToInt(x);
								var iy = Mathf.RoundToInt(y);

								var dx = x - ix;
								var dy = y - iy;

								ix += Mathf.RoundToInt(dx + 0.5f * dy);

								return new AxialHexGridCoord(ix, iy);
							}

						case Orientations.Flat:
							{
								// Flat counterpart: the column is fixed first and the row is
								// corrected by the column's half-cell shift.
								var x = pos.x / unitLength;
								var y = (-0.5f * pos.x + pos.y) / unitLength;

								var ix = Mathf.RoundToInt(x);
								var iy = Mathf.RoundToInt(y);

								var dx = x - ix;
								var dy = y - iy;

								iy += Mathf.RoundToInt(0.5f * dx + dy);

								return new AxialHexGridCoord(ix, iy);
							}
					}
					break;
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Depends only on Orientation and OffsetCoordMode; Mode affects positions, not this
		/// relabeling of indices.
		/// </summary>
		public Vector2Int AxialToOffsetCoord(AxialHexGridCoord coord)
        {
            switch (Orientation)
            {
				case Orientations.Pointy:
					switch (OffsetCoordMode)
					{
						case OffsetCoordModes.Odd:
							return AxialHexGridCoord.AxialToOffsetCoord_Pointy_Odd(coord);
						case OffsetCoordModes.Even:
							return AxialHexGridCoord.AxialToOffsetCoord_Pointy_Even(coord);
					}
					break;
				case Orientations.Flat:
					switch (OffsetCoordMode)
					{
						case OffsetCoordModes.Odd:
							return AxialHexGridCoord.AxialToOffsetCoord_Flat_Odd(coord);
						case OffsetCoordModes.Even:
							return AxialHexGridCoord.AxialToOffsetCoord_Flat_Even(coord);
					}
					break;
			}

			throw new InvalidOperationException();
        }

		public AxialHexGridCoord OffsetToAxialCoord(Vector2Int offsetCoord)
        {
			switch (Orientation)
			{
				case Orientations.Pointy:
					switch (OffsetCoordMode)
					{
						case OffsetCoordModes.Odd:
							return AxialHexGridCoord.OffsetToAxialCoord_Pointy_Odd(offsetCoord);
						case OffsetCoordModes.Even:
							return AxialHexGridCoord.OffsetToAxialCoord_Pointy_Even(offsetCoord);
					}
					break;
				case Orientations.Flat:
					switch (OffsetCoordMode)
					{
						case OffsetCoordModes.Odd:
							return AxialHexGridCoord.OffsetToAxialCoord_Flat_Odd(offsetCoord);
						case OffsetCoordModes.Even:
							return AxialHexGridCoord.OffsetToAxialCoord_Flat_Even(offsetCoord);
					}
					break;
			}

			throw new InvalidOperationException();
		}

		public Vector2 OffsetCoordToGridPos(Vector2Int offsetCoord)
        {
			var axialCoord = OffsetToAxialCoord(offsetCoord);
			return CoordToGridPos(axialCoord);
        }

		public Vector2Int GridPosToOffsetCoord(Vector2 pos)
        {
			var axialCoord = GridPosToCoord(pos);
			return AxialToOffsetCoord(axialCoord);
        }

		/// <summary>
		/// A pointy hexagon is sqrt(3) sides wide and 2 sides tall, a flat one the reverse.
		/// Example: pointy, side 1, at the origin gives a box from (-0.866, -1) of size 1.732 by 2.
		/// </summary>
		public override Rect GetBound(AxialHexGridCoord coord)
		{
			var p = CoordToGridPos(coord);
			var sideLength = GetCellSideLength();
			switch (Mode)
			{
				case HexGridModes.Hexagon:
					switch (Orientation)
					{
						case Orientations.Pointy:
							return new Rect(p.x - sideLength * Sqrt3 / 2, p.y - sideLength, sideLength * Sqrt3, sideLength * 2);
						case Orientations.Flat:
							return new Rect(p.x - sideLength, p.y - sideLength * Sqrt3 / 2, sideLength * 2, sideLength * Sqrt3);
					}
					break;
				case HexGridModes.Square:
					return new Rect(p.x - sideLength / 2, p.y - sideLength / 2, sideLength, sideLength);
			}

			return default;
		}
	}
}
