// Stand-in for the Unity engine (a host these machines lack): Mathf, float maths.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;
        internal const float Rad2Deg = 180f / MathF.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Acos(float f) => MathF.Acos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        /// <summary>Halves round to the even integer: 0.5 gives 0, 1.5 gives 2.</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    }
}
