using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Utility.Mathematics;
using UnityEngine;
using UnityEngine.Playables;

namespace Utility.Random
{
    public static class RandomExtension
    {
        #region Primitive random

        /// <summary>
        /// Get random value in interval[0,1) by <see cref="IRandomSource.Sample"/>.
        /// </summary>
        public static float GetFloat(this IRandomSource rnd)
        {
            return (float)rnd.Sample();
        }

        /// <summary>
        /// Map <see cref="GetFloat()"/> value in interval[min,max] linearly.
        /// </summary>
        public static float GetFloat(this IRandomSource rnd, float min, float max)
        {
            return min + rnd.GetFloat() * (max - min);
        }

        /// <summary>
        /// Map <see cref="IRandomSource.Sample()"/> value in interval[<paramref name="min"/>,<paramref name="max"/> linearly. (include both <paramref name="min"/> and <paramref name="max"/>)
        /// </summary>
        public static int GetInt(this IRandomSource rnd, int min, int max)
        {
            // Scales [0,1) over max-min+1 slots and truncates, so both ends can come up. For 1..6
            // that is 1 + floor(s*6).
            return min + (int)(rnd.Sample() * (1 + max - min));
        }

        /// <summary>
        /// Same with Uniform_Int(int.MinValue, int.MaxValue)
        /// </summary>
        public static int GetInt(this IRandomSource rnd)
        {
            var d = rnd.Sample();
            // Spreads the sample over the full int range, which equals -2^31 + d*(2^32-1).
            return (int)(int.MinValue + d * int.MaxValue - d * int.MinValue);
        }

        /// <summary>
        /// Calculate the probability of the returned value being true will be <paramref name="trueChance"/>.<br></br>
        /// That is, the result will be a bool value sampled by Bernoulli distribution.<br></br>
        /// See also https://en.wikipedia.org/wiki/Bernoulli_distribution
        /// </summary>
        public static bool GetBool(this IRandomSource rnd, double trueChance = 0.5d)
        {
            return rnd.Sample() < trueChance;
        }

        /// <summary>
        /// Calculate the probability of the returned value being 1 (instead of -1) will be <paramref name="posChance"/>.<br></br>
        /// On the other hand, the probability of the returned value being -1 will be <c>1f - posChance</c>
        /// </summary>
        public static int GetSign(this IRandomSource rnd, double posChance = 0.5d)
        {
            return rnd.GetBool(posChance) ? 1 : -1;
        }

        public static Vector2Int GetVector2Int(this IRandomSource rnd, Vector2Int min, Vector2Int max)
        {
            return new Vector2Int(rnd.GetInt(min.x, max.x), rnd.GetInt(min.y, max.y));
        }

        public static Vector2 GetVector2(this IRandomSource rnd, Vector2 min, Vector2 max)
        {
            return new Vector2(rnd.GetFloat(min.x, max.x), rnd.GetFloat(min.y, max.y));
        }

        public static Vector3 GetVector3(this IRandomSource rnd, Vector3 min, Vector3 max)
        {
            return new Vector3(rnd.GetFloat(min.x, max.x), rnd.GetFloat(min.y, max.y), rnd.GetFloat(min.z, max.z));
        }


        /// <summary>
        /// Returns a uniformly sampled unordered set (combination) of integers from the interval <paramref name="min"/> to <paramref name="max"/>.
        /// </summary>
        /// <param name="count">The size of the returned collection.</param>
        /// <param name="result">Contains sampled integers.</param>
        public static void GetCombination_Int(this IRandomSource rnd, int min, int max, int count, ICollection<int> result)
        {
            if (result == null)
                return;
            // Number of values available. count is trimmed to it, so asking for more gives every
            // value once.
            int seqCap = 1 + max - min;
            count = count.Clamp(0, seqCap, ClampTypes.Trim);
            // When more than half the range is wanted, rejection sampling would repeat often, so
            // the whole range is shuffled instead; fewer values are drawn with repeats rejected.
            var half = count * 2 > seqCap;
            if (!half)
            {
                using var buffer = Buffers.SpawnList<int>();
                for (int i = 0; i < count; ++i)
                {
                    var index = rnd.GetInt(min, max);
                    while (buffer.Contains(index))
                    {
                        index = rnd.GetInt(min, max);
                    }
                    buffer.Add(index);
                    result.Add(index);
                }
            }
            else
            {
                using var buffer = Buffers.SpawnList<int>();
                // Shuffles the whole range and takes the first count values.
                rnd.Fill_ByShuffledIntSequence(min, seqCap, buffer);
                for (int i = 0; i < count; ++i)
                {
                    result.Add(buffer[i]);
                }
            }
        }

