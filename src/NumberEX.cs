using System;
using UnityEngine;


namespace Utility
{
    /// <summary>
    /// 计算工具类
    /// </summary>
    public static class NumberEX
    {
        /// <summary>
        /// 是否为整数
        /// </summary>
        /// <param name="value">欲比较的数据</param>
        /// <returns>比较结果</returns>
        public static bool IsInteger(this decimal value) => decimal.Remainder(value, decimal.One) == decimal.Zero;






        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="clampType">限制方式</param>
        /// <returns>限制后的数据</returns>
        public static float Clamp(this float value, float min, float max, ClampTypes clampType = ClampTypes.Trim)
        {
            // Trim tests max before min, so if min is greater than max, values above max return
            // max and values below min return min.
            switch (clampType)
            {
                case ClampTypes.Trim:
                    // 裁剪限制
                    return value > max ? max : value < min ? min : value;

                case ClampTypes.Periodic:
                    // 周期限制
                    float interval = max - min;
                    // C# % keeps the sign of the dividend, so the interval is added and the
                    // remainder taken again to land in [min, max). For min 0, max 10, value -3: -3
                    // % 10 = -3, +10 = 7, 7 % 10 = 7. When max equals min the interval is zero and
                    // the result is NaN.
                    return (((value - min) % interval) + interval) % interval + min;

                // The span is mirrored by wrapping over the doubled range [min, 2*max-min), then
                // folding the upper half back down. For min 0, max 10, value 13: it wraps to 13,
                // and since 13 is not below 10 it returns 20-13 = 7. A value of 25 wraps to 5 and
                // returns 5.
                case ClampTypes.PingPong:
                    // 反复限制
                    value = Clamp(value, min, max * 2 - min, ClampTypes.Periodic);
                    return value < max ? value : max * 2 - value;

                // An unknown clamp type returns the value unchanged.
                default:
                    return value;
            }
        }
        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="range">限制范围</param>
        /// <param name="clampType">限制方式</param>
        /// <returns>限制后的数据</returns>
        public static float Clamp(this float value, Vector2 range, ClampTypes clampType = ClampTypes.Trim) => Clamp(value, range.x, range.y, clampType);
        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <returns>限制范围后的数据</returns>
        public static float Clamp(this float value, float? min, float? max = null)
        {
            // Min is applied before max, so with min 5, max 3 and value 0 the result is 5 and then
            // 3; max wins. A null bound leaves that side open.
            if (min != null) value = value < min ? (float)min : value;
            if (max != null) value = value > max ? (float)max : value;
            return value;
        }
        /// <summary>
        /// 限制为非负数
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <returns>非负的数据</returns>
        public static float NonNegative(this float value) => value < 0 ? 0 : value;






        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="clampType">限制方式</param>
        /// <returns>限制后的数据</returns>
        public static double Clamp(this double value, double min, double max, ClampTypes clampType = ClampTypes.Trim)
        {
            switch (clampType)
            {
                case ClampTypes.Trim:
                    // 裁剪限制
                    return value > max ? max : value < min ? min : value;

                case ClampTypes.Periodic:
                    // 周期限制
                    double interval = max - min;
                    // This uses the same double remainder as the float version, because % keeps
                    // the dividend's sign; a zero interval gives NaN.
                    return (((value - min) % interval) + interval) % interval + min;

                case ClampTypes.PingPong:
                    // 反复限制
                    value = Clamp(value, min, max * 2 - min, ClampTypes.Periodic);
                    // This folds back the same way as the float version: for min 0, max 10, a
                    // wrapped 13 becomes 7.
                    return value < max ? value : max * 2 - value;

                default:
                    return value;
            }
        }
        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <returns>限制范围后的数据</returns>
        public static double Clamp(this double value, double? min, double? max)
        {
            if (min != null) value = value < min ? (double)min : value;
            if (max != null) value = value > max ? (double)max : value;
            return value;
        }
        /// <summary>
        /// 限制为非负数
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <returns>非负的数据</returns>
        public static double NonNegative(this double value) => value < 0 ? 0 : value;






        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="clampType">限制方式</param>
        /// <returns>限制后的数据</returns>
        public static int Clamp(this int value, int min, int max, ClampTypes clampType = ClampTypes.Trim)
        {
            switch (clampType)
            {
                case ClampTypes.Trim:
                    // 裁剪限制
                    return value > max ? max : value < min ? min : value;

                case ClampTypes.Periodic:
                    // 周期限制
                    int interval = max - min;
                    // With integers a zero interval (max equal to min) throws
                    // DivideByZeroException instead of giving NaN.
                    return (((value - min) % interval) + interval) % interval + min;

                case ClampTypes.PingPong:
                    // 反复限制
                    value = Clamp(value, min, max * 2 - min, ClampTypes.Periodic);
                    // The wrap is half-open, so for min 0, max 4 the values 0..7 map to
                    // 0,1,2,3,4,3,2,1.
                    return value < max ? value : max * 2 - value;

                default:
                    return value;
            }
        }
        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="range">限制范围</param>
        /// <param name="clampType">限制方式</param>
        /// <returns>限制后的数据</returns>
        public static int Clamp(this int value, Vector2Int range, ClampTypes clampType = ClampTypes.Trim) => Clamp(value, range.x, range.y, clampType);
        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <returns>限制范围后的数据</returns>
        public static int Clamp(this int value, int? min, int? max)
        {
            if (min != null) value = value < min ? (int)min : value;
            if (max != null) value = value > max ? (int)max : value;
            return value;
        }
        /// <summary>
        /// 限制为非负数
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <returns>非负的数据</returns>
        public static int NonNegative(this int value) => value >= 0 ? value : 0;






        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="clampType">限制方式</param>
        /// <returns>限制后的数据</returns>
        public static decimal Clamp(this decimal value, decimal min, decimal max, ClampTypes clampType = ClampTypes.Trim)
        {
            switch (clampType)
            {
                case ClampTypes.Trim:
                    // 裁剪限制
                    return value > max ? max : value < min ? min : value;

                case ClampTypes.Periodic:
                    // 周期限制
                    decimal interval = max - min;
                    // A decimal remainder by zero throws DivideByZeroException when max equals
                    // min.
                    return (((value - min) % interval) + interval) % interval + min;

                case ClampTypes.PingPong:
                    // 反复限制
                    value = Clamp(value, min, max * 2 - min, ClampTypes.Periodic);
                    // This folds back the same way as the other overloads: for min 0, max 10, a
                    // wrapped 13 becomes 7.
                    return value < max ? value : max * 2 - value;

                default:
                    return value;
            }
        }
        /// <summary>
        /// 限制区间
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <returns>限制范围后的数据</returns>
        public static decimal Clamp(this decimal value, decimal? min, decimal? max)
        {
            if (min != null) value = value < min ? (decimal)min : value;
            if (max != null) value = value > max ? (decimal)max : value;
            return value;
        }
        /// <summary>
        /// 限制为非负数
        /// </summary>
        /// <param name="value">欲限制的数据</param>
        /// <returns>非负的数据</returns>
        public static decimal NonNegative(this decimal value) => value >= decimal.Zero ? value : decimal.Zero;






