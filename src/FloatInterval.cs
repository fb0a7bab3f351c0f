/*
 * Represents a float range whose ends are each open or closed and may be infinite, with membership
 * and containment tests, intersection, union and shifting. Both constructors reject a min above
 * the max but accept equal ends, even open ones, so empty and single-point intervals can exist.
 * Contains, IsIntersect, GetIntersect and GetUnion are each built from two of the private helpers
 * that test one end of this interval against a value or against another interval's end.
 */
using System;
using UnityEngine;

namespace Utility
{
    [Serializable]
	public struct FloatInterval : IEquatable<FloatInterval>
	{
        [Serializable]
        public struct EndPoint : IEquatable<EndPoint>
		{
            public float value;
            public bool isOpen;
            /// <summary>
            /// An end is unbounded only at positive or negative infinity, which is how the nullable
            /// constructor stores a missing end.
            /// </summary>
            public bool IsBounded
            {
                get { return !Single.IsInfinity(value); }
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

            public EndPoint(float value, bool isOpen = false)
			{
                this.value = value;
                this.isOpen = isOpen;
            }

            public static implicit operator float(EndPoint endPoint)
			{
                return endPoint.value;
            }
        }

        public EndPoint min;
        public EndPoint max;

        //----------------------------------------
        // Constructor
        //----------------------------------------

        static bool AreEqual(float a, float b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// The check compares values only, so (2, 2) passes and yields an empty interval, while min
        /// 3 with max 2 throws.
        /// </summary>
        public FloatInterval(EndPoint min, EndPoint max)
        {
            this.min = min;
            this.max = max;
            if (this.min.value > this.max.value)
                throw new Exception($"Invalid range: {this}");
        }

        /// <summary>
        /// A null end becomes the matching infinity, so new FloatInterval(null, 5f) covers
        /// everything up to and including 5.
        /// </summary>
        public FloatInterval(float? min, float? max, bool minIsOpen = false, bool maxIsOpen = false)
        {
            this.min = new EndPoint(min ?? Single.NegativeInfinity, minIsOpen);
            this.max = new EndPoint(max ?? Single.PositiveInfinity, maxIsOpen);
            if (this.min.value > this.max.value)
                throw new Exception($"Invalid range: {this}");
        }

        //----------------------------------------
        // Public (or internal) methods
        //----------------------------------------

		bool MinContains(float value)
		{
            return (min.value < value || (!min.isOpen && AreEqual(min.value, value)));
        }
        bool MaxContains(float value)
        {
            return max.value > value || (!max.isOpen && AreEqual(max.value, value));
        }
        /// <summary>
        /// True when this lower end admits everything otherMin admits: a smaller value, or an equal
        /// one that is closed here or open there. [1 covers (1, but (1 does not cover [1.
        /// </summary>
        bool MinContainsMin(EndPoint otherMin)
        {
            if (min.value < otherMin.value) return true;
            return AreEqual(min.value, otherMin.value) && (!min.isOpen || otherMin.isOpen);
        }
        /// <summary>
        /// Tests whether this lower end lies below otherMax with room for a shared point; at equal
        /// values both ends must be closed, so [2 against 2] passes and [2 against 2) fails.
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

        public bool Equals(FloatInterval other)
        {
            return min.Equals(other.min) && max.Equals(other.max);
        }

        public override bool Equals(object obj)
        {
            if (obj is FloatInterval)
			{
                var other = (FloatInterval)obj;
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
            return $"{(min.isOpen ? "(" : "[")}{min.value:N2}, {max.value:N2}{(max.isOpen ? ")" : "]")}";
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
        /// <summary>
        /// False only for bounded intervals with equal ends, whether empty or degenerate; any
        /// interval with an infinite end is proper.
        /// </summary>
        public bool IsProper
        {
            get { return !IsBounded || !AreEqual(min.value, max.value); }
        }

        public float Size
		{
            // Any infinite end makes the size positive infinity; open ends do not change it, so
            // (0, 1) and [0, 1] both have size 1.
            get { return IsBounded ? (max.value - min.value) : Single.PositiveInfinity; }
        }

        public bool Contains(float value)
        {
            return MinContains(value) && MaxContains(value);
        }

        public bool Contains(FloatInterval other)
        {
            return MinContainsMin(other.min) && MaxContainsMax(other.max);
        }

        public bool IsIntersect(FloatInterval other)
        {
            // Each lower end must reach the other interval's upper end. [0, 1] and [1, 2]
            // intersect at 1, while [0, 1) and [1, 2] do not, because the open max at 1 cannot
            // meet the closed min at 1.
            return MinContainsMax(other.max) && MaxContainsMin(other.min);
        }

        public FloatInterval GetIntersect(FloatInterval other)
        {
            // Takes the tighter end on each side. Call IsIntersect first: for disjoint inputs like
            // [0, 1] and [2, 3] the chosen min 2 exceeds the chosen max 1 and the constructor
            // throws.
            return new FloatInterval(MinContainsMin(other.min) ? other.min: min, MaxContainsMax(other.max) ? other.max : max);
        }

        public FloatInterval GetUnion(FloatInterval other)
        {
            // Takes the looser end on each side, giving the smallest interval covering both; for
            // [0, 1] and [2, 3] this is [0, 3], gap included.
            return new FloatInterval(MinContainsMin(other.min) ? min : other.min, MaxContainsMax(other.max) ? max : other.max);
        }
        
        public FloatInterval Shift(float value)
        {
            // Openness is kept; infinite ends stay infinite because adding a finite float to
            // infinity leaves it unchanged.
            return new FloatInterval(min.value + value, max.value + value, min.isOpen, max.isOpen);
        }
	}
}