        /// <summary>
        /// Returns a uniformly sampled unordered set (combination) of indexes from the interval 0 to <c><paramref name="list"/>.Count-1</c>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rnd"></param>
        /// <param name="list"></param>
        /// <param name="count">The size of the returned collection.</param>
        /// <param name="result">Contains sampled indexes.</param>
        public static void GetCombination_Index<T>(this IRandomSource rnd, IList<T> list, int count, ICollection<int> result)
        {
            rnd.GetCombination_Int(0, list.Count - 1, count, result);
        }

        /// <summary>
        /// Returns a uniformly sampled unordered set (combination) from <paramref name="list"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rnd"></param>
        /// <param name="list"></param>
        /// <param name="count">The size of the returned collection.</param>
        /// <param name="result">Contains sampled items.</param>
        public static void GetCombination_Item<T>(this IRandomSource rnd, IList<T> list, int count, ICollection<T> result)
        {
            using var buffer = Buffers.SpawnList<int>();
            rnd.GetCombination_Index(list, count, buffer);
            for (int i = 0; i < buffer.Count; ++i)
            {
                result.Add(list[buffer[i]]);
            }
        }

        /// <summary>
        /// Returns a uniformly sampled unordered set (combination) from <paramref name="items"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rnd"></param>
        /// <param name="items"></param>
        /// <param name="count">The size of the returned collection.</param>
        /// <param name="result">Contains sampled items.</param>
        public static void GetCombination_Item<T>(this IRandomSource rnd, ICollection<T> items, int count, ICollection<T> result)
        {
            if (items is IList<T> list)
            {
                rnd.GetCombination_Item(list, count, result);
            }
            else
            {
                using var buffer = Buffers.SpawnList(items);
                rnd.GetCombination_Item((IList<T>)buffer, count, result);
            }
        }

        #endregion

        #region Distributions

        /// <summary>
        /// Shuffle <paramref name="list"/> from <paramref name="startIndex"/> to <paramref name="endIndex"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        public static void Shuffle<T>(this IRandomSource rnd, IList<T> list, int startIndex = 0, int endIndex = -1)
        {
            if (list == null || list.Count <= 1)
                return;
            if (startIndex < 0)
            {
                throw new Exception("from index must >=0");
            }
            // endIndex -1 means up to the last element. Both ends are inclusive.
            endIndex = endIndex == -1 ? list.Count - 1 : endIndex;
            if (endIndex >= list.Count)
            {
                throw new Exception("to index must <list.count");
            }
            if (endIndex < startIndex)
            {
                throw new Exception("start index must > end index");
            }


            // Fisher-Yates: each position swaps with one at or after it, which the inclusive
            // GetInt allows. A swap with itself leaves the element in place.
            for (var i = startIndex; i < endIndex; ++i)
            {
                var exchangeIndex = rnd.GetInt(i, endIndex);

                var exchange = list[exchangeIndex];
                list[exchangeIndex] = list[i];
                list[i] = exchange;
            }
        }

        public static int GetIndex<T>(this IRandomSource rnd, IList<T> list)
        {
            return rnd.GetInt(0, list.Count - 1);
        }

        public static T? GetItem<T>(this IRandomSource rnd, IList<T> list)
        {
            var random = rnd.GetIndex(list);
            // On an empty list GetInt(0,-1) gives 0, so the Count check is what stops the
            // out-of-range read.
            return list.Count != 0 ? list[random] : default;
        }

        public static T? GetItem<T>(this IRandomSource rnd, IEnumerable<T> items)
        {
            if (items is IList<T> list)
                return rnd.GetItem(list);

            using var buffer = Buffers.SpawnList(items);
            return rnd.GetItem(buffer);
        }

