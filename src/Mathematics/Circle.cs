/*
 * Immutable 2D circle with a center and a non-negative radius, giving size measures, pairwise
 * tests that compare squared center distance with the squared radius sum, and ray hits found by
 * solving a quadratic. RayCast builds on LineCast, taking the first root if it is non-negative and
 * otherwise the second.
 */
using System;
using UnityEngine;

namespace Utility.Mathematics
{
    public readonly struct Circle : IEquatable<Circle>
    {
        public static readonly Circle Zero = new Circle(Vector2.zero, 0);
        public static readonly Circle UnitCircle = new Circle(Vector2.zero, 1);

        public Circle(Vector2 center, float radius)
        {
            // A zero radius is allowed, as Zero uses it; only negative values throw.
            if (radius < 0) throw new ArgumentException("radius cannot <0");
            Radius = radius;
            Center = center;
        }

        public Circle(float radius) : this(Vector2.zero, radius)
        {
        }

        public float Radius { get; }
        public Vector2 Center { get; }

        public float Diameter { get => Radius * 2; }
        public float Perimeter { get => Mathf.PI * Radius * 2; }
        public float Area { get => Mathf.PI * Radius * Radius; }

        /// <summary>
        /// The three tests differ only in comparison: for centers (0,0) and (3,0) with radii 1 and
        /// 2, both sides are 9, so IsOverlap is false while IsIntersect and IsContact are true.
        /// </summary>
        public bool IsOverlap(Circle other)
        {
            float distance = Radius + other.Radius;
            return (Center - other.Center).sqrMagnitude < distance * distance;
        }

        public bool IsIntersect(Circle other)
        {
            float d = Radius + other.Radius;
            return (Center - other.Center).sqrMagnitude == d * d;
        }
        public bool IsContact(Circle other)
        {
            float d = Radius + other.Radius;
            return (Center - other.Center).sqrMagnitude <= d * d;
        }

        public bool Equals(Circle other)
        {
            // Unity's Vector2 == compares approximately, so centers a tiny distance apart still
            // count as equal here.
            return Center == other.Center && Radius == other.Radius;
        }

        public bool LineCast(Ray2D ray, out float x0, out float x1)
        {
            // Points on the ray are origin + x·direction; setting |f + x·d|² = r² gives x² +
            // 2(d·f)x + (f·f − r²) = 0, with the x² coefficient 1 because Ray2D keeps its
            // direction unit length. For origin (-5,0), direction (1,0) and a unit circle at the
            // origin, this gives x² − 10x + 24 = 0, so x is 4 and 6.
            Vector2 f = ray.origin - Center;
            float a = 2 * Vector2.Dot(ray.direction, f);
            float c = Vector2.Dot(f, f) - Radius * Radius;
            return MathUtility.TrySolveQuadratic(c, a, 1, out x0, out x1);
        }

        public bool RayCast(Ray2D ray, out float x)
        {
            // A root behind the origin is skipped: a ray from the center of a unit circle has
            // roots -1 and 1, and 1 is returned.
            if (LineCast(ray, out float leftX, out float rightX))
            {
                if (leftX >= 0)
                {
                    x = leftX;
                    return true;
                }

                if (rightX >= 0)
                {
                    x = rightX;
                    return true;
                }
            }

            // On a miss, x is set to 0 only to satisfy the out parameter.
            x = 0;
            return false;
        }
    }
}
