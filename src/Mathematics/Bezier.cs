/*
 * Evaluates quadratic and cubic Bezier curves by nested linear interpolation, estimates their
 * length by summing straight chords between evenly spaced samples, and returns unit tangent
 * directions from the curves' derivatives. All methods are static and keep no state; t is not
 * clamped, so values outside 0 to 1 extrapolate.
 */
using UnityEngine;

namespace Utility.Mathematics
{
    public class Bezier
    {
        public static Vector3 Bezier2(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            // Interpolates twice: with p0=(0,0,0), p1=(1,2,0), p2=(2,0,0) and t=0.5, the inner
            // points are (0.5,1,0) and (1.5,1,0), giving (1,1,0).
            return (1 - t) * ((1 - t) * p0 + t * p1) + t * ((1 - t) * p1 + t * p2);
        }

        public static float Bezier2Length(Vector3 p0, Vector3 p1, Vector3 p2, int pointCount = 30)
        {
            // Counts below 2 return 0; otherwise pointCount chords join pointCount+1 samples from
            // t=0 to t=1, and the sum never exceeds the true length.
            if (pointCount < 2) return 0;

            var length = 0f;
            var last = Bezier2(p0, p1, p2, 0.0f / pointCount);
            for (var i = 1; i <= pointCount; i = i + 1)
            {
                var point = Bezier2(p0, p1, p2, (i * 1.0f) / pointCount);
                length += Vector3.Distance(point, last);
                last = point;
            }

            return length;
        }

        public static Vector3 Bezier2Tangent(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            var oneMinusT = 1f - t;
            // Sums the derivative -2(1-t)p0 + (2(1-t)-2t)p1 + 2t·p2; when all three points
            // coincide the derivative is zero and Unity's normalized returns the zero vector.
            var tangent = p0 * oneMinusT * -2f;
            tangent += p1 * (2f * oneMinusT + -2f * t);
            tangent += p2 * 2f * t;
            return tangent.normalized;
        }

        ///<summary>Calculates a point on a cubic Bezier curve based on the 4 control points.</summary>
        public static Vector3 Bezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            return (1 - t) * ((1 - t) * ((1 - t) * p0 + t * p1) + t * ((1 - t) * p1 + t * p2)) + t * ((1 - t) * ((1 - t) * p1 + t * p2) + t * ((1 - t) * p2 + t * p3));
        }

        ///<summary>Returns the approximated estimate of length of a bezier curve</summary>
        ///<param name="pointCount">How many points should be used to approximate the length. Recommended range between 10 - 100.</param>  
        public static float Bezier3Length(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int pointCount = 30)
        {
            if (pointCount < 2) return 0;

            var length = 0f;
            var last = Bezier3(p0, p1, p2, p3, 0.0f / pointCount);
            for (var i = 1; i <= pointCount; i = i + 1)
            {
                var point = Bezier3(p0, p1, p2, p3, (i * 1.0f) / pointCount);
                length += Vector3.Distance(point, last);
                last = point;
            }

            return length;
        }

        public static Vector3 Bezier3Tangent(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            var oneMinusT = 1f - t;
            var oneMinusTSqr = oneMinusT * oneMinusT;
            var tMulOneMinusT = t * oneMinusT;
            var tSqr = t * t;

            // Each term is the derivative of one cubic basis weight, for example -3(1-t)² for p0
            // and 3t² for p3, scaled by its control point before normalizing.
            var tangent = p0 * 3.0f * oneMinusTSqr * -1.0f;
            tangent += p1 * 3.0f * (oneMinusTSqr - 2.0f * tMulOneMinusT);
            tangent += p2 * 3.0f * (2.0f * tMulOneMinusT - tSqr);
            tangent += p3 * 3.0f * tSqr;
            return tangent.normalized;
        }   
    }
}