        private static int GetIndexFromThresholds(this IRandomSource rnd, IList<float> thresholds)
        {
            if (thresholds.Count <= 0)
                return -1;
            else if (thresholds.Count == 0)
                return 0;

            // thresholds hold running sums. A value drawn below the total picks the first
            // threshold above it, so the chance of each index is its share of the total. For
            // weights 1,3 the thresholds are 1,4 and index 1 comes up 3/4 of the time.
            var value = rnd.GetFloat(0, thresholds[^1]);
            for (int i = 0; i < thresholds.Count; ++i)
            {
                if (value < thresholds[i])
                    return i;
            }
            // Reached only when the value equals the last threshold, or when all weights are zero.
            return 0;
        }

        /// <summary>
        /// Returns a index sampled from the specified element weights
        /// </summary>
        public static int GetIndex_Weighted(this IRandomSource rnd, IList<float> weights)
        {
            if (weights.Count <= 0)
                return -1;
            else if (weights.Count == 1)
                return 0;

            using var buffer = Buffers.SpawnList<float>();
            var accVal = 0f;
            for (int i = 0; i < weights.Count; ++i)
            {
                var cur = weights[i];
                // Negative weights count as zero so the running sums never go down.
                cur = cur < 0 ? 0 : cur;
                accVal += cur;
                buffer.Add(accVal);
            }
            return rnd.GetIndexFromThresholds(buffer);
        }

        /// <summary>
        /// Get a index of <paramref name="items"/> weighted by <paramref name="weightGetter"/>.
        /// </summary>
        public static int GetIndex_Weighted<T>(this IRandomSource rnd, IList<T> items, Func<T, float> weightGetter)
        {
            if (items.Count <= 0)
                return -1;
            else if (items.Count == 1)
                return 0;

            using var buffer = Buffers.SpawnList<float>();
            var accVal = 0f;
            for (int i = 0; i < items.Count; ++i)
            {
                var cur = weightGetter(items[i]);
                cur = cur < 0 ? 0 : cur;
                accVal += cur;
                buffer.Add(accVal);
            }
            return rnd.GetIndexFromThresholds(buffer);
        }

        /// <summary>
        /// Get a index of  <paramref name="items"/> weighted by <paramref name="weightGetter"/>.
        /// </summary>
        public static T? GetItem_Weighted<T>(this IRandomSource rnd, IList<T> items, Func<T, float> weightGetter)
        {
            if (items.Count <= 0)
                return default;

            var sampleIndex = rnd.GetIndex_Weighted(items, weightGetter);
            // TryGet guards against the index being out of range.
            return items.TryGet(sampleIndex);
        }

        /// <summary>
        /// Get a index of <paramref name="items"/> weighted by <paramref name="weightGetter"/>.
        /// </summary>
        public static T? GetItem_Weighted<T>(this IRandomSource rnd, IEnumerable<T> items, Func<T, float> weightGetter)
        {
            if (items is IList<T> list)
                return rnd.GetItem_Weighted(list, weightGetter);

            using var buffer = Buffers.SpawnList(items);
            return rnd.GetItem_Weighted(buffer, weightGetter);
        }

        /// <summary>
        /// Fill <paramref name="result"/> with int values from <paramref name="start"/>(inclusive) to <paramref name="start"/>+<paramref name="count"/>(exclusive) sorted by Fisher-Yates algorithm.
        /// </summary>
        public static void Fill_ByShuffledIntSequence(this IRandomSource rnd, int start, int count, IList<int> result)
        {
            for (int i = 0; i < count; ++i)
            {
                result.Add(start + i);
            }
            rnd.Shuffle(result);
        }
        #endregion

        #region Position

        /// <summary>
        /// Returns a position uniformly sampled from the circle with <paramref name="radius"/> and <paramref name="center"/>
        /// </summary>
        public static Vector2 GetPosition_UniformCircle(this IRandomSource rnd, float radius, Vector2 center = default)
        {
            if (radius <= 0)
            {
                return center;
            }

            // Rejection sampling: a point in the bounding square is kept only if it lies inside
            // the circle. Otherwise it is drawn again, about 21% of the time.
            var numX = rnd.GetFloat(-radius, radius);
            var numY = rnd.GetFloat(-radius, radius);
            if (numX * numX + numY * numY > radius * radius)
            {
                return rnd.GetPosition_UniformCircle(radius, center);
            }
            else
            {
                return center + new Vector2(numX, numY);
            }
        }

