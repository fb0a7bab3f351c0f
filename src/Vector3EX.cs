/*
 * Vector3 and Vector3Int helpers for swizzling to 2D, replacing one component, per-component math,
 * rotation, projection, and spherical conversion. Because Vector3 is a value type, each method
 * returns a new vector and leaves the input unchanged.
 */
using UnityEngine;


namespace Utility
{
	public static class Vector3EX
	{
		/// <summary>
		/// Each name lists the source components in output order, e.g. ZX gives (z, x).
		/// </summary>
		public static Vector2 XY(this Vector3 vec) => new Vector2(vec.x, vec.y);
		public static Vector2 XZ(this Vector3 vec) => new Vector2(vec.x, vec.z);
		public static Vector2 YZ(this Vector3 vec) => new Vector2(vec.y, vec.z);
		public static Vector2 YX(this Vector3 vec) => new Vector2(vec.y, vec.x);
		public static Vector2 ZX(this Vector3 vec) => new Vector2(vec.z, vec.x);
		public static Vector2 ZY(this Vector3 vec) => new Vector2(vec.z, vec.y);

		/// <summary>
		/// Returns a copy with one component replaced; the caller must assign it back.
		/// </summary>
		public static Vector3 SetX(this Vector3 vec, float value) { return new Vector3(value, vec.y, vec.z); }
		public static Vector3 SetY(this Vector3 vec, float value) { return new Vector3(vec.x, value, vec.z); }
		public static Vector3 SetZ(this Vector3 vec, float value) { return new Vector3(vec.x, vec.y, value); }

		public static Vector3 TermWiseMultiply(this Vector3 vec, Vector3 value)
		{ return new Vector3(vec.x * value.x, vec.y * value.y, vec.z * value.z); }
		public static Vector3 TermWiseMultiply(this Vector3 vec, float x, float y, float z)
		{ return new Vector3(vec.x * x, vec.y * y, vec.z * z); }

		/// <summary>
		/// angle is in degrees, as Quaternion.AngleAxis expects, around axis through the origin.
		/// </summary>
		public static Vector3 RotateAround(this Vector3 vec, Vector3 axis, float angle)
		{
			return Quaternion.AngleAxis(angle, axis) * vec;
		}
		public static Vector3 Project(this Vector3 vec, Vector3 normal)
		{
			return Vector3.Project(vec, normal);
		}

		/// <summary>
		/// The same min and max bounds apply to every component.
		/// </summary>
		public static Vector3 Clamp(this Vector3 vec , float? min, float? max)
		{
			float x = vec.x.Clamp(min, max);
			float y = vec.y.Clamp(min, max);
			float z = vec.z.Clamp(min, max);
			return new Vector3(x, y, z);
		}
		public static Vector3Int Clamp(this Vector3Int vec, int? min, int? max)
		{
			int x = vec.x.Clamp(min, max);
			int y = vec.y.Clamp(min, max);
			int z = vec.z.Clamp(min, max);
			return new Vector3Int(x, y, z);
		}

		public static Vector3 Abs(this Vector3 vec)
		{
			float x = vec.x.Abs();
			float y = vec.y.Abs();
			float z = vec.z.Abs();
			return new Vector3(x, y, z);
		}
		public static Vector3Int Abs(this Vector3Int vec)
		{
			int x = vec.x.Abs();
			int y = vec.y.Abs();
			int z = vec.z.Abs();
			return new Vector3Int(x, y, z);
		}

		/// <returns>(r, theta, phi)</returns>
		public static Vector3 RectangularToSpherical(this Vector3 vec)
		{
			float r = vec.magnitude;

			// A zero-length vector would divide by zero, so theta is set to 0.
			float theta = r == 0 ? 0 : Mathf.Acos(vec.z / r);
			float phi = Mathf.Atan2(vec.y, vec.x);
			return new Vector3(r, theta, phi);
		}
		/// <summary>
		/// Expects (r, theta, phi) as returned by RectangularToSpherical, with angles in radians.
		/// </summary>
		public static Vector3 SphericalToRectangular(this Vector3 vec)
		{
			float x = vec.x * Mathf.Sin(vec.y) * Mathf.Cos(vec.z);
			float y = vec.x * Mathf.Sin(vec.y) * Mathf.Sin(vec.z);
			float z = vec.x * Mathf.Cos(vec.y);
			return new Vector3(x, y, z);
		}
	}
}
