/*
 * A four-int value with component-wise negation and addition and exact equality. Parse splits the
 * text with DataUtility.SplitTuple and reads each item as an invariant-culture int. Scaling and
 * division convert to FloatTuple4 first.
 */
using System;
using System.Globalization;

namespace Utility.DataStruct {
    /// <summary>
    /// Four ints in 16 bytes, so it shares Data's value slot with Guid. ToString gives
    /// "(x, y, z, w)", which Parse reads back.
    /// </summary>
    [Serializable]
    public struct IntTuple4 : IEquatable<IntTuple4> {
        public int x, y, z, w;

        public IntTuple4(int x, int y, int z, int w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// Index 0 to 3 gives x, y, z and w; any other index gives 0 and false.
        /// </summary>
        public bool TryGetValue(int index, out int value) {
            switch (index) {
                case 0: value = x; return true;
                case 1: value = y; return true;
                case 2: value = z; return true;
                case 3: value = w; return true;
                default: value = default; return false;
            }
        }

        public static IntTuple4 Parse(string str) {
            // Throws a FormatException unless there are exactly four items; int.Parse allows the
            // space after each comma but not a decimal point, so "(1.5, 2, 3, 4)" throws.
            var items = DataUtility.SplitTuple(str, 4);
            return new IntTuple4(int.Parse(items[0], CultureInfo.InvariantCulture), int.Parse(items[1], CultureInfo.InvariantCulture),
                int.Parse(items[2], CultureInfo.InvariantCulture), int.Parse(items[3], CultureInfo.InvariantCulture));
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", x, y, z, w);

        public bool Equals(IntTuple4 other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object obj) => obj is IntTuple4 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public static bool operator ==(IntTuple4 a, IntTuple4 b) => a.Equals(b);
        public static bool operator !=(IntTuple4 a, IntTuple4 b) => !a.Equals(b);
        /// <summary>
        /// In an unchecked context overflow wraps: negating int.MinValue gives int.MinValue, and
        /// adding past int.MaxValue turns negative.
        /// </summary>
        public static IntTuple4 operator -(IntTuple4 a) => new IntTuple4(-a.x, -a.y, -a.z, -a.w);
        public static IntTuple4 operator +(IntTuple4 a, IntTuple4 b) => new IntTuple4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);

        /// <summary>
        /// Scaling goes through float, so the result is a FloatTuple4.
        /// </summary>
        public static FloatTuple4 operator *(float f, IntTuple4 a) => f * (FloatTuple4)a;
        /// <summary>
        /// Each component becomes a float before dividing, so (3, 4, 5, 6) / 2 gives (1.5, 2, 2.5,
        /// 3), not integer division; dividing by 0 gives infinities or NaN rather than throwing.
        /// </summary>
        public static FloatTuple4 operator /(IntTuple4 a, float f) => (FloatTuple4)a / f;
    }
}