        public static Vector2 GetPosition_UniformCircle(this IRandomSource rnd, Circle circle)
        {
            return rnd.GetPosition_UniformCircle(circle.Radius, circle.Center);
        }

        /// <summary>
        /// Returns a position uniformly sampled from the rectangle with <paramref name="width"/> and <paramref name="height"/> and <paramref name="center"/>
        /// </summary>
        public static Vector2 GetPosition_UniformRectangle(this IRandomSource rnd, float width, float height, Vector2 center = default)
        {
            if (width <= 0 || height <= 0)
            {
                return center;
            }

            var numX = rnd.GetFloat(-width / 2, width / 2);
            var numY = rnd.GetFloat(-height / 2, height / 2);
            return center + new Vector2(numX, numY);
        }

        public static Vector2 GetPosition_UniformSquare(this IRandomSource rnd, float sideLength, Vector2 center = default)
        {
            return rnd.GetPosition_UniformRectangle(sideLength, sideLength, center);
        }

        public static Vector3 GetPosition_UniformSphere(this IRandomSource rnd, float radius, Vector3 center = default)
        {
            if (radius <= 0)
            {
                return center;
            }

            var numX = rnd.GetFloat(-radius, radius);
            var numY = rnd.GetFloat(-radius, radius);
            var numZ = rnd.GetFloat(-radius, radius);
            // The same rejection for the sphere keeps about 52% of the cube's points.
            if (numX * numX + numY * numY + numZ * numZ > radius * radius)
            {
                return rnd.GetPosition_UniformSphere(radius, center);
            }
            else
            {
                return center + new Vector3(numX, numY, numZ);
            }
        }

        public static Vector3 GetPosition_UniformSphere(this IRandomSource rnd, Circle circle)
        {
            // The circle's 2D center becomes a 3D center with z = 0.
            return rnd.GetPosition_UniformSphere(circle.Radius, (Vector3)circle.Center);
        }

        public static Vector3 GetPosition_UniformCuboid(this IRandomSource rnd, float width, float height, float length, Vector3 center = default)
        {
            // Unlike the rectangle, a zero size still samples, giving a flat box along that axis.
            if (width < 0 || height < 0 || length < 0)
            {
                return center;
            }

            var numX = rnd.GetFloat(-width / 2, width / 2);
            var numY = rnd.GetFloat(-height / 2, height / 2);
            var numZ = rnd.GetFloat(-length / 2, length / 2);
            return center + new Vector3(numX, numY, numZ);
        }

        public static Vector3 GetPosition_UniformCuboid(this IRandomSource rnd, Vector3 size, Vector3 center = default)
        {
            return rnd.GetPosition_UniformCuboid(size.x, size.y, size.z, center);
        }

        public static Vector3 GetPosition_UniformCube(this IRandomSource rnd, float sideLength, Vector3 center = default)
        {
            return rnd.GetPosition_UniformCuboid(sideLength, sideLength, sideLength, center);
        }

        #endregion

        #region NormalDistribution

        /// <summary>
        /// Get a pair of two independent gaussian(normal distribution) sample with standard deviation equals to 1 and mean equals to 0, by doing <see href="https://en.wikipedia.org/wiki/Box%E2%80%93Muller_transform">Box-Muller transform</see>.
        /// </summary>
        /// <param name="rnd"></param>
        public static (double, double) StandardGaussianPair(this IRandomSource rnd)
        {
            double u, v, s;
            void GetUV()
            {
                u = rnd.Sample() * 2 - 1;
                v = rnd.Sample() * 2 - 1;
                s = u * u + v * v;
            }
            do
            {
                GetUV();
            } while (s == 0 || s >= 1);       // if the point sampled outside unit circle, resample.

            var mul = Math.Sqrt(-2 * Math.Log(s) / s);
            return (u * mul, v * mul);
        }