        /// <summary>
        /// 四舍五入
        /// </summary>
        /// <param name="value">欲四舍五入的数据</param>
        /// <param name="roundType">四舍五入方式</param>
        /// <returns>四舍五入后的数据</returns>
        public static float Round(this float value, RoundTypes roundType = RoundTypes.MidPoint)
        {
            // The remainder keeps the value's sign, so mod lies in (-1, 1) and floor is the value
            // truncated toward zero. For -2.7, mod is -0.7 and floor is -2.
            float mod = value % 1;
            float floor = value - mod;
            int sign = value >= 0 ? 1 : -1;
            switch (roundType)
            {
                case RoundTypes.MidPoint:
                    // Halves go upward: 2.5 gives 3 and -2.5 gives -2, because -0.5 is not below
                    // -0.5. The value -2.7 gives -3.
                    return floor + (mod >= 0.5f ? 1 : (mod < -0.5f ? -1 : 0));

                case RoundTypes.Ceil:
                    // This rounds toward positive infinity: 2.3 gives 3 and -2.3 gives -2, since
                    // the truncation is already the ceiling for negatives.
                    return floor + (mod > 0 ? 1 : 0);

                case RoundTypes.Floor:
                    // This rounds toward negative infinity: -2.3 gives -3 and 2.3 gives 2.
                    return floor + (mod < 0 ? -1 : 0);

                case RoundTypes.MidPointAbs:
                    // Multiplying by the sign mirrors negatives, so halves go away from zero: -2.5
                    // gives -3 and 2.5 gives 3.
                    return floor + sign * (sign * mod >= 0.5f ? 1 : 0);

                case RoundTypes.CeilAbs:
                    // This rounds away from zero: -2.1 gives -3 and 2.1 gives 3.
                    return floor + sign * (sign * mod > 0 ? 1 : 0);

                case RoundTypes.FloorAbs:
                    // This rounds toward zero, because floor already holds the truncated value.
                    return floor;

                default:
                    // An unknown round type returns the value unrounded.
                    return value;
            }
        }
        /// <summary>
        /// 四舍五入
        /// </summary>
        /// <param name="value">欲四舍五入的数据</param>
        /// <param name="roundType">四舍五入方式</param>
        /// <returns>四舍五入后的数据</returns>
        public static int RoundToInt(this float value, RoundTypes roundType = RoundTypes.MidPoint) => (int)Round(value, roundType);






