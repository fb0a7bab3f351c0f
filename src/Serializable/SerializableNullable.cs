/*
 * Gives int, float and bool an optional form that Unity's serializer can store, because both the
 * flag and the value are kept as ordinary serialized fields. Each struct pairs hasValue with a
 * value, and default, with hasValue false, means no value. Implicit conversions to and from the
 * plain type and the matching System.Nullable let callers mix these with int?, float? and bool?.
 * The explicit conversion and Value throw when the instance is empty. Equals, GetHashCode and
 * ToString treat an empty instance as null and ignore whatever value is still stored.
 */
using System;
using UnityEngine;

namespace Utility.Serializable
{
	[Serializable]
	public struct NullableInt
	{
		/// <summary>
		/// Both fields are serialized, so an inspector can leave a value stored while hasValue is
		/// false; every member below checks the flag first and ignores that stored value.
		/// </summary>
		[SerializeField] bool hasValue;
		[SerializeField] int value;

		public bool HasValue => hasValue;
		public int Value
		{
			get
			{
				if(hasValue) return value;
				throw new InvalidOperationException("Value is null");
			}
		}

		public NullableInt(int value)
		{
			hasValue = true;
			this.value = value;
		}

		public static implicit operator NullableInt(int value) => new NullableInt(value);

		/// <summary>
		/// Explicit because it goes through Value and throws InvalidOperationException on an empty
		/// instance; the int? conversion below is the route that does not throw.
		/// </summary>
		public static explicit operator int(NullableInt nullable) => nullable.Value;

		public static implicit operator int?(NullableInt nullable)
		{
			if(!nullable.hasValue) return default;
			return nullable.value;
		}

		/// <summary>
		/// A null int? yields default, whose hasValue is false, so null survives a round trip
		/// through this type.
		/// </summary>
		public static implicit operator NullableInt(int? nullable)
		{
			if(!nullable.HasValue) return default;
			return new NullableInt(nullable.Value);
		}

		public override bool Equals(object obj)
		{
			// Another NullableInt compares by its value. A valueless instance equals only null (or a
			// valueless wrapper); otherwise compares to a boxed int.
			if(obj is NullableInt other) obj = other.hasValue ? (object)other.value : null;
			if(!hasValue) return obj == null;
			if(obj == null) return false;
			return value.Equals(obj);
		}

		/// <summary>
		/// Empty returns 0, the same hash as a stored 0; that is only a collision, since Equals
		/// still tells the two apart.
		/// </summary>
		public override int GetHashCode()
		{
			if(!hasValue) return 0;
			return value.GetHashCode();
		}

		public override string ToString()
		{
			// An empty instance prints as an empty string, never the stored value.
			if(!hasValue) return string.Empty;
			return value.ToString();
		}

		public int GetValueOrDefault()
		{
			if(!hasValue) return 0;
			return value;
		}

		public int GetValueOrDefault(int defaultValue)
		{
			if(!hasValue) return defaultValue;
			return value;
		}
	}

	[Serializable]
	public struct NullableFloat
	{
		[SerializeField] bool hasValue;
		[SerializeField] float value;

		public bool HasValue => hasValue;
		public float Value
		{
			get
			{
				if(hasValue) return value;
				throw new InvalidOperationException("Value is null");
			}
		}

		public NullableFloat(float value)
		{
			hasValue = true;
			this.value = value;
		}

		public static implicit operator NullableFloat(float value) => new NullableFloat(value);

		public static explicit operator float(NullableFloat nullable) => nullable.Value;

		public static implicit operator float?(NullableFloat nullable)
		{
			if(!nullable.hasValue) return default;
			return nullable.value;
		}

		public static implicit operator NullableFloat(float? nullable)
		{
			if(!nullable.HasValue) return default;
			return new NullableFloat(nullable.Value);
		}

		public override bool Equals(object obj)
		{
			// As in NullableInt, a wrapper argument is first unwrapped to its boxed float or to
			// null. float.Equals(object) treats two NaNs as equal, so a NaN wrapper equals itself.
			if(obj is NullableFloat other) obj = other.hasValue ? (object)other.value : null;
			if(!hasValue) return obj == null;
			if(obj == null) return false;
			// Compares against a boxed float (or another wrapper's value); a boxed double is never
			// equal.
			return value.Equals(obj);
		}

		public override int GetHashCode()
		{
			if(!hasValue) return 0;
			return value.GetHashCode();
		}

		public override string ToString()
		{
			if(!hasValue) return string.Empty;
			return value.ToString();
		}

		public float GetValueOrDefault()
		{
			if(!hasValue) return 0;
			return value;
		}

		public float GetValueOrDefault(float defaultValue)
		{
			if(!hasValue) return defaultValue;
			return value;
		}
	}

	[Serializable]
	public struct NullableBool
	{
		[SerializeField] bool hasValue;
		[SerializeField] bool value;

		public bool HasValue => hasValue;
		public bool Value
		{
			get
			{
				if(hasValue) return value;
				throw new InvalidOperationException("Value is null");
			}
		}

		public NullableBool(bool value)
		{
			hasValue = true;
			this.value = value;
		}

		public static implicit operator NullableBool(bool value) => new NullableBool(value);

		public static explicit operator bool(NullableBool nullable) => nullable.Value;

		public static implicit operator bool?(NullableBool nullable)
		{
			if(!nullable.hasValue) return default;
			return nullable.value;
		}

		public static implicit operator NullableBool(bool? nullable)
		{
			if(!nullable.HasValue) return default;
			return new NullableBool(nullable.Value);
		}

		public override bool Equals(object obj)
		{
			if(obj is NullableBool other) obj = other.hasValue ? (object)other.value : null;
			if(!hasValue) return obj == null;
			if(obj == null) return false;
			// Equal only to a boxed bool (or a wrapper) of the same value, or to null when unset.
			return value.Equals(obj);
		}

		public override int GetHashCode()
		{
			if(!hasValue) return 0;
			return value.GetHashCode();
		}

		public override string ToString()
		{
			if(!hasValue) return string.Empty;
			return value.ToString();
		}

		public bool GetValueOrDefault()
		{
			if(!hasValue) return false;
			return value;
		}

		public bool GetValueOrDefault(bool defaultValue)
		{
			if(!hasValue) return defaultValue;
			return value;
		}
	}
}