        /// <summary>
        /// Get a gaussian(normal distribution) sample by <see href="https://en.wikipedia.org/wiki/Marsaglia_polar_method">Marsaglia polar method</see>.
        /// </summary>
        /// <returns></returns>
        public static double Gaussian(this IRandomSource rnd, double mean = 0, double stdDev = 1)
        {
            // Only the first of the two samples is used and the second is thrown away.
            var (u, v) = rnd.StandardGaussianPair();
            return mean + stdDev * u;
        }

        public static float GaussianFloat(this IRandomSource rnd, float mean = 0, float stdDev = 1)
        {
            return (float)rnd.Gaussian(mean, stdDev);
        }

        public static Vector2 GaussianVector2(this IRandomSource rnd, Vector2 mean = default, float stdDev = 1)
        {
            var (u, v) = rnd.StandardGaussianPair();
            // Both independent samples are used, one for each axis.
            return mean + stdDev * new Vector2((float)u, (float)v);
        }

        #endregion

        #region Weighted

        /// <summary>
        /// Returns number in interval [0,1) which is lower when <paramref name="w_0"/> is higher than <paramref name="w_1"/>;<br></br>
        /// conversely, returns the number which is higher when <paramref name="w_0"/> is lowwer thran <paramref name="w_1"/>.
        /// </summary>
        /// <param name="w_0">Weight point 0.</param>
        /// <param name="w_1">Weight point 1.</param>
        public static double LinearWeighted(this IRandomSource rnd, double w_0, double w_1)
        {
            if (w_0 == w_1)
            {
                return rnd.Sample();
            }
            else if (w_0 > w_1)
            {
                // Mirrors the case where weights decrease onto the case where they increase.
                return 1 - rnd.LinearWeighted(w_1, w_0);
            }
            else
            {
                if (w_0 < 0)
                {
                    if (w_1 <= 0)
                    {
                        return rnd.Sample();
                    }
                    else
                    {
                        // p is where the line through w_0 and w_1 crosses zero. The part below
                        // zero has no weight, so results are placed in [p,1) using weights 0 to
                        // w_1.
                        var p = w_0 / (w_0 - w_1);
                        return p + rnd.LinearWeighted(0, w_1) * (1 - p);
                    }
                }
                else
                {
                    var t_1 = rnd.Sample(); // position
                    var t_2 = rnd.Sample() * (w_0 + w_1) / 2;  // weight
                    var w_cur = w_0 + (w_1 - w_0) * t_1;
                    // If a position in the lower half falls above the weight line, it is mirrored
                    // to the upper half. This moves the density toward the heavier end.
                    if (t_1 < 0.5 && t_2 > w_cur)
                    {
                        t_1 = 1 - t_1;
                    }
                    return t_1;
                }
            }
        }

        public static float LinearWeightedFloat(this IRandomSource rnd, float w_0, float w_1, float from, float to)
        {
            // Maps the result from `from` toward `to`, so w_0 weighs `from` and w_1 weighs `to`.
            return from + (float)rnd.LinearWeighted(w_0, w_1) * (to - from);
        }

        /// <summary>
        /// <inheritdoc cref="LinearWeighted(IRandomSource, double, double)"/>
        /// </summary>
        public static float LinearWeightedFloat(this IRandomSource rnd, Vector2 weight, Vector2 range)
        {
            return rnd.LinearWeightedFloat(weight.x, weight.y, range.x, range.y);
        }
        #endregion

        #region Others
        public static Color GetColor(this IRandomSource source)
        {
            var r = source.GetFloat();
            var g = source.GetFloat();
            var b = source.GetFloat();
            return new Color(r, g, b, 1);
        }

        public static Color GetColor(this IRandomSource source, Color from, Color to)
        {
            // Abs turns negative results from a reversed or negative range into positive channels.
            var r = Math.Abs(source.GetFloat(from.r, to.r));
            var g = Math.Abs(source.GetFloat(from.g, to.g));
            var b = Math.Abs(source.GetFloat(from.b, to.b));
            var a = Math.Abs(source.GetFloat(from.a, to.a));
            return new Color(r, g, b, a);
        }

        public static TEnum GetEnum<TEnum>(this IRandomSource rnd) where TEnum : Enum
        {
            var values = EnumEX.GetValues<TEnum>();
            var rand_idx = rnd.GetInt(0, values.Length - 1);
            return values[rand_idx];
        }
        #endregion
    }
}