        /// <summary>
        /// 四舍五入
        /// </summary>
        /// <param name="value">欲四舍五入的数据</param>
        /// <param name="roundType">四舍五入方式</param>
        /// <returns>四舍五入后的数据</returns>
        public static double Round(this double value, RoundTypes roundType = RoundTypes.MidPoint)
        {
            // As with float, mod keeps the sign and floor truncates toward zero.
            double mod = value % 1;
            double floor = value - mod;
            int sign = value >= 0 ? 1 : -1;
            switch (roundType)
            {
                case RoundTypes.MidPoint:
                    // Halves round upward: -2.5 gives -2 and 2.5 gives 3.
                    return floor + (mod >= 0.5 ? 1 : (mod < -0.5 ? -1 : 0));

                case RoundTypes.Ceil:
                    return floor + (mod > 0 ? 1 : 0);

                case RoundTypes.Floor:
                    return floor + (mod < 0 ? -1 : 0);

                case RoundTypes.MidPointAbs:
                    // Halves round away from zero: -2.5 gives -3.
                    return floor + sign * (sign * mod >= 0.5 ? 1 : 0);

                case RoundTypes.CeilAbs:
                    return floor + sign * (sign * mod > 0 ? 1 : 0);

                case RoundTypes.FloorAbs:
                    return floor;

                default:
                    return value;
            }
        }






        /// <summary>
        /// 四舍五入
        /// </summary>
        /// <param name="value">欲四舍五入的数据</param>
        /// <param name="roundType">四舍五入方式</param>
        /// <returns>四舍五入后的数据</returns>
        public static decimal Round(this decimal value, RoundTypes roundType = RoundTypes.MidPoint)
        {
            // Decimal remainder keeps the sign too, so for -2.7 the mod is -0.7 and floor is -2.
            decimal mod = value % decimal.One;
            decimal floor = value - mod;
            int sign = value >= decimal.Zero ? 1 : -1;
            switch (roundType)
            {
                case RoundTypes.MidPoint:
                    // Halves round upward, the same as the float and double versions.
                    return floor + (mod >= (decimal)0.5 ? 1 : (mod < -(decimal)0.5 ? -1 : 0));

                case RoundTypes.Ceil:
                    return floor + (mod > decimal.Zero ? 1 : 0);

                case RoundTypes.Floor:
                    return floor + (mod < decimal.Zero ? -1 : 0);

                case RoundTypes.MidPointAbs:
                    // Halves round away from zero: -2.5 gives -3.
                    return floor + (sign * (sign * mod >= (decimal)0.5 ? 1 : 0));

                case RoundTypes.CeilAbs:
                    return floor + (sign * (sign * mod > decimal.Zero ? 1 : 0));

                case RoundTypes.FloorAbs:
                    return floor;

                default:
                    return value;
            }
        }






