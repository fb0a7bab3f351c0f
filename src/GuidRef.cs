/*
 * GuidRef pairs an IGuid object with the Id it had when wrapped, so a held reference can be tested
 * for staleness. Equality and hashing use only that stored Id. GuidUtility.IdRef is shorthand for
 * wrapping any IGuid object.
 */
using System;


namespace Utility
{
	public readonly struct GuidRef<T> : IEquatable<GuidRef<T>> where T : class, IGuid
	{
		public Guid Id { get; }
		public T Obj
		{
			// Returns null for a default struct, a null object, or an object whose Id no longer
			// matches the stored one. The implicit T and bool conversions both go through this
			// check.
			get
			{
				if (Id == default || m_obj == null)
					return null;
				if (Id != m_obj.Id)
					return null;
				return m_obj;
			}
		}
		private readonly T m_obj;

		/// <summary>
		/// obj must not be null, since its Id is read at once.
		/// </summary>
		public GuidRef(T obj)
		{
			Id = obj.Id;
			m_obj = obj;
		}

		public static implicit operator T(GuidRef<T> idRef)
		{ return idRef.Obj; }
		public static implicit operator bool(GuidRef<T> idRef)
		{ return idRef.Obj != null; }

		public static bool operator==(GuidRef<T> a, GuidRef<T> b)
		{ return a.Equals(b); }
		public static bool operator !=(GuidRef<T> a, GuidRef<T> b)
		{ return !a.Equals(b); }
		public override bool Equals(object obj)
		{
			if (obj is GuidRef<T> idRef)
				return Equals(idRef);
			return false;
		}
		/// <summary>
		/// Two refs with the same Id are equal even if they wrap different objects.
		/// </summary>
		public bool Equals(GuidRef<T> other)
		{ return Id.Equals(other.Id); }
		public override int GetHashCode()
		{ return Id.GetHashCode(); }
	}

	public static class GuidUtility
	{
		public static GuidRef<T> IdRef<T>(this T obj) where T : class, IGuid
		{
			return new GuidRef<T>(obj);
		}
	}
}
