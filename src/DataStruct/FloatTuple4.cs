/*
 * A four-float value with component-wise arithmetic and exact equality. Parse splits the text with
 * DataUtility.SplitTuple and reads each item in the invariant culture. IntTuple4 converts into it
 * for its own scaling and division.
 */
using System;
using System.Globalization;

namespace Utility.DataStruct {
    /// <summary>
    /// Four floats in 16 bytes, so it shares Data's value slot with Guid. ToString gives
    /// "(x, y, z, w)" in the invariant culture, which Parse reads back.
    /// </summary>
    [Serializable]
    public struct FloatTuple4 : IEquatable<FloatTuple4> {
        public float x, y, z, w;

        public FloatTuple4(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// Index 0 to 3 gives x, y, z and w; any other index gives 0 and false.
        /// </summary>
        public bool TryGetValue(int index, out float value) {
            switch (index) {
                case 0: value = x; return true;
                case 1: value = y; return true;
                case 2: value = z; return true;
                case 3: value = w; return true;
                default: value = default; return false;
            }
        }

        public static FloatTuple4 Parse(string str) {
            // SplitTuple throws a FormatException unless there are exactly four comma-separated
            // items; float.Parse accepts the space left after each comma.
            var items = DataUtility.SplitTuple(str, 4);
            return new FloatTuple4(float.Parse(items[0], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture),
                float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[3], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// R writes enough digits for Parse to give back the same float, so 0.1f writes as 0.1 and
        /// reads back equal.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:R}, {1:R}, {2:R}, {3:R})", x, y, z, w);

        /// <summary>
        /// Compares with float ==, so 0 equals -0, and a tuple holding NaN equals nothing, not even
        /// itself.
        /// </summary>
        public bool Equals(FloatTuple4 other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object obj) => obj is FloatTuple4 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public static bool operator ==(FloatTuple4 a, FloatTuple4 b) => a.Equals(b);
        public static bool operator !=(FloatTuple4 a, FloatTuple4 b) => !a.Equals(b);
        public static FloatTuple4 operator -(FloatTuple4 a) => new FloatTuple4(-a.x, -a.y, -a.z, -a.w);
        public static FloatTuple4 operator +(FloatTuple4 a, FloatTuple4 b) => new FloatTuple4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        /// <summary>
        /// Scaling is defined only with the float on the left, so 2 * t compiles and t * 2 does
        /// not.
        /// </summary>
        public static FloatTuple4 operator *(float f, FloatTuple4 a) => new FloatTuple4(f * a.x, f * a.y, f * a.z, f * a.w);
        public static FloatTuple4 operator /(FloatTuple4 a, float f) => new FloatTuple4(a.x / f, a.y / f, a.z / f, a.w / f);
        /// <summary>
        /// Each int becomes a float, so values above 2^24 may round: 16777217 becomes 16777216.
        /// </summary>
        public static explicit operator FloatTuple4(IntTuple4 a) => new FloatTuple4(a.x, a.y, a.z, a.w);
    }
}
