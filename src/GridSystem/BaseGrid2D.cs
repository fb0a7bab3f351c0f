using System.Collections.Generic;
using UnityEngine;

namespace Utility.GridSystem
{
	/// <summary>
	/// Maps grid coordinates to positions on a 2D plane and back; Size scales the cells.
	/// </summary>
	public abstract class BaseGrid2D<TCoord>
	{
		public float Size { get; set; }

		/// <summary>
		/// Appends the corners of the cell to vertices.
		/// </summary>
		public abstract void GetCellVerticesGridPos(TCoord coord, List<Vector2> vertices);
		public abstract Vector2 CoordToGridPos(TCoord coord);
		public abstract TCoord GridPosToCoord(Vector2 pos);
		public abstract Rect GetBound(TCoord coord);
	}
}
