/*
 * Integer counterpart of the float interval: each end has an int value and an open flag, and the
 * queries pair private end-against-end helpers. Missing ends are stored as int.MinValue and
 * int.MaxValue, and those two values count as unbounded wherever they appear, so an interval
 * written as [0, int.MaxValue] is half-bounded. Constructors accept equal ends, including open
 * ones, and throw only when min exceeds max.
 */
using System;
using UnityEngine;

namespace Utility
{
    [Serializable]
	public struct IntInterval : IEquatable<IntInterval>
	{
        [Serializable]
        public struct EndPoint : IEquatable<EndPoint>
		{
            public int value;
            public bool isOpen;
            public bool IsBounded
            {
                // Both extremes of int act as infinities; every other value is bounded.
                get { return value < int.MaxValue && value > int.MinValue; }
            }

            public bool Equals(EndPoint other)
            {
                return isOpen == other.isOpen && value.Equals(other.value);
            }

            public override bool Equals(object obj)
            {
                if (obj is EndPoint)
                {
                    var other = (EndPoint)obj;
                    return Equals(other);
                }
                return false;
            }

            public override int GetHashCode()
            {
                return (isOpen.GetHashCode() * 397) ^ value.GetHashCode();
            }

            public EndPoint(int value, bool isOpen = false)
			{
                this.value = value;
                this.isOpen = isOpen;
            }

            /// <summary>
            /// Drops openness: an open end at 3 converts to plain 3, which is not itself inside the
            /// interval.
            /// </summary>
            public static implicit operator int(EndPoint endPoint)
			{
                return endPoint.value;
            }
        }

        public EndPoint min;
        public EndPoint max;

        //----------------------------------------
        // Constructor
        //----------------------------------------

        static bool AreEqual(int a, int b)
        {
            return a.Equals(b);
        }

        public IntInterval(EndPoint min, EndPoint max)
        {
            this.min = min;
            this.max = max;
            if (this.min.value > this.max.value)
                throw new Exception($"Invalid range: {this}");
        }

        /// <summary>
        /// Null ends take the extreme values, so new IntInterval(1, null) prints as [1, 2147483647]
        /// and is half-bounded.
        /// </summary>
        public IntInterval(int? min, int? max, bool minIsOpen = false, bool maxIsOpen = false)
        {
            this.min = new EndPoint(min ?? int.MinValue, minIsOpen);
            this.max = new EndPoint(max ?? int.MaxValue, maxIsOpen);
            if (this.min.value > this.max.value)
                throw new Exception($"Invalid range: {this}");
        }

        //----------------------------------------
        // Public (or internal) methods
        //----------------------------------------

		bool MinContains(int value)
		{
            // For min (1, value 1 fails the strict test and the open flag blocks equality, so it
            // is outside; value 2 passes this lower-end test.
            return (min.value < value || (!min.isOpen && AreEqual(min.value, value)));
        }
        bool MaxContains(int value)
        {
            return max.value > value || (!max.isOpen && AreEqual(max.value, value));
        }
        /// <summary>
        /// This lower end covers otherMin when it is smaller, or equal and either closed here or
        /// open there: [1 covers (1, not the reverse.
        /// </summary>
        bool MinContainsMin(EndPoint otherMin)
        {
            if (min.value < otherMin.value) return true;
            return AreEqual(min.value, otherMin.value) && (!min.isOpen || otherMin.isOpen);
        }
        /// <summary>
        /// At equal values both ends must be closed to share that integer: [5 meets 5] but not 5).
        /// </summary>
        bool MinContainsMax(EndPoint otherMax)
        {
            if (min.value < otherMax.value) return true;
            return AreEqual(min.value, otherMax.value) && (!min.isOpen && !otherMax.isOpen);
        }
        bool MaxContainsMax(EndPoint otherMax)
        {
            if (max.value > otherMax.value) return true;
            return AreEqual(max.value, otherMax.value) && (!max.isOpen || otherMax.isOpen);
        }
        bool MaxContainsMin(EndPoint otherMin)
        {
            if (max.value > otherMin.value) return true;
            return AreEqual(max.value, otherMin.value) && (!max.isOpen && !otherMin.isOpen);
        }

        public bool Equals(IntInterval other)
        {
            return min.Equals(other.min) && max.Equals(other.max);
        }

        public override bool Equals(object obj)
        {
            if (obj is IntInterval)
			{
                var other = (IntInterval)obj;
                return Equals(other);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (min.GetHashCode() * 397) ^ max.GetHashCode();
        }

        public override string ToString()
        {
            return $"{(min.isOpen ? "(" : "[")}{min.value}, {max.value}{(max.isOpen ? ")" : "]")}";
        }

        public bool IsBounded
		{
            get { return min.IsBounded && max.IsBounded; }
        }
        public bool IsHalfBounded
        {
            get { return min.IsBounded ^ max.IsBounded; }
        }
        public bool IsUnbounded
        {
            get { return !min.IsBounded && !max.IsBounded; }
        }
        public bool IsOpen
        {
            get { return min.isOpen && max.isOpen; }
        }
        public bool IsHalfOpen
        {
            get { return min.isOpen ^ max.isOpen; }
        }
        public bool IsClose
        {
            get { return !min.isOpen && !max.isOpen; }
        }
        public bool IsEmpty
        {
            // Equal values with either end open hold nothing, so (2,2) and [2,2) are empty.
            get { return IsBounded && !IsClose && AreEqual(min.value, max.value); }
        }
        public bool IsDegenerate
        {
            get { return IsBounded && IsClose && AreEqual(min.value, max.value); }
        }
        public bool IsProper
        {
            get { return !IsBounded || !AreEqual(min.value, max.value); }
        }

        public int Size
		{
            // Unbounded intervals report Int32.MaxValue; a bounded size is max minus min whatever
            // the openness, so [1, 4) gives 3 while holding 1, 2, 3, and [1, 4] also gives 3 while
            // holding four integers.
            get { return IsBounded ? (max.value - min.value) : Int32.MaxValue; }
        }

        public bool Contains(int value)
        {
            return MinContains(value) && MaxContains(value);
        }

        public bool Contains(IntInterval other)
        {
            // Both ends of this interval must cover the other's: [0, 5] contains [1, 5) but [0, 5)
            // does not contain [1, 5].
            return MinContainsMin(other.min) && MaxContainsMax(other.max);
        }

        public bool IsIntersect(IntInterval other)
        {
            // Open ends are honored exactly, so [0, 3) and [3, 6] do not intersect even though
            // they touch at 3.
            return MinContainsMax(other.max) && MaxContainsMin(other.min);
        }

        public IntInterval GetIntersect(IntInterval other)
        {
            // Keeps the inner end on each side; only valid for intersecting inputs, since [0, 1]
            // with [3, 4] picks min 3 and max 1 and the constructor throws.
            return new IntInterval(MinContainsMin(other.min) ? other.min: min, MaxContainsMax(other.max) ? other.max : max);
        }

        public IntInterval GetUnion(IntInterval other)
        {
            // Keeps the outer end on each side, producing the hull: [0, 1] with [3, 4] gives [0,
            // 4].
            return new IntInterval(MinContainsMin(other.min) ? min : other.min, MaxContainsMax(other.max) ? max : other.max);
        }
        
        public IntInterval Shift(int value)
        {
            // Unbounded ends are passed as null so they stay at int.MinValue or int.MaxValue
            // instead of moving off the extreme; only bounded ends are shifted.
            return new IntInterval(min.IsBounded ? min.value + value : (int?)null,
                max.IsBounded ? max.value + value : (int?)null, min.isOpen, max.isOpen);
        }
    }
}
