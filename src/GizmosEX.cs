using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
	public static class GizmosEX
	{
		#region shape
		/// <summary>
		/// Draws a rectangle lying in the plane whose up is normal, with its size.y side running
		/// along forward. The unit corners at ±1 are scaled by half the size, so size (4, 2) gives
		/// corners at ±2 across and ±1 along forward.
		/// </summary>
		public static void DrawRect(Vector3 position, Vector2 size, Vector3 normal, Vector3 forward)
		{
			var rot = Quaternion.LookRotation(forward, normal);
			// A zero y scale flattens the shape onto the plane.
			var scale = new Vector3(size.x, 0, size.y) * 0.5f;

			var matrix = Matrix4x4.TRS(position, rot, scale);

			var p0 = matrix.MultiplyPoint(new Vector3(1, 0, 1));
			var p1 = matrix.MultiplyPoint(new Vector3(1, 0, -1));
			var p2 = matrix.MultiplyPoint(new Vector3(-1, 0, -1));
			var p3 = matrix.MultiplyPoint(new Vector3(-1, 0, 1));

			Gizmos.DrawLine(p0, p1);
			Gizmos.DrawLine(p1, p2);
			Gizmos.DrawLine(p2, p3);
			Gizmos.DrawLine(p3, p0);
		}

		public static void DrawPolygon(Vector3 position, int edgeCount, float radius, Vector3 normal, Vector3 forward)
		{
			if (edgeCount < 3)
				return;

			// forward must not be parallel to normal, or the rotation is undefined.
			var rot = Quaternion.LookRotation(forward, normal);
			var scale = new Vector3(radius, 0, radius);
			var matrix = Matrix4x4.TRS(position, rot, scale);

			// Each step turns the vertex about the local up axis. For example, edgeCount 4 gives
			// 90° steps.
			var r = Quaternion.Euler(0, 360.0f / edgeCount, 0);
			// The first vertex lies at radius along forward.
			var v = new Vector3(0, 0, 1);
			for (var i = 0; i < edgeCount; ++i)
			{
				var next = r * v;

				var v0 = matrix.MultiplyPoint(v);
				var v1 = matrix.MultiplyPoint(next);
				v = next;

				Gizmos.DrawLine(v0, v1);
			}
		}

		public static void DrawCircle(Vector3 position, float radius, Vector3 normal, int segments = 24)
		{
			// Crossing normal with Vector3.forward yields zero when normal is ±forward, so those
			// two cases take up as the forward axis.
			var forward = normal == Vector3.forward || normal == Vector3.back ? Vector3.up : Vector3.Cross(normal, Vector3.forward);
			DrawPolygon(position, segments, radius, normal, forward);
		}

		/// <summary>
		/// Points are placed on the local XZ plane and rotated about the origin only.
		/// </summary>
		public static void DrawSegments2D(IList<Vector2> points, bool asLoop, Vector3 normal, Vector3 forward)
		{
			if (points.Count <= 1)
				return;
			var q = Quaternion.LookRotation(forward, normal);
			for (int i = 0; i < points.Count - 1; i++)
			{
				var a = q * points[i].Vec3_X0Y();
				var b = q * points[i + 1].Vec3_X0Y();
				Gizmos.DrawLine(a, b);
			}
			if (asLoop)
			{
				var a = q * points[points.Count - 1].Vec3_X0Y();
				var b = q * points[0].Vec3_X0Y();
				Gizmos.DrawLine(a, b);
			}
		}

		public static void DrawSegments(IList<Vector3> points, bool asLoop)
		{
			if (points.Count <= 1)
				return;
			for (int i = 0; i < points.Count - 1; i++)
			{
				Gizmos.DrawLine(points[i], points[i + 1]);
			}
			if (asLoop)
			{
				Gizmos.DrawLine(points[points.Count - 1], points[0]);
			}
		}

		public static void DrawWireCube(float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
		{
			// Swapping lets callers pass bounds in either order. For example, xMin 3 and xMax 1
			// give center 2 and size 2.
			OrderMinMax(ref xMin, ref xMax);
			OrderMinMax(ref yMin, ref yMax);
			OrderMinMax(ref zMin, ref zMax);
			var center = new Vector3(xMax + xMin, yMax + yMin, zMax + zMin) / 2;
			var size = new Vector3(xMax - xMin, yMax - yMin, zMax - zMin);
			Gizmos.DrawWireCube(center, size);
		}

		public static void DrawWireCube(Vector2 xRange, Vector2 yRange, Vector2 zRange)
		{
			DrawWireCube(xRange.x, xRange.y, yRange.x, yRange.y, zRange.x, zRange.y);
		}

		public static void DrawWireCube(Vector3 min, Vector3 max)
		{
			DrawWireCube(min.x, max.x, min.y, max.y, min.z, max.z);
		}

		internal static void OrderMinMax(ref float min, ref float max)
		{
			if (min > max)
			{
				var t = min;
				min = max;
				max = t;
			}
		}
		#endregion

		#region Text
		static GUIStyle _textStyle;
		static GUIStyle TextStyle
		{
			get
			{
				if (_textStyle == null)
				{
					_textStyle = new GUIStyle();
				}
				return _textStyle;
			}
		}

		public static void DrawText(Vector3 position, string text)
		{
#if UNITY_EDITOR
			UnityEditor.Handles.Label(position, text, TextStyle);
#endif
		}
		#endregion

		#region MatrixScope
		/// <summary>
		/// Use with using. The given matrix is applied in the space of the current Gizmos.matrix,
		/// so scopes nest, and Dispose puts back the matrix from before.
		/// </summary>
		public struct MatrixScope : System.IDisposable
		{
			Matrix4x4 oldM;

			public static MatrixScope New(Matrix4x4 matrix)
			{
				var ms = new MatrixScope();
				ms.oldM = Gizmos.matrix;
				Gizmos.matrix = Gizmos.matrix * matrix;
				return ms;
			}

			public void Dispose()
			{
				Gizmos.matrix = oldM;
			}
		}
		#endregion
	}
}
