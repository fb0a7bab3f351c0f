/*
 * An immutable sphere that rejects negative radii. It offers overlap tests against other spheres,
 * and ray and line intersection through a quadratic solve.
 */
using System;
using Utility.Mathematics;
using UnityEngine;

namespace Utility
{
    public readonly struct Sphere : IEquatable<Sphere>
    {
        public static readonly Sphere Zero = new Sphere(Vector3.zero, 0f);
        public static readonly Sphere UnitSphere = new Sphere(Vector3.zero, 1f);

        #region Data

        public float Radius { get; }
        public Vector3 Center { get; }

        public float Diameter => Radius * 2;
        public float SurfaceArea => 4 * Mathf.PI * Radius * Radius;
        public float Volume => 4f / 3f * Mathf.PI * Radius * Radius * Radius;

        #endregion

        #region Constructor
        
        public Sphere(Vector3 center, float radius)
        {
            if (radius < 0)
            {
                throw new ArgumentException("radius cannot <0");
            }

            Radius = radius;
            Center = center;
        }

        /// <summary>
        /// The Vector2 zero converts implicitly to a Vector3 zero, so the centre is the origin.
        /// </summary>
        public Sphere(float radius) : this(Vector2.zero, radius)
        {
        }

        #endregion

        /// <summary>
        /// All three tests compare the squared centre distance with the squared radius sum, which
        /// avoids a square root: IsOverlap needs it strictly smaller, IsIntersect exactly equal,
        /// and IsContact either.
        /// </summary>
        public bool IsOverlap(Sphere other)
        {
            var d = Radius + other.Radius;
            return (Center - other.Center).sqrMagnitude < d * d;
        }

        public bool IsIntersect(Sphere other)
        {
            var d = Radius + other.Radius;
            return (Center - other.Center).sqrMagnitude == d * d;
        }

        public bool IsContact(Sphere other)
        {
            var d = Radius + other.Radius;
            return (Center - other.Center).sqrMagnitude <= d * d;
        }

        #region IEquatable

        public bool Equals(Sphere other) => Center == other.Center && Radius == other.Radius;


        #endregion

        #region Ray

        public bool LineCast(Ray ray, out float x0, out float x1)
        {
            // Points on the line are origin + t·direction; putting them into |p − center|² = r²
            // gives t² + 2(direction·v)t + |v|² − r² = 0, and the t² coefficient is 1 because
            // Unity's Ray keeps its direction normalized.
            var v = ray.origin - Center;

            var b = 2 * Vector3.Dot(ray.direction, v);
            return MathUtility.TrySolveQuadratic(Vector3.Dot(v, v) - (Radius * Radius), b, 1, out x0, out x1);
        }

        /// <summary>
        /// Takes t1 if it is not negative, else t2, so a hit behind the ray origin is skipped.
        /// </summary>
        public bool RayCast(Ray ray, out float x)
        {
            if (LineCast(ray, out var t1, out var t2))
            {
                if (t1 >= 0)
                {
                    x = t1;
                    return true;
                }
                if (t2 >= 0)
                {
                    x = t2;
                    return true;
                }
            }

            x = 0;
            return false;
        }

        #endregion
    }
}
