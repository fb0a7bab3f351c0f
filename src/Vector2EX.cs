/*
 * Vector2 and Vector2Int helpers for signed angles, rotation, per-component math, 3D embedding,
 * and polar conversion, where polar vectors store (radius, angle in radians).
 */
using UnityEngine;


namespace Utility
{
	public static class Vector2EX
	{
		/// <summary>
		/// (-from.y, from.x) is from turned 90 degrees counterclockwise, so a target clockwise from
		/// from gives a positive angle: from (1,0) to (0,1) gives -90. Collinear vectors get sign
		/// -1, so opposite vectors give -180.
		/// </summary>
		public static float AngleTo(this Vector2 from, Vector2 to)
		{
			float sign = (Vector2.Dot(new Vector2(-from.y, from.x), to) < 0) ? 1f : -1f;
			return Vector2.Angle(from, to) * sign;
		}
		public static float AngleTo(this Vector2Int from, Vector2Int to)
		{
			float sign = (Vector2.Dot(new Vector2(-from.y, from.x), to) < 0) ? 1f : -1f;
			return Vector2.Angle(from, to) * sign;
		}

		public static Vector3 Vec3_X0Y(this Vector2 vec) { return new Vector3(vec.x, 0, vec.y); }
		public static Vector3 Vec3_XY0(this Vector2 vec) { return new Vector3(vec.x, vec.y, 0); }

		public static Vector2 TermwiseMultiply(this Vector2 vec, Vector2 value)
		{ return new Vector3(vec.x * value.x, vec.y * value.y); }
		public static Vector2 TermwiseMultiply(this Vector2 vec, float x, float y)
		{ return new Vector3(vec.x * x, vec.y * y); }

		/// <summary>
		/// angle is in radians and positive values turn counterclockwise, e.g. (1,0) by pi/2 gives
		/// about (0,1).
		/// </summary>
		public static Vector2 Rotate(this Vector2 vec, float angle)
		{
			float lastX = vec.x;
			float lastY = vec.y;

			float x = Mathf.Cos(angle) * lastX - Mathf.Sin(angle) * lastY;
			float y = Mathf.Sin(angle) * lastX + Mathf.Cos(angle) * lastY;

			return new Vector2(x, y);
		}
		/// <summary>
		/// Angle is negated and converted from degrees, so a positive Angle turns the vector
		/// clockwise.
		/// </summary>
		public static Vector2 Rotate(this Vector2 vec, Rotation4 rot) => vec.Rotate(-rot.Angle * Mathf.Deg2Rad);
		public static Vector2 Rotate(this Vector2 vec, Rotation6 rot) => vec.Rotate(-rot.Angle * Mathf.Deg2Rad);
		public static Vector2 Rotate(this Vector2 vec, Rotation8 rot) => vec.Rotate(-rot.Angle * Mathf.Deg2Rad);

		/// <summary>
		/// The same bounds apply to both components.
		/// </summary>
		public static Vector2 Clamp(this Vector2 vec, float? min, float? max)
		{
			float x = vec.x.Clamp(min, max);
			float y = vec.y.Clamp(min, max);
			return new Vector2(x, y);
		}
		public static Vector2Int Clamp(this Vector2Int vec, int? min, int? max)
		{
			int x = vec.x.Clamp(min, max);
			int y = vec.y.Clamp(min, max);
			return new Vector2Int(x, y);
		}

		public static Vector2 Abs(this Vector2 vec)
		{
			float x = vec.x.Abs();
			float y = vec.y.Abs();
			return new Vector2(x, y);
		}
		public static Vector2Int Abs(this Vector2Int vec)
		{
			int x = vec.x.Abs();
			int y = vec.y.Abs();
			return new Vector2Int(x, y);
		}

		/// <summary>
		/// Returns (r, theta) with theta from Atan2, in the range -pi to pi; PolarToRectangular
		/// reverses it.
		/// </summary>
		public static Vector2 RectangularToPolar(this Vector2 vec)
		{
			float r = vec.magnitude;
			float theta = Mathf.Atan2(vec.y, vec.x);
			return new Vector2(r, theta);
		}
		public static Vector2 PolarToRectangular(this Vector2 vec)
		{
			float x = vec.x * Mathf.Cos(vec.y);
			float y = vec.x * Mathf.Sin(vec.y);
			return new Vector2(x, y);
		}
	}
}
