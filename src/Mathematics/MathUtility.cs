/*
 * Provides float helpers for Unity code: real-root solvers for linear and quadratic equations, a
 * hypotenuse, and Divide, which splits a length among slots bounded by SizeConstrain min, max and
 * optional preferred sizes. TrySolveQuadratic falls back to TrySolveLinear when its leading
 * coefficient is zero. Divide sums the constraints once and fills the caller's result list with
 * one size per constraint. It then picks one of five fill rules by comparing value with those
 * sums, and returns the total handed out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utility.Mathematics
{
    public static class MathUtility
    {
        #region Solver

        /// <summary>
        /// Solves a0 + a1·x = 0, so a0 = 6 and a1 = -3 give x = 2. A zero a1 returns false with x =
        /// 0, even when a0 is zero too.
        /// </summary>
        public static bool TrySolveLinear(float a0, float a1, out float x)
        {
            if (a1 == 0)
            {
                x = 0;
                return false;
            }

            x = -a0 / a1;
            return true;
        }

        /// <summary>
        /// Solves a0 + a1·x + a2·x² = 0 for real roots. A zero a2 puts the linear root in both
        /// outputs. A negative discriminant or a failed linear case returns false with both outputs
        /// zero.
        /// </summary>
        public static bool TrySolveQuadratic(float a0, float a1, float a2, out float x0, out float x1)
        {
            if (a2 == 0)
            {
                if (TrySolveLinear(a0, a1, out x0))
                {
                    x1 = x0;
                    return true;
                }
            }
            else
            {
                var discriminant = a1 * a1 - 4 * a2 * a0;
                if (discriminant > 0)
                {
                    var sqrt = Mathf.Sqrt(discriminant);
                    // Dividing by a negative 2·a2 reverses the order of the roots, so the signs
                    // are swapped to keep x0 < x1. For a0 = -4, a1 = 0, a2 = 1 the discriminant is
                    // 16 and the roots are -2 and 2; a0 = 4, a2 = -1 yields the same pair in the
                    // same order.
                    if (a2 > 0)
                    {
                        x0 = (-a1 - sqrt) / (2 * a2);
                        x1 = (-a1 + sqrt) / (2 * a2);
                    }
                    else
                    {
                        x0 = (-a1 + sqrt) / (2 * a2);
                        x1 = (-a1 - sqrt) / (2 * a2);
                    }

                    return true;
                }

                if (discriminant == 0)
                {
                    x0 = -a1 / (2 * a2);
                    x1 = x0;
                    return true;
                }
            }

            x0 = x1 = 0;
            return false;
        }

        /// <summary>
        /// Computes sqrt(a² + b²), so 3 and 4 give 5.
        /// </summary>
        public static float CalcHypotenuse(float a, float b)
        {
            return Mathf.Sqrt(a * a + b * b);
        }

        #endregion

        #region Size Constrain

        /// <summary>
        /// result is cleared and refilled, so the caller's list is reused. For a null or empty
        /// constraint list it stays empty and value comes back unchanged. A negative value throws
        /// before anything is written.
        /// </summary>
        public static float Divide(float value, IList<SizeConstrain> constrains, IList<float> result)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(nameof(value), "must be non negative");

            result.Clear();
            if (constrains == null || constrains.Count == 0)
                return value;

            // preferredSum counts each slot at preferred or else min, and totalMaxSum counts it at
            // preferred or else max. Together with minSum and maxSum these bound the five cases
            // below.
            float minSum = 0, maxSum = 0, preferredSum = 0, totalMaxSum = 0, totalMaxPreferredSum = 0;
            int preferredCount = 0, totalMaxPreferredCount = 0;
            for (var i = 0; i < constrains.Count; i++)
            {
                var constrain = constrains[i];
                minSum += constrain.min;
                maxSum += constrain.max;
                preferredSum += constrain.preferred ?? constrain.min;
                totalMaxSum += constrain.preferred ?? constrain.max;
                totalMaxPreferredSum += constrain.preferred ?? 0;
                preferredCount += constrain.preferred != null ? 1 : 0;
                totalMaxPreferredCount +=
                    constrain.preferred != null && float.IsPositiveInfinity(constrain.max) ? 1 : 0;
                result.Add(0);
            }

            // Every slot gets min, and the returned minSum may exceed value.
            if (minSum >= value)
            {
                for (var i = 0; i < constrains.Count; i++)
                {
                    result[i] = constrains[i].min;
                }

                return minSum;
            }

            // Every slot gets max, and the returned maxSum may be below value.
            if (maxSum <= value)
            {
                for (var i = 0; i < constrains.Count; i++)
                {
                    result[i] = constrains[i].max;
                }

                return maxSum;
            }

            // Only preferred slots grow here, each by the same fraction from min toward preferred.
            // For A{min 0, preferred 10, max 20} and B{min 0, max 30} at value 5, ratio is 0.5,
            // giving A = 5 and B = 0.
            if (value < preferredSum)
            {
                var ratio = (value - minSum) / (preferredSum - minSum);
                for (var i = 0; i < constrains.Count; i++)
                {
                    var constrain = constrains[i];
                    if (constrain.preferred != null)
                        result[i] = ratio * (constrain.preferred.Value - constrain.min) + constrain.min;
                    else
                        result[i] = constrain.min;
                }

                return value;
            }

            // Non-preferred slots sit at max, and preferred slots move by the same fraction toward
            // max. With the same A and B at value 45, totalMaxSum is 40 and maxSum is 50, so ratio
            // is 0.5, giving A = 15 and B = 30.
            if (value > totalMaxSum)
            {
                var ratio = (value - totalMaxSum) / (maxSum - totalMaxSum);
                for (var i = 0; i < constrains.Count; i++)
                {
                    var constrain = constrains[i];
                    if (constrain.preferred != null)
                    {
                        // An infinite maxSum makes ratio zero. The excess is then split equally
                        // among preferred slots whose max is infinite. If A's max is infinite and
                        // value is 50, A = 10 + 10 / 1 = 20 and B = 30.
                        if (ratio == 0)
                        {
                            if (float.IsPositiveInfinity(constrain.max))
                                result[i] = constrain.preferred.Value + (value - totalMaxSum) / totalMaxPreferredCount;
                            else
                                result[i] = constrain.preferred.Value;
                        }
                        else
                        {
                            result[i] = ratio * (constrain.max - constrain.preferred.Value) + constrain.preferred.Value;
                        }
                    }
                    else
                    {
                        result[i] = constrain.max;
                    }
                }

                return value;
            }

            {
                // Here preferredSum <= value <= totalMaxSum. Preferred slots stay at preferred,
                // and each other slot gets the same extra amount on top of its min, capped at its
                // max. What capped slots cannot take goes to the others, so the amount is raised
                // until no more slots reach their max.
                var ratio = (value - preferredSum) / (constrains.Count - preferredCount);
                // Each pass recounts the capped slots against the current ratio, and the loop
                // stops once a pass caps no more slots than the previous one. left starts at value
                // - preferredSum because preferredSum already holds the mins of the non-preferred
                // slots.
                for (int capped = 0, last = -1; capped > last;)
                {
                    last = capped;
                    capped = 0;
                    var left = value - preferredSum;
                    for (var i = 0; i < constrains.Count; i++)
                    {
                        var constrain = constrains[i];
                        if (constrain.preferred == null && constrain.max - constrain.min < ratio)
                        {
                            left -= constrain.max - constrain.min;
                            capped++;
                        }
                    }
                    // Take A as above with B{min 0, max 5}, C{min 0, max 30} and value 30. ratio
                    // starts at 20 / 2 = 10, and B's range of 5 is below it, so left = 15 and
                    // ratio = 15. The next pass caps only B again, giving A = 10, B = 5 and C =
                    // 15.
                    ratio = left / (constrains.Count - preferredCount - capped);
                }
                for (var i = 0; i < constrains.Count; i++)
                {
                    var constrain = constrains[i];
                    if (constrain.preferred != null)
                    {
                        result[i] = constrain.preferred.Value;
                    }
                    else
                    {
                        // Slots counted as capped have a range below ratio, so Math.Min gives them
                        // exactly their max.
                        result[i] = Math.Min(constrain.min + ratio, constrain.max);
                    }
                }
            }

            return value;
        }

        #endregion
    }
}