        /// <summary>
        /// 是否在区间内
        /// </summary>
        /// <param name="n">欲判断的数据</param>
        /// <param name="range">限制的区间</param>
        /// <returns>是否落在范围内的真值</returns>
        public static bool IsInInterval(this int n, IntInterval range) => range.Contains(n);
        /// <summary>
        /// 是否在区间内
        /// </summary>
        /// <param name="n">欲判断的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="minInclude">是否包含左端点</param>
        /// <param name="maxInclude">是否包含右端点</param>
        /// <returns>是否落在范围内的真值</returns>
        public static bool IsInInterval(this int n, int min, int max, bool minInclude = true, bool maxInclude = true) => n.IsInInterval(new IntInterval(min, max, !minInclude, !maxInclude));
        /// <summary>
        /// 是否在区间内
        /// </summary>
        /// <param name="n">欲判断的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="minInclude">是否包含左端点</param>
        /// <param name="maxInclude">是否包含右端点</param>
        /// <returns>是否落在范围内的真值</returns>
        public static bool IsInInterval(this int n, float min, float max, bool minInclude = true, bool maxInclude = true) => ((float)n).IsInInterval(new FloatInterval(min, max, !minInclude, !maxInclude));



        /// <summary>
        /// 是否在区间内
        /// </summary>
        /// <param name="n">欲判断的数据</param>
        /// <param name="range">限制的区间</param>
        /// <returns>是否落在范围内的真值</returns>
        public static bool IsInInterval(this float n, FloatInterval range) => range.Contains(n);
        /// <summary>
        /// 是否在区间内
        /// </summary>
        /// <param name="n">欲判断的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="minInclude">是否包含左端点</param>
        /// <param name="maxInclude">是否包含右端点</param>
        /// <returns>是否落在范围内的真值</returns>
        public static bool IsInInterval(this float n, int min, int max, bool minInclude = true, bool maxInclude = true) => n.IsInInterval(new FloatInterval(min, max, !minInclude, !maxInclude));
        /// <summary>
        /// 是否在区间内
        /// </summary>
        /// <param name="n">欲判断的数据</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="minInclude">是否包含左端点</param>
        /// <param name="maxInclude">是否包含右端点</param>
        /// <returns>是否落在范围内的真值</returns>
        public static bool IsInInterval(this float n, float min, float max, bool minInclude = true, bool maxInclude = true) => n.IsInInterval(new FloatInterval(min, max, !minInclude, !maxInclude));






        /// <summary>
        /// 取整数的绝对值
        /// </summary>
        /// <param name="value">数据</param>
        /// <returns>绝对数据</returns>
        public static int Abs(this int value) => Math.Abs(value);
        /// <summary>
        /// 取浮点数的绝对值
        /// </summary>
        /// <param name="value">数据</param>
        /// <returns>绝对数据</returns>
        public static float Abs(this float value) => Math.Abs(value);






        /// <summary>
        /// 映射数据范围
        /// </summary>
        /// <param name="value">原始数据</param>
        /// <param name="oldMin">原始范围最小值</param>
        /// <param name="oldMax">原始范围最大值</param>
        /// <param name="newMin">映射范围最小值</param>
        /// <param name="newMax">映射范围最大值</param>
        /// <param name="roundType">四舍五入方式</param>
        /// <returns>映射后数据</returns>
        public static int Remap(this int value, int oldMin, int oldMax, int newMin, int newMax, RoundTypes roundType = RoundTypes.MidPoint)
        {
            // Each range must be non-decreasing and the value must lie inside the old range, or a
            // plain Exception is thrown.
            if (oldMax < oldMin) throw new Exception($"Invalid range : {oldMin}-{oldMax}.");
            if (newMax < newMin) throw new Exception($"Invalid range : {newMin}-{newMax}.");
            if (value < oldMin || oldMax < value) throw new Exception($"Invalid value : {value} in range : {oldMin}-{oldMax}.");
            // The division is done in float, so the position is kept as a fraction before
            // rounding. For value 5 in 0..10 mapped to 0..100, 5/10*100 = 50, giving 50. Only the
            // scaled offset is rounded, and newMin is added afterward. An old range of one value
            // maps to newMin.
            return ((oldMax == oldMin ? 0 : (float)(value - oldMin) / (oldMax - oldMin) * (newMax - newMin))).RoundToInt(roundType) + newMin;
        }
    }
}
